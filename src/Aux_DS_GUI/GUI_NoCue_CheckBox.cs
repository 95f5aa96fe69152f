/*
 * A CheckBox that never takes focus and never draws focus cues, and that lets outside code raise
 * its click and mouse-up handling.
 */
using System;
using System.Windows.Forms;

namespace Aux_DS_GUI
{
    public class GUI_NoCue_CheckBox : CheckBox
    {
        public GUI_NoCue_CheckBox()
        {
            // Not selectable, so Tab and clicks do not move focus to it.
            this.SetStyle(ControlStyles.Selectable, false);
        }

        protected override bool ShowFocusCues
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Declared public, this hides the protected base member so other code can raise Click
        /// directly.
        /// </summary>
        public virtual void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }
    }
}
