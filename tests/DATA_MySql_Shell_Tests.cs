/*
 * Run against a live MySQL or MariaDB database named by AUX_DS_TEST_DB or a local default. They
 * cover direct statements and their log entries, tasks from Build_Task, the queue switched on by
 * the third constructor flag, and how GetResult surfaces a failure. Tables are dropped and
 * re-created so each run starts from the same rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Aux_DS_DATA;
using MySql.Data.MySqlClient;
using Xunit;

public class DATA_MySql_Shell_Tests
{
    static readonly string connection_string = Environment.GetEnvironmentVariable("AUX_DS_TEST_DB") ?? "Server=localhost;Database=aux_ds_test;Uid=aux_ds;Pwd=aux_ds;SslMode=Disabled";

    /// <summary>
    /// Implements DATA_I_Task without coming from the shell, which Execute_Task rejects with
    /// ArgumentException.
    /// </summary>
    class Foreign_Task : DATA_I_Task
    {
        public bool Get_Is_Done() => false;
        public List<List<object>> Get_Result() => null;
        public int Get_ID() => 0;
        public void Set_Parallel_Execution(bool param_allow_parallel_execution) { }
        public string Get_Error_Text() => null;
        public bool Get_Has_Error() => false;
    }

    [Fact]
    public void Direct_Statements_Return_Rows_Throw_On_Failure_And_Are_Logged()
    {
        string log_path = Path.Combine(Application.StartupPath, "DataLog.xml");
        // Deleted first so the checks see only this test's entries; the log is read after the
        // using block disposes the shell.
        File.Delete(log_path);
        using (DATA_MySql_Shell shell = new DATA_MySql_Shell(connection_string, true))
        {
            shell.Execute_Command("DROP TABLE IF EXISTS direct_rows", "drop");
            shell.Execute_Command("CREATE TABLE direct_rows (id INT, name VARCHAR(20))", "create");
            shell.Execute_Command("INSERT INTO direct_rows VALUES (1, 'one'), (2, NULL)", "insert");
            List<List<object>> rows = shell.Execute_Query("SELECT id, name FROM direct_rows ORDER BY id", "select");

            Assert.Equal(new object[] { 1, "one" }, rows[0]);
            // A NULL column comes back as DBNull.Value, not null.
            Assert.Equal(new object[] { 2, DBNull.Value }, rows[1]);
            Assert.Throws<MySqlException>(() => shell.Execute_Query("SELECT * FROM nosuch", "bad"));
        }

        string log = File.ReadAllText(log_path);
        File.Delete(log_path);
        // Each entry holds the statement, then the label passed as the second argument, then Done.
        // or the failure message.
        Assert.Contains("<Member>SELECT id, name FROM direct_rows ORDER BY id</Member>" + Environment.NewLine + "<Member>select</Member>" + Environment.NewLine + "<Member>Done.</Member>", log);
        Assert.Contains("<Member>SELECT * FROM nosuch</Member>" + Environment.NewLine + "<Member>bad</Member>" + Environment.NewLine + "<Member>Failed, message: ", log);
    }

    [Fact]
    public void Tasks_Keep_The_Last_Non_Empty_Result()
    {
        DATA_MySql_Shell shell = new DATA_MySql_Shell(connection_string);
        // The third query returns no rows, so the task keeps the rows of SELECT 2 rather than an
        // empty list.
        DATA_I_Task query = shell.Build_Task(new List<string> { "SELECT 1", "SELECT 2", "SELECT 3 FROM DUAL WHERE 1 = 0" }, true);
        DATA_I_Task command = shell.Build_Task("DO 1");

        Assert.Same(query, shell.Execute_Task(query));
        shell.Execute_Task(command);
        Assert.True(query.Get_Is_Done() && command.Get_Is_Done());
        Assert.Equal(2, Convert.ToInt32(query.Get_Result().Single().Single()));
        // A command task has no result to read, so Get_Result throws.
        Assert.Throws<FieldAccessException>(() => command.Get_Result());
        Assert.Throws<ArgumentException>(() => shell.Execute_Task(new Foreign_Task()));
    }

    [Fact]
    public void Queue_Runs_In_Order_Until_Deactivated()
    {
        // Without the third constructor flag there is no queue to add to.
        Assert.Throws<InvalidOperationException>(() => new DATA_MySql_Shell(connection_string).Queue_Query("SELECT 1", ""));
        DATA_MySql_Shell shell = new DATA_MySql_Shell(connection_string, false, true);
        shell.Execute_Command("DROP TABLE IF EXISTS queue_rows", "");
        shell.Execute_Command("CREATE TABLE queue_rows (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(20))", "");

        shell.Queue_Command("INSERT INTO queue_rows (name) VALUES ('command')", "");
        shell.Queue_Task(shell.Build_Task("INSERT INTO queue_rows (name) VALUES ('task')"));
        shell.Queue_Query("INSERT INTO queue_rows (name) VALUES ('query')", "");
        // GetResult waits behind the three queued inserts, so the rows come back in queue order.
        List<List<object>> rows = shell.GetResult("SELECT name FROM queue_rows ORDER BY id", "");
        Assert.Equal(new object[] { "command", "task", "query" }, rows.Select(r => r.Single()));

        shell.Deactivate_Queue();
        Assert.Throws<InvalidOperationException>(() => shell.Queue_Command("DO 1", ""));
    }

    [Fact]
    public void GetResult_Throws_A_Failed_Statement_And_The_Queue_Goes_On_Until_Disposed()
    {
        DATA_MySql_Shell shell = new DATA_MySql_Shell(connection_string, false, true);

        Task<List<List<object>>> failing = Task.Run(() => shell.GetResult("SELECT * FROM nosuch", "bad"));
        // Task.Run with a timeout turns a hang into a failure; Wait wraps the thrown error in
        // AggregateException.
        Exception failure = Assert.Throws<AggregateException>(() => failing.Wait(10000)).InnerException;
        Assert.Contains("nosuch", failure.Message);
        // The queue still serves statements after one fails.
        Assert.Equal(1, Convert.ToInt32(shell.GetResult("SELECT 1", "").Single().Single()));
        shell.Dispose();
        // Dispose turns the queue off.
        Assert.False(shell.enc_allow_queue);
    }
}
