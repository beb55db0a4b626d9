using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization;
using Prediktor1.Classes;

namespace Prediktor1 {
    /// <summary>
    /// End point of a line on the canvas; its right-click menu is the form's line menu.
    /// </summary>
    [Serializable]
    public class MarkControl : Control, ISerializable {
        public MarkControl() {
            this.Size = new Size(10, 10);
            this.BackColor = Color.Red;
        }

        public MarkControl(SerializationInfo info, StreamingContext ctxt)
            : this() {
            this.Location = (Point)info.GetValue("Location", typeof(Point));
            this.color = (Color)info.GetValue("Color", typeof(Color));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt) {
            info.AddValue("Location", this.Location);
            info.AddValue("Color", this.color);
        }

        public Color color {
            get { return this.BackColor; }
            set { this.BackColor = value; }
        }

        /// <summary>
        /// The point lines are drawn to, in canvas coordinates.
        /// </summary>
        public Point Center {
            get { return new Point(this.Left + this.Width / 2, this.Top + this.Height / 2); }
        }

        protected override void OnParentChanged(EventArgs e) {
            base.OnParentChanged(e);
            DDForm form = this.Parent == null ? null : this.Parent.FindForm() as DDForm;
            if (form != null) {
                this.ContextMenu = form.linecmenu;
            }
        }
    }
}
