using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;

namespace Aux_DS
{
/* GUI_WebBrowser
 * 
 * GUI Web Browser that provides a NewWindow3 event for auomating click
 * tasks that would otherwise produce a popup window.
 * 
 */

    public class GUI_WebBrowser : WebBrowser
    {
        AxHost.ConnectionPointCookie cookie;
        DWebBrowserEvent2Helper helper;

        [Browsable(true)]
        public event EventHandler<WebBrowserNewWindowEventArgs> NewWindow3;

// Methods

        [PermissionSet(SecurityAction.LinkDemand, Name="FullTrust")]
        public GUI_WebBrowser()
        {
        }

        [PermissionSet(SecurityAction.LinkDemand, Name="FullTrust")]
        protected override void CreateSink()
        {
            // Make sure to call the base class or the webbrowser will not function
            base.CreateSink();

            // The helper forwards COM NewWindow3 callbacks from the browser to OnNewWindow3 on
            // this control.
            this.helper = new DWebBrowserEvent2Helper(this);
            // The cookie keeps the connection point alive. DetachSink disconnects it, so it must
            // stay in a field and not a local.
            this.cookie = new AxHost.ConnectionPointCookie(this.ActiveXInstance, this.helper, typeof(DWebBrowserEvents2));
        }

        [PermissionSet(SecurityAction.LinkDemand, Name="FullTrust")]
        protected override void DetachSink()
        {
            // DetachSink can run without a prior CreateSink, so the cookie may be null here.
            if (this.cookie != null)
            {
                // Disconnect before the base detach so no callbacks reach the helper after the
                // ActiveX sink is gone.
                this.cookie.Disconnect();
                this.cookie = null;
            }
            // Make sure to call the base class or the webbrowser will not function
            base.DetachSink();
        }
        
        protected virtual void OnNewWindow3(WebBrowserNewWindowEventArgs e)
        {
            if (NewWindow3 != null)
            {
                NewWindow3(this, e);
            }
        }

// Helper class

        private class DWebBrowserEvent2Helper : StandardOleMarshalObject, DWebBrowserEvents2
        {
            GUI_WebBrowser parent;

            public DWebBrowserEvent2Helper(GUI_WebBrowser parent)
            {
                this.parent = parent;
            }

            public void NewWindow3(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl)
            {
                // The args start from the incoming Cancel, so a handler that does nothing leaves
                // the popup decision unchanged.
                WebBrowserNewWindowEventArgs eventArgs = new WebBrowserNewWindowEventArgs(bstrUrl, Cancel);
                this.parent.OnNewWindow3(eventArgs);
                // Copying Cancel back through the ref parameter is what lets a handler block the
                // popup window.
                Cancel = eventArgs.Cancel;
            }
        }
    }

/* WebBrowserNewWindowEventArgs
 * 
 * Provides args for NewWindow3 event
 * 
 */

    public class WebBrowserNewWindowEventArgs : EventArgs
    {
        public string Url { get; set; }
        public bool Cancel { get; set; }

        public WebBrowserNewWindowEventArgs(string url, bool cancel)
        {
            this.Url = url;
            this.Cancel = cancel;
        }
    }

/* DWebBrowserEvents2
 * 
 * The browser's COM event dispatch interface, with only the NewWindow3 member
 * 
 */

    [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DWebBrowserEvents2
    {
        [DispId(273)]
        void NewWindow3(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl);
    }
}
