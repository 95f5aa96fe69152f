/*
 * Holds one unit of queued SQL work: its ID, its statements, whether rows are wanted, and the
 * outcome fields that DATA_MySql_Shell fills in. The shell reads and writes this state through the
 * enc_ properties. The DATA_I_Task methods give callers read access to the finished task.
 */
using System;
using System.Collections.Generic;

namespace Aux_DS_DATA
{
    class DATA_Task : DATA_I_Task
    {
        int id;
        bool done = false;
        /// <summary>
        /// Stays null until a statement fails; Get_Has_Error relies on that.
        /// </summary>
        string error;

        bool require_result;
        bool allow_parallel_execution;

        List<string> sqls;
        /// <summary>
        /// Stays null unless some query returned rows.
        /// </summary>
        List<List<object>> result;

        string comment;

        public int enc_id { get { return id; } }
        public bool enc_done { get { return done; } set { done = value; } }
        public string enc_error { get { return error; } set { error = value; } }
        public bool enc_require_result { get { return require_result; } set { require_result = value; } }
        public bool enc_allow_parallel_execution { get { return allow_parallel_execution; } set { allow_parallel_execution = value; } }
        public List<string> enc_sqls { get { return sqls; } set { sqls = value; } }
        public List<List<object>> enc_result { get { return result; } set { result = value; } }
        public string enc_comment { get { return comment; } set { comment = value; } }

        /// <summary>
        /// Leaves sqls, error and result null and require_result false.
        /// </summary>
        public DATA_Task()
        { }

        public DATA_Task(int param_id, List<string> param_sqls, bool param_require_result = false, string param_comment = "", bool param_allow_parallel_execution = true)
        {
            this.id = param_id;
            this.sqls = param_sqls;
            this.require_result = param_require_result;
            this.comment = param_comment;
            this.allow_parallel_execution = param_allow_parallel_execution;
            this.done = false;
        }

        /// <summary>
        /// Throws FieldAccessException for tasks built without require_result, so only query tasks
        /// expose rows. A query task whose statements returned no rows gives null.
        /// </summary>
        public List<List<object>> Get_Result()
        {
            if (this.require_result)
            {
                return this.result;
            }
            else
            {
                throw new System.FieldAccessException();
            }
        }

        public bool Get_Is_Done()
        {
            return this.done;
        }

        public int Get_ID()
        {
            return id;
        }

        public void Set_Parallel_Execution(bool param_allow_parallel_execution)
        {
            this.allow_parallel_execution = param_allow_parallel_execution;
        }

        public string Get_Error_Text()
        {
            return this.error;
        }

        public bool Get_Has_Error()
        {
            // An error exists only if enc_error was set, which Execute_Task does when a statement
            // fails.
            return this.error != null;
        }
    }
}
