/*
 * Holds event argument classes. ObjectEventArgs and TypeEventArgs each carry one value in a public
 * field. NonClientPaintEventArgs carries a Graphics, bounds, a clip region and two state flags.
 */
using System;
using System.Drawing;

namespace Aux_DS_META
{
    public class ObjectEventArgs : EventArgs
    {
        /// <summary>
        /// DATA_MySql_Shell passes the finished task in this field.
        /// </summary>
        public object value;
        public ObjectEventArgs(object value)
        {
            this.value = value;
        }
    }

    public class TypeEventArgs : EventArgs
    {
        public Type value;
        public TypeEventArgs(Type value)
        {
            this.value = value;
        }
    }

    public class NonClientPaintEventArgs : EventArgs
    {
        public Rectangle Bounds { get; private set; }
        public Region ClipRegion { get; private set; }
        public bool IsMaximized { get; set; }
        public bool IsActive { get; set; }
        public Graphics Graphics { get; private set; }

        /// <summary>
        /// Graphics is required and checked, while the clip region is stored as given, even when
        /// null. IsMaximized and IsActive stay false with this constructor.
        /// </summary>
        public NonClientPaintEventArgs(Graphics graphics, Rectangle bounds, Region clipRegion)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            this.Graphics = graphics;
            this.Bounds = bounds;
            this.ClipRegion = clipRegion;
        }

        /// <summary>
        /// Makes the same check as the shorter constructor and also sets both state flags.
        /// </summary>
        public NonClientPaintEventArgs(Graphics graphics, Rectangle bounds, Region clipRegion, bool isMaximized, bool isActive)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            this.Graphics = graphics;
            this.Bounds = bounds;
            this.ClipRegion = clipRegion;
            this.IsMaximized = isMaximized;
            this.IsActive = isActive;
        }
    }
}
