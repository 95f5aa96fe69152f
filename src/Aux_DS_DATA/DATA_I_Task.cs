/*
 * Declares a task contract: completion and error polling, a nested result list, an ID and a
 * parallel-execution switch.
 */
using System.Collections.Generic;

namespace Aux_DS_DATA
{
    public interface DATA_I_Task
    {
        bool Get_Is_Done();
        List<List<object>> Get_Result();
        int Get_ID();
        void Set_Parallel_Execution(bool param_allow_parallel_execution);
        string  Get_Error_Text();
        bool Get_Has_Error();
    }
}
