/*
 * A Label that lets mouse input pass through to whatever lies beneath it at run time.
 */
using System;

using System.Windows.Forms;

namespace Aux_DS_GUI
{
    public class GUI_Passive_Label : Label
    {
        private const int WM_NCHITTEST = 0x84;
        private const int HTTRANSPARENT = -1;

        protected override void WndProc(ref Message m)
        {
            // Answering WM_NCHITTEST with HTTRANSPARENT makes Windows send mouse input to the
            // window underneath. The designer keeps normal hit testing so the label can still be
            // selected.
            if (!this.DesignMode && m.Msg == WM_NCHITTEST)
            {
                m.Result = (IntPtr)(HTTRANSPARENT);
            }
            else
            {
                base.WndProc(ref m);
            }
        }
    }
}
