/*
 * Runs caller-supplied delegates off the calling thread, repeating them for a set number of passes
 * and then optionally delivering a callback. Each public method starts one background thread that
 * owns the pass loop. Execute runs a single delegate, ExecuteChain runs a list in order, and
 * ExecuteParallel gives each listed delegate its own thread per pass. A shared ErrorHandlers
 * policy decides, for each caught exception, whether passes stop and whether the callback still
 * fires. When a Form is given, the callback is marshalled onto its UI thread through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Aux_DS_CTRL
{
    public static class CTRL_Threadder
    {
        /// <summary>
        /// Work signature shared by all three runners; only Execute keeps the returned object, and
        /// the list runners discard it.
        /// </summary>
        public delegate object MethodDelegate(object param);
        public delegate void CallBackDelegate(object returnValue);

        /// <summary>
        /// Per-exception policy: Stop_ values end the loop after the current pass, No_Callback
        /// values suppress the final callback, and Throw rethrows on the worker thread.
        /// Continue_Callback has no case, so an exception under it is swallowed and no flag
        /// changes.
        /// </summary>
        public enum ErrorHandlers
        {
            Stop_No_Callback,
            Stop_Callback,
            Continue_No_Callback,
            Continue_Callback,
            Throw
        }

        /// <summary>
        /// The loop ends when the pass count reaches param_executeCount or a Stop policy fires. The
        /// check runs after the count increment and the sleep, so at least one pass always runs. A
        /// count of zero or less never matches the counter, so passes repeat until a Stop policy
        /// ends them.
        /// </summary>
        public static void Execute(MethodDelegate param_method, object param_parameter, ThreadPriority param_priority = ThreadPriority.Normal, CallBackDelegate param_callback = null, ErrorHandlers param_errorHandler = ErrorHandlers.Continue_Callback, Form param_callbackInvokeContext = null, int param_executeCount = 1, int param_sleep_ms = 1)
        {
            // IsBackground lets the process exit while passes are still running, and
            // param_priority applies to this worker thread.
            new Thread(() =>
            {
                bool eef_call_back = true;
                // Overwritten only on success, so after a failing final pass it still holds the
                // previous pass's value. With a count of 3 and pass 3 throwing under
                // Continue_Callback, the callback gets pass 2's result, or null if no pass
                // succeeded.
                object eef_result = null;
                bool eef_stop_loop = false;

                int eef_execute_count = 0;
                do
                {
                    try
                    {
                        eef_result = param_method(param_parameter);
                    }
                    catch (Exception eef_ex)
                    {
                        switch (param_errorHandler)
                        {
                            case ErrorHandlers.Continue_No_Callback:
                                // Never reset, so one failure in any pass cancels the callback
                                // even if later passes succeed.
                                eef_call_back = false;
                                break;
                            case ErrorHandlers.Stop_Callback:
                                eef_stop_loop = true;
                                break;
                            case ErrorHandlers.Stop_No_Callback:
                                eef_stop_loop = true;
                                eef_call_back = false;
                                break;
                            case ErrorHandlers.Throw:
                                throw eef_ex;
                        }
                    }
                    eef_execute_count++;
                    // The sleep follows every pass, including the last one and one ended by a Stop
                    // policy, so it also delays the callback.
                    if (param_sleep_ms > 0) Thread.Sleep(param_sleep_ms);
                } while (eef_stop_loop == false && eef_execute_count != param_executeCount);

                if (eef_call_back == true && param_callback != null)
                {
                    if (param_callbackInvokeContext == null)
                    {
                        param_callback(eef_result);
                        return;
                    }
                    // Control.Invoke blocks this worker until the callback has run on the form's
                    // UI thread.
                    param_callbackInvokeContext.Invoke((MethodInvoker)delegate { param_callback(eef_result); });
                }
            })
            { IsBackground = true, Priority = param_priority }.Start();
        }

        /// <summary>
        /// Same pass loop as Execute, but each pass calls every method in list order with the
        /// parameter at the same index and discards return values. param_parameters therefore needs
        /// at least as many entries as param_methods.
        /// </summary>
        public static void ExecuteChain(List<MethodDelegate> param_methods, List<object> param_parameters, ThreadPriority param_priority = ThreadPriority.Normal, CallBackDelegate param_callback = null, ErrorHandlers param_errorHandler = ErrorHandlers.Continue_Callback, Form param_callbackInvokeContext = null, int param_executeCount = 1, int param_sleep_ms = 1)
        {
            new Thread(() =>
            {
                bool eef_call_back = true;
                bool eef_stop_loop = false;

                int eef_execute_count = 0;
                do
                {
                    for (int eef_i = 0; eef_i < param_methods.Count; eef_i++)
                    {
                        // After a Stop policy fires, the rest of this pass's methods are skipped
                        // before the loop exits. With three methods and the first failing under
                        // Stop_Callback, the second and third never run.
                        if(eef_stop_loop == true)
                        {
                            break;
                        }
                        try
                        {
                            param_methods[eef_i](param_parameters[eef_i]);
                        }
                        catch (Exception eef_ex)
                        {
                            switch (param_errorHandler)
                            {
                                case ErrorHandlers.Continue_No_Callback:
                                    eef_call_back = false;
                                    break;
                                case ErrorHandlers.Stop_Callback:
                                    eef_stop_loop = true;
                                    break;
                                case ErrorHandlers.Stop_No_Callback:
                                    eef_stop_loop = true;
                                    eef_call_back = false;
                                    break;
                                case ErrorHandlers.Throw:
                                    throw eef_ex;
                            }
                        }
                    }
                    eef_execute_count++;
                    if (param_sleep_ms > 0) Thread.Sleep(param_sleep_ms);
                } while (eef_stop_loop == false && eef_execute_count != param_executeCount);

                if (eef_call_back == true && param_callback != null)
                {
                    if (param_callbackInvokeContext == null)
                    {
                        // No result is kept in a chain, so the callback always receives null.
                        param_callback(null);
                        return;
                    }
                    param_callbackInvokeContext.Invoke((MethodInvoker)delegate { param_callback(null); });
                }
            })
            { IsBackground = true, Priority = param_priority }.Start();
        }

        /// <summary>
        /// Starts each method on its own background thread and waits for all of them before the
        /// next pass. The callback receives null, and the parameters are paired with the methods
        /// by index.
        /// </summary>
        public static void ExecuteParallel(List<MethodDelegate> param_methods, List<object> param_parameters, ThreadPriority param_priority = ThreadPriority.Normal, CallBackDelegate param_callback = null, ErrorHandlers param_errorHandler = ErrorHandlers.Continue_Callback, Form param_callbackInvokeContext = null, int param_executeCount = 1, int param_sleep_ms = 1)
        {
            new Thread(() =>
            {
                bool eef_call_back = true;
                bool eef_stop_loop = false;

                int eef_execute_count = 0;
                do
                {
                    // Rebuilt every pass with one false flag per method, so each pass waits only
                    // on its own threads.
                    List<bool> eef_is_done = new List<bool>();

                    foreach (var eef_method in param_methods)
                    {
                        eef_is_done.Add(false);
                    }

                    // Starting threads takes little time, so the stop check in this loop usually
                    // sees only failures from workers that ended before later ones were started. A
                    // failure after launch ends the passes at the loop condition instead.
                    for (int eef_i = 0; eef_i < param_methods.Count; eef_i++)
                    {
                        // A method left unstarted by a Stop policy counts as ended.
                        if (eef_stop_loop == true)
                        {
                            eef_is_done[eef_i] = true;
                            continue;
                        }

                        // Copy of the loop index, because the lambdas would otherwise all capture
                        // the single for variable and could read a later value, or Count, once it
                        // moved on.
                        int eef_index = eef_i;
                        // Worker threads take the default priority, not param_priority, and share
                        // eef_call_back and eef_stop_loop with the other workers.
                        new Thread(() =>
                        {
                            try
                            {
                                param_methods[eef_index](param_parameters[eef_index]);
                            }
                            catch (Exception eef_ex)
                            {
                                switch (param_errorHandler)
                                {
                                    case ErrorHandlers.Continue_No_Callback:
                                        eef_call_back = false;
                                        break;
                                    case ErrorHandlers.Stop_Callback:
                                        eef_stop_loop = true;
                                        break;
                                    case ErrorHandlers.Stop_No_Callback:
                                        eef_stop_loop = true;
                                        eef_call_back = false;
                                        break;
                                    case ErrorHandlers.Throw:
                                        throw eef_ex;
                                }
                            }
                            // Each thread sets its own flag once its method has ended.
                            eef_is_done[eef_index] = true;
                        })
                        { IsBackground = true }.Start();
                    }
                    // Contains reads the list without an enumerator, which the workers' writes
                    // would invalidate.
                    while (eef_is_done.Contains(false))
                    {
                        // Polling interval, so a pass can end up to 100 ms after its last method
                        // finishes.
                        Thread.Sleep(100);
                    }
                    eef_execute_count++;
                    if (param_sleep_ms > 0) Thread.Sleep(param_sleep_ms);
                } while (eef_stop_loop == false && eef_execute_count != param_executeCount);

                if (eef_call_back == true && param_callback != null)
                {
                    if (param_callbackInvokeContext == null)
                    {
                        param_callback(null);
                        return;
                    }
                    param_callbackInvokeContext.Invoke((MethodInvoker)delegate { param_callback(null); });
                }
            })
            { IsBackground = true, Priority = param_priority }.Start();
        }
    }
}
