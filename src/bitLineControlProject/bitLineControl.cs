/*
 * A control that draws a straight line between two points of its parent. Its bounds cover both
 * points. Where wires' bounds overlap, each paints the other wires' lines too and passes a hover
 * on to the wire whose line is under the mouse, so crossing wires all show and answer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace bitLineControlProject
{
    public class bitLineControl : Control
    {
        private Point start, end;
        private int lineBorder;
        private Color lineColor = Color.Black;

        public bitLineControl(Point start, Point end)
        {
            Rectangle bounds = Rectangle.FromLTRB(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y),
                                                  Math.Max(start.X, end.X) + 1, Math.Max(start.Y, end.Y) + 1);
            bounds.Inflate(3, 3);
            Bounds = bounds;
            this.start = new Point(start.X - bounds.X, start.Y - bounds.Y);
            this.end = new Point(end.X - bounds.X, end.Y - bounds.Y);
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }

        /// <summary>
        /// Extra pixels of line width on each side.
        /// </summary>
        public int LineBorder
        {
            get { return lineBorder; }
            set { lineBorder = value; Invalidate(); }
        }

        public Color LineColor
        {
            get { return lineColor; }
            set { lineColor = value; Invalidate(); }
        }

        /// <summary>
        /// Distance in pixels from p (in the parent's coordinates) to the line.
        /// </summary>
        private double distance(Point p)
        {
            double x = p.X - Left - start.X, y = p.Y - Top - start.Y;
            double dx = end.X - start.X, dy = end.Y - start.Y;
            double t = Math.Max(0, Math.Min(1, (x * dx + y * dy) / Math.Max(1, dx * dx + dy * dy)));
            return Math.Sqrt((x - t * dx) * (x - t * dx) + (y - t * dy) * (y - t * dy));
        }

        protected override void OnMouseHover(EventArgs e)
        {
            if (Parent == null)
            {
                base.OnMouseHover(e);
                return;
            }
            Point p = Parent.PointToClient(Cursor.Position);
            bitLineControl nearest = null;
            double best = 3;
            foreach (Control c in Parent.Controls)
            {
                bitLineControl wire = c as bitLineControl;
                if (wire != null && wire.Bounds.Contains(p) && wire.distance(p) <= best + wire.lineBorder)
                {
                    best = wire.distance(p) - wire.lineBorder;
                    nearest = wire;
                }
            }
            if (nearest != null)
                nearest.hover(e);
        }

        private void hover(EventArgs e)
        {
            base.OnMouseHover(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            foreach (Control c in Parent == null ? new Control[] { this } : (System.Collections.IEnumerable)Parent.Controls)
            {
                bitLineControl wire = c as bitLineControl;
                if (wire != null && wire.Bounds.IntersectsWith(Bounds))
                    using (Pen pen = new Pen(wire.lineColor, 1 + 2 * wire.lineBorder))
                        e.Graphics.DrawLine(pen, Point.Add(wire.start, new Size(wire.Left - Left, wire.Top - Top)),
                                            Point.Add(wire.end, new Size(wire.Left - Left, wire.Top - Top)));
            }
        }
    }
}
