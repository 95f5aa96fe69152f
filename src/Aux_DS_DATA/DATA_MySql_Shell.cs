/*
 * Runs MySQL statements for callers, either directly on the calling thread or through a queue
 * served by one background loop. Each statement opens its own connection from the stored
 * connection string and reads all rows into lists of values. It can also log the statement, its
 * comment and the outcome. Queued work is wrapped in DATA_Task objects with random unique IDs.
 * ProcessQueue dequeues them, runs each through Execute_Task and moves it to tasks_done, where
 * GetResult polls for it by ID. Activate_Queue must run before any Queue_ method, and
 * Deactivate_Queue or Dispose stops the loop after its current task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Threading;
using System.Data.SqlClient;
using Aux_DS_CTRL;
using Aux_DS_META;

namespace Aux_DS_DATA
{
    public class DATA_MySql_Shell : IDisposable
    {
        string connection_string = "";

        /// <summary>
        /// Finished tasks stay here for the life of the object, and GetResult finds them by ID;
        /// nothing removes them.
        /// </summary>
        List<DATA_I_Task> tasks_done = new List<DATA_I_Task>();
        /// <summary>
        /// Both the callers that enqueue and the loop that dequeues use this, so every access locks
        /// it.
        /// </summary>
        Queue<DATA_I_Task> tasks_queue = new Queue<DATA_I_Task>();

        /// <summary>
        /// allow_queue is the loop's run condition and the gate for every Queue_ method;
        /// queue_running tells Deactivate_Queue whether the loop has exited.
        /// </summary>
        bool allow_queue = false;
        bool queue_running = false;

        int max_parallel_tasks = 1;

        META_Logger logger;

        /// <summary>
        /// Holds every ID handed out by Build_Task so new tasks never reuse one; it only grows.
        /// </summary>
        List<int> used_ids = new List<int>();
        Random random_generator = new Random();

        /// <summary>
        /// The queue starts here when param_allow_queue is true; otherwise queuing is switched off
        /// without waiting, since no loop has been started.
        /// </summary>
        public DATA_MySql_Shell(string param_connection_string, bool param_logging = false, bool param_allow_queue = false, int param_max_parallel_tasks_in_queue = 1, ThreadPriority param_queue_priority = ThreadPriority.Normal)
        {
            this.connection_string = param_connection_string;
            this.max_parallel_tasks = param_max_parallel_tasks_in_queue;

            if (param_logging)
            {
                this.logger = new META_Logger();
            }

            if (param_allow_queue)
            {
                Activate_Queue(param_queue_priority);
            }
            else
            {
                Deactivate_Queue(false);
            }
        }

        public void Activate_Queue(ThreadPriority param_priority = ThreadPriority.Normal)
        {
            this.allow_queue = true;

            if (!queue_running)
            {
                // The queue runs ProcessQueue on a worker started through CTRL_Threadder.
                // queue_running is set before that thread begins, so calling this twice quickly
                // does not start two loops.
                this.queue_running = true;
                CTRL_Threadder.Execute(ProcessQueue, null, param_priority, null, CTRL_Threadder.ErrorHandlers.Continue_Callback, null, 1, 1);
            }
        }

        /// <summary>
        /// Clearing allow_queue lets the loop finish its current pass and exit. With waiting on,
        /// this call blocks, polling every millisecond, until On_Queue_Processing_Stopped clears
        /// queue_running. Tasks still queued are left in tasks_queue.
        /// </summary>
        public void Deactivate_Queue(bool param_wait_to_finish = true)
        {
            this.allow_queue = false;

            if (param_wait_to_finish)
            {
                while (queue_running)
                {
                    Thread.Sleep(1);
                }
            }
        }

        public bool enc_allow_queue { get { return this.allow_queue; } }
        public string enc_connection_string { get { return this.connection_string; } }

        /// <summary>
        /// Returns one inner list per row, each holding FieldCount values in column order as the
        /// reader gives them. A statement with no rows returns an empty outer list. Failures are
        /// logged and thrown again to the caller.
        /// </summary>
        public List<List<object>> Execute_Query(string param_query, string param_comment)
        {
            List<List<object>> result = new List<List<object>>();

            using (MySqlConnection connection = new MySqlConnection(connection_string))
            {
                try
                {
                    connection.Open();

                    MySqlCommand query_command = new MySqlCommand(param_query, connection);
                    // The largest int value gives long statements far more time than the default
                    // timeout.
                    query_command.CommandTimeout = int.MaxValue;

                    using (MySqlDataReader MSDBReader = query_command.ExecuteReader())
                    {
                        int count = 0;

                        while (MSDBReader.Read())
                        {
                            // count is reset for each row so every row reads its columns from 0.
                            count = 0;
                            result.Add(new List<object>());
                            for (; count < MSDBReader.FieldCount; count++)
                            {
                                result.Last().Add(MSDBReader.GetValue(count));
                            }
                        }
                    }

                    if (this.logger != null) { this.logger.LogEntry("Query", new List<string>() { param_query, param_comment, "Done." }); }
                }
                catch (Exception e)
                {
                    if (this.logger != null) { this.logger.LogEntry("Query", new List<string>() { param_query, param_comment, "Failed, message: " + e.Message + "." }); }
                    throw e;
                }
            }

            return result;
        }

        /// <summary>
        /// Follows the same open, run, log and rethrow pattern as Execute_Query, for statements
        /// whose rows are not wanted.
        /// </summary>
        public void Execute_Command(string param_query, string param_comment)
        {
            using (MySqlConnection con = new MySqlConnection(this.connection_string))
            {
                try
                {
                    con.Open();

                    MySqlCommand command = new MySqlCommand(param_query, con);
                    command.CommandTimeout = int.MaxValue;

                    command.ExecuteNonQuery();

                    if (this.logger != null) { this.logger.LogEntry("Command", new List<string>() { param_query, param_comment, "Done." }); }
                }
                catch (Exception e)
                {
                    if (this.logger != null) { this.logger.LogEntry("Command", new List<string>() { param_query, param_comment, "Failed, message: " + e.Message + "." }); }
                    throw e;
                }
            }
        }

        /// <summary>
        /// Only DATA_Task instances can run, since the SQL list, flags and result slots live on
        /// that class. The type check sits outside the try, so a wrong type throws to the caller
        /// instead of being stored as an error.
        /// </summary>
        public DATA_I_Task Execute_Task(DATA_I_Task param_task)
        {
            DATA_Task task = param_task as DATA_Task;

            if (task == null)
            {
                throw new ArgumentException("Invalid task type, only use provided Task Builder for task objects!");
            }

            try
            {
                // With a result required, each statement runs as a query and any non-empty result
                // replaces the previous one. For statements returning 3 rows, 0 rows and 2 rows,
                // the task keeps the 2-row result; if none return rows, enc_result stays null.
                if (task.enc_require_result) 
                {
                    foreach (string query in task.enc_sqls)
                    {
                        List<List<object>> result = Execute_Query(query, task.enc_comment);
                        if (result.Count > 0)
                        {
                            task.enc_result = result;
                        }
                    }
                }
                else
                {
                    // Statements run in list order, each on its own connection, so a failure
                    // part-way leaves the earlier ones applied.
                    foreach (string query in task.enc_sqls)
                    {
                        Execute_Command(query, task.enc_comment);
                    }
                }
            }
            catch (Exception e)
            {
                // A failing statement ends the task. Its message goes into enc_error and the task
                // is still handed on as done, so the queue thread goes on.
                task.enc_error = e.Message;
            }

            // done is set and TaskDone is raised whether the statements succeeded or not; callers
            // tell the two apart through Get_Has_Error.
            task.enc_done = true;
            OnTaskDone(new ObjectEventArgs(task));

            return task;
        }

        /// <summary>
        /// IDs come from Random.Next, which yields non-negative ints, and are redrawn while already
        /// used, for up to 10,000 draws.
        /// </summary>
        public DATA_I_Task Build_Task(List<string> param_queries, bool param_require_result = false, string param_comment = "", bool param_allow_parallel_execution = true)
        {
            int count = 0;

            int id = 0;
            do
            {
                id = random_generator.Next();
                count++;
            } 
            while (used_ids.Contains(id) && count < 10000);
            if (count == 10000) { throw new TimeoutException("Unable to generate unique task ID after 10,000 attempts."); } // This will probably never be seen....

            used_ids.Add(id);

            // The task is only built here; it is not queued until it is passed to Queue_Task.
            DATA_I_Task task = new DATA_Task(id, param_queries, param_require_result, param_comment, param_allow_parallel_execution);

            return task;
        }

        /// <summary>
        /// Single-statement form of Build_Task, using the same ID drawing, with the query wrapped
        /// in a one-item list.
        /// </summary>
        public DATA_I_Task Build_Task(string param_query, bool param_require_result = false, string param_comment = "", bool param_allow_parallel_execution = true)
        {
            int count = 0;

            int id = 0;
            do
            {
                id = random_generator.Next();
                count++;
            }
            while (used_ids.Contains(id) && count < 10000);
            if (count == 10000) { throw new TimeoutException("Unable to generate unique task ID after 10,000 attempts."); } // This will probably never be seen....

            used_ids.Add(id);

            DATA_I_Task task = new DATA_Task(id, new List<string>() { param_query }, param_require_result, param_comment, param_allow_parallel_execution);
            
            return task;
        }

        /// <summary>
        /// Queues a result-returning task and hands back its ID for GetResult or for finding the
        /// task in tasks_done.
        /// </summary>
        public int Queue_Query(string param_query, string param_comment, bool param_allow_parallel_execution = true)
        {
            if (!this.allow_queue)
            {
                throw new InvalidOperationException("Queuing currently not allowed for this connection.");
            }

            DATA_I_Task task = Build_Task(param_query, true, param_comment, param_allow_parallel_execution);

            lock (this.tasks_queue)
            {
                tasks_queue.Enqueue(task);
            }

            return task.Get_ID();
        }

        /// <summary>
        /// Queues a task that runs through Execute_Command, so no rows are kept; the returned ID
        /// still identifies it in tasks_done.
        /// </summary>
        public int Queue_Command(string param_query, string param_comment, bool param_allow_parallel_execution = true)
        {
            if (!this.allow_queue)
            {
                throw new InvalidOperationException("Queuing currently not allowed for this connection.");
            }

            DATA_I_Task task = Build_Task(param_query, false, param_comment, param_allow_parallel_execution);

            lock (this.tasks_queue)
            {
                tasks_queue.Enqueue(task);
            }

            return task.Get_ID();
        }

        /// <summary>
        /// Queues a task built earlier with Build_Task. Unlike Queue_Query this returns nothing, so
        /// the caller keeps the task to read its ID.
        /// </summary>
        public void Queue_Task(DATA_I_Task param_task, bool param_allow_parallel_execution = true)
        {
            if (!this.allow_queue)
            {
                throw new InvalidOperationException("Queuing currently not allowed for this connection.");
            }

            lock (this.tasks_queue)
            {
                tasks_queue.Enqueue(param_task);
            }
        }

        /// <summary>
        /// Each pass takes at most one task and then sleeps 1 ms, so tasks run one at a time in
        /// queue order. The lock is held only for the dequeue, not while statements run.
        /// </summary>
        object ProcessQueue(object param)
        {
            this.On_Queue_Processing_Started(EventArgs.Empty);

            while (allow_queue)
            {
                DATA_I_Task task = null;

                lock (this.tasks_queue)
                {
                    if (tasks_queue.Count > 0)
                    {
                        task = tasks_queue.Dequeue();
                    }
                }

                if (task != null)
                {
                    task = Execute_Task(task);

                    // GetResult searches tasks_done from another thread, so both lock it.
                    lock (this.tasks_done)
                    {
                        tasks_done.Add(task);
                    }
                }

                Thread.Sleep(1);
            }

            this.On_Queue_Processing_Stopped(EventArgs.Empty);

            return null;
        }

        /// <summary>
        /// Blocks the caller until its query has passed through the queue. It polls tasks_done
        /// every 100 ms for the ID, then rethrows a stored error as a plain Exception or returns
        /// the rows. The queue must be active, as Queue_Query throws otherwise.
        /// </summary>
        public List<List<object>> GetResult(string query, string comment)
        {
            int targetId = this.Queue_Query(query, comment);

            DATA_I_Task result = null;

            do
            {
                lock (this.tasks_done)
                {
                    result = tasks_done.Find(p => p.Get_ID() == targetId);
                }
                Thread.Sleep(100);
            }
            while (result == null);

            while (!result.Get_Is_Done())
            {
                Thread.Sleep(1000);
            }

            if (result.Get_Has_Error())
            {
                throw new Exception(result.Get_Error_Text());
            }

            return (result.Get_Result());
        }

// EVENTS

        private event System.EventHandler TaskDone;

        /// <summary>
        /// The sender is null and the task travels in ObjectEventArgs.value.
        /// </summary>
        private void OnTaskDone(ObjectEventArgs e)
        {
            if (TaskDone != null)
            {
                TaskDone(null, e);
            }
        }

        private event System.EventHandler Queue_Processing_Started;

        private void On_Queue_Processing_Started(System.EventArgs e)
        {
            this.queue_running = true;

            if (Queue_Processing_Started != null)
            {
                Queue_Processing_Started(null, e);
            }
        }

        private event System.EventHandler Queue_Processing_Stopped;

        private void On_Queue_Processing_Stopped(System.EventArgs e)
        {
            // queue_running becomes false only after the loop's last pass, which is what
            // Deactivate_Queue waits for.
            this.queue_running = false;

            if (Queue_Processing_Stopped != null)
            {
                Queue_Processing_Stopped(null, e);
            }
        }

// EVENTS

        public void Dispose()
        {
            // The queue thread is stopped, after its current task, before the logger is released.
            Deactivate_Queue();
            if (this.logger != null) { this.logger.Dispose(); }
        }
    }
}
