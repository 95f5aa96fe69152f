/*
 * Drive CTRL_Threadder's Execute, ExecuteChain and ExecuteParallel with shared counters, and wait
 * on ManualResetEvents because the callbacks arrive from other threads. Together they fix how the
 * run count repeats the work, which result the callback gets, which thread it runs on, and what
 * each ErrorHandlers policy does after a failure.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Aux_DS_CTRL;
using Xunit;

public class CTRL_Threadder_Tests
{
    [Fact]
    public void Execute_Runs_The_Count_And_Calls_Back_With_The_Last_Result_On_The_Form_Thread()
    {
        Form form = null;
        int form_thread = 0, callback_thread = 0, runs = 0;
        object returned = null;
        ManualResetEvent shown = new ManualResetEvent(false), called = new ManualResetEvent(false);
        // The form gets its own thread and message loop so that a callback marshalled to it can
        // run; waiting for Shown makes sure its handle exists before Execute.
        Thread ui = new Thread(() =>
        {
            form = new Form();
            form.Shown += (s, e) => { form_thread = Thread.CurrentThread.ManagedThreadId; shown.Set(); };
            Application.Run(form);
        });
        ui.Start();
        Assert.True(shown.WaitOne(10000));

        // With a count of 3 the method runs three times, and the callback gets only the last
        // result, the boxed 3.
        CTRL_Threadder.Execute(p => ++runs, null, ThreadPriority.Normal, r => { returned = r; callback_thread = Thread.CurrentThread.ManagedThreadId; called.Set(); },
            CTRL_Threadder.ErrorHandlers.Continue_Callback, form, 3);
        Assert.True(called.WaitOne(5000));
        // Close must run on the form's thread, and Join lets Application.Run return before the
        // asserts.
        form.Invoke((MethodInvoker)form.Close);
        ui.Join();

        Assert.Equal(3, runs);
        Assert.Equal(3, returned);
        Assert.Equal(form_thread, callback_thread);
    }

    /// <summary>
    /// The method throws on run 2 of 3. Stop policies end there, and Stop_Callback reports 1, the
    /// last good result; Continue policies finish all 3, and Continue_Callback reports 3. A null
    /// expected result also means no callback, so WaitOne times out.
    /// </summary>
    [Theory]
    [InlineData(CTRL_Threadder.ErrorHandlers.Stop_No_Callback, 2, null)]
    [InlineData(CTRL_Threadder.ErrorHandlers.Stop_Callback, 2, 1)]
    [InlineData(CTRL_Threadder.ErrorHandlers.Continue_No_Callback, 3, null)]
    [InlineData(CTRL_Threadder.ErrorHandlers.Continue_Callback, 3, 3)]
    public void Execute_Follows_The_Error_Policy(CTRL_Threadder.ErrorHandlers param_policy, int param_runs, object param_returned)
    {
        int runs = 0;
        object returned = null;
        ManualResetEvent called = new ManualResetEvent(false);
        CTRL_Threadder.Execute(p => { if (++runs == 2) { throw new Exception("second run"); } return runs; }, null, ThreadPriority.Normal,
            r => { returned = r; called.Set(); }, param_policy, null, 3);

        Assert.Equal(param_returned != null, called.WaitOne(1000));
        Assert.Equal(param_runs, runs);
        Assert.Equal(param_returned, returned);
    }

    [Fact]
    public void ExecuteChain_Runs_The_Methods_In_Order_With_Their_Parameters_Each_Pass()
    {
        List<string> calls = new List<string>();
        ManualResetEvent called = new ManualResetEvent(false);
        // Parameters pair with methods by position, so a gets 1 and b gets 2, and a count of 2
        // repeats the whole chain.
        CTRL_Threadder.ExecuteChain(new List<CTRL_Threadder.MethodDelegate> { p => { calls.Add("a" + p); return null; }, p => { calls.Add("b" + p); return null; } },
            new List<object> { 1, 2 }, ThreadPriority.Normal, r => called.Set(), CTRL_Threadder.ErrorHandlers.Continue_Callback, null, 2);

        Assert.True(called.WaitOne(5000));
        Assert.Equal(new[] { "a1", "b2", "a1", "b2" }, calls);
    }

    [Fact]
    public void ExecuteChain_Stop_Skips_The_Rest_Of_The_Chain()
    {
        List<string> calls = new List<string>();
        ManualResetEvent called = new ManualResetEvent(false);
        CTRL_Threadder.ExecuteChain(new List<CTRL_Threadder.MethodDelegate> { p => { throw new Exception("first"); }, p => { calls.Add("b" + p); return null; } },
            new List<object> { 1, 2 }, ThreadPriority.Normal, r => called.Set(), CTRL_Threadder.ErrorHandlers.Stop_Callback, null, 2);

        Assert.True(called.WaitOne(5000));
        Assert.Empty(calls);
    }

    [Fact]
    public void ExecuteParallel_Calls_Back_After_Every_Method_Has_Ended()
    {
        List<object> ended = new List<object>();
        ManualResetEvent called = new ManualResetEvent(false);
        int ended_at_callback = 0;
        // Each call sleeps for its parameter in milliseconds, so 300 ends before 500; the list is
        // locked because both threads add to it.
        CTRL_Threadder.MethodDelegate sleep_then_count = p => { Thread.Sleep((int)p); lock (ended) { ended.Add(p); } return null; };
        CTRL_Threadder.ExecuteParallel(new List<CTRL_Threadder.MethodDelegate> { sleep_then_count, sleep_then_count }, new List<object> { 500, 300 },
            ThreadPriority.Normal, r => { ended_at_callback = ended.Count; called.Set(); });

        Assert.True(called.WaitOne(5000));
        Assert.Equal(2, ended_at_callback);
        Assert.Equal(new object[] { 300, 500 }, ended);
    }

    [Fact]
    public void ExecuteParallel_Stop_No_Callback_Ends_The_Passes_Without_A_Callback()
    {
        int runs = 0;
        ManualResetEvent called = new ManualResetEvent(false);
        // Only the first pass's increment counts: the failure in that pass stops the other two,
        // hence 1 rather than 3.
        CTRL_Threadder.ExecuteParallel(new List<CTRL_Threadder.MethodDelegate> { p => Interlocked.Increment(ref runs), p => { throw new Exception("failed"); } },
            new List<object> { null, null }, ThreadPriority.Normal, r => called.Set(), CTRL_Threadder.ErrorHandlers.Stop_No_Callback, null, 3);

        Assert.False(called.WaitOne(1500));
        Assert.Equal(1, runs);
    }
}
