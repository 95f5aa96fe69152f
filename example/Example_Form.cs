/*
 * Shows a form that runs one SQL statement on a background thread and puts the rows or the error
 * text into a label. The click handler copies the statement and the check box state, hands
 * Run_Statement to CTRL_Threadder, and gets the string back on the form thread. The shell lives as
 * long as the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Aux_DS_CTRL;
using Aux_DS_DATA;
using Aux_DS_GUI;

namespace Aux_DS_Example
{
    /// <summary>
    /// Runs one SQL statement through DATA_MySql_Shell on a background thread and shows the rows,
    /// or the error's message. Started with a MySQL/MariaDB connection string as its argument.
    /// </summary>
    public class Example_Form : Form
    {
        DATA_MySql_Shell shell;
        TextBox statement = new TextBox() { Dock = DockStyle.Top, Text = "SELECT 1, 'one'" };
        GUI_NoCue_CheckBox use_queue = new GUI_NoCue_CheckBox() { Dock = DockStyle.Top, Text = "Through the queue" };
        GUI_NoCue_Button run = new GUI_NoCue_Button() { Dock = DockStyle.Top, Text = "Run" };
        GUI_Passive_Label outcome = new GUI_Passive_Label() { Dock = DockStyle.Fill };

        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new Example_Form(args[0]));
        }

        public Example_Form(string param_connection_string)
        {
            this.Text = "Aux_DS example";
            this.shell = new DATA_MySql_Shell(param_connection_string, true, true);

            GUI_Passive_Panel panel = new GUI_Passive_Panel() { Dock = DockStyle.Fill };
            panel.Controls.Add(outcome);
            // Docking is laid out from the end of the collection, so statement sits topmost, then
            // the check box and the button, and the Fill panel takes the rest.
            this.Controls.AddRange(new Control[] { panel, run, use_queue, statement });

            run.Click += (s, e) =>
            {
                // Read here on the UI thread, since the lambda below runs on a worker thread.
                string sql = statement.Text;
                bool queued = use_queue.Checked;
                CTRL_Threadder.Execute(p => Run_Statement(sql, queued), null, ThreadPriority.Normal, r => outcome.Text = (string)r, CTRL_Threadder.ErrorHandlers.Continue_Callback, this);
            };
            this.FormClosed += (s, e) => shell.Dispose();
        }

        string Run_Statement(string param_sql, bool param_queued)
        {
            try
            {
                List<List<object>> rows = param_queued ? shell.GetResult(param_sql, "example") : shell.Execute_Query(param_sql, "example");
                return string.Join(Environment.NewLine, rows.Select(r => string.Join(" | ", r)));
            }
            catch (Exception e)
            {
                // Returning the message keeps the result a string, so the callback's cast holds.
                return e.Message;
            }
        }
    }
}
