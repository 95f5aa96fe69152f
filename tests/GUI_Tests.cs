/*
 * Reach the protected members of the Aux_DS_GUI controls through reflection. The checks confirm
 * that the NoCue controls take no focus, that the Passive controls let hit tests through, and that
 * the browser's nested helper forwards NewWindow3. The assembly attribute makes every test class
 * in this assembly run one at a time.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Aux_DS;
using Aux_DS_GUI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GUI_Tests
{
    const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;

    [Fact]
    public void NoCue_Controls_Take_No_Focus_And_Click_Through_Their_Public_OnClick()
    {
        GUI_NoCue_Button button = new GUI_NoCue_Button();
        GUI_NoCue_CheckBox check_box = new GUI_NoCue_CheckBox();
        int clicks = 0;
        button.Click += (s, e) => clicks++;
        check_box.Click += (s, e) => clicks++;

        foreach (Control control in new Control[] { button, check_box })
        {
            // GetStyle is protected on Control, while ShowFocusCues is looked up on each control's
            // own type.
            Assert.False((bool)typeof(Control).GetMethod("GetStyle", hidden).Invoke(control, new object[] { ControlStyles.Selectable }));
            Assert.False((bool)control.GetType().GetProperty("ShowFocusCues", hidden).GetValue(control));
        }

        button.OnClick(EventArgs.Empty);
        check_box.OnClick(EventArgs.Empty);
        Assert.Equal(2, clicks);
        // OnClick on the check box also flips Checked.
        Assert.True(check_box.Checked);
    }

    [Theory]
    [InlineData(typeof(GUI_Passive_Label))]
    [InlineData(typeof(GUI_Passive_Panel))]
    public void Passive_Controls_Answer_Hit_Tests_Transparent_And_Pass_Other_Messages_On(Type param_type)
    {
        // Reading Handle below creates the window the messages are addressed to.
        Control control = (Control)Activator.CreateInstance(param_type);
        bool mouse_down = false;
        control.MouseDown += (s, e) => mouse_down = true;
        MethodInfo wnd_proc = param_type.GetMethod("WndProc", hidden);

        object[] hit_test = { Message.Create(control.Handle, 0x84, IntPtr.Zero, IntPtr.Zero) };
        wnd_proc.Invoke(control, hit_test);
        // WndProc takes the Message by reference, so its Result is read back from the argument
        // array.
        Assert.Equal((IntPtr)(-1), ((Message)hit_test[0]).Result);

        // A left-button-down message is handled normally and raises MouseDown.
        wnd_proc.Invoke(control, new object[] { Message.Create(control.Handle, 0x201, (IntPtr)1, IntPtr.Zero) });
        Assert.True(mouse_down);
    }

    [Fact]
    public void WebBrowser_Helper_Raises_NewWindow3_And_Hands_Cancel_Back()
    {
        GUI_WebBrowser browser = new GUI_WebBrowser();
        string url = null;
        browser.NewWindow3 += (s, e) => { url = e.Url; e.Cancel = true; };
        // The browser control calls the control's own helper through DWebBrowserEvents2.
        Type helper_type = typeof(GUI_WebBrowser).GetNestedType("DWebBrowserEvent2Helper", BindingFlags.NonPublic);
        DWebBrowserEvents2 helper = (DWebBrowserEvents2)Activator.CreateInstance(helper_type, browser);

        object disp = null;
        bool cancel = false;
        // cancel is passed by reference, carrying the handler's e.Cancel back to the browser.
        helper.NewWindow3(ref disp, ref cancel, 0, "http://localhost/", "http://localhost/popup");
        Assert.Equal("http://localhost/popup", url);
        Assert.True(cancel);
    }
}
