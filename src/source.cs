/*
 * Implements the data-source block. It draws with a pair of images, exposes a single output sensor
 * on its right edge and opens its own settings form. There are two ways to build one. The editor
 * constructor creates a fresh block. The serialization constructor restores position, size,
 * sensors, name and number from a saved diagram, then wires the mouse, paint and key events itself
 * and registers with the main window. Double-clicking first completes a pending connection, if one
 * is being drawn, and then shows the form modally.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Serialization;
using Prediktor1.Classes;
using System.Data;
using System.Collections;
using Prediktor1.Forms;

namespace Prediktor1
{
    [Serializable]
    public class source : block, ISerializable
    {
        public Forms.SourceForm form;

        

        public source() : base() { }
        public source(int[] io, Size size, Point loc, int blockNo, Form1 _parrent) : base(io, size, loc, blockNo, _parrent)
        {
            
            image = new Bitmap[] { Properties.Resources.input, Properties.Resources.input1 };
            setImage(false);

            // The single output sensor, number 1, is 10 by 10 pixels, sits 1 pixel in from the
            // right edge and is centred vertically. For a 60 by 40 block its corner is at (49,
            // 15).
            sensors.Add(new Sensor(new Rectangle(new Point(this.Width - 11, this.Height / 2 - 5), new Size(10, 10)), nodeType.output, new System.Collections.ArrayList(), new System.Collections.ArrayList(), 1));

            blockName = "Source " + blockNo.ToString();
            this.DoubleClick += new EventHandler(blockDoubleClick);


            form = new Forms.SourceForm(this);
            

        }        
        /// <summary>
        /// These keys must match the ones the serialization constructor reads. The first entry,
        /// keyed by the type name, holds the block itself and is not read back below.
        /// </summary>
        public  override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue(this.GetType().ToString(), this, typeof(source));
            info.AddValue("Location", this.Location);
            info.AddValue("Size", this.Size);
            info.AddValue("Sensors", sensors);
            info.AddValue("Name", blockName);
            info.AddValue("Number", blockNr);
        }
        public source(SerializationInfo info, StreamingContext ctxt)
            : base()
        {
            this.Location = (Point)info.GetValue("Location", typeof(Point));
            this.Size = (Size)info.GetValue("Size", typeof(Size));
            sensors = (ArrayList)info.GetValue("Sensors", typeof(ArrayList));
            blockNr = (int)info.GetValue("Number", typeof(int));
            blockName = (string)info.GetValue("Name", typeof(string));
            // The owner is the main window handed in as the stream's context, else the active form.
            parrent = (Form1)(ctxt.Context ?? Form.ActiveForm);

            this.BackColor = Color.White;
            this.Visible = true;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.BringToFront();
            this.MouseDown += new MouseEventHandler(pb_MouseDown);
            this.MouseUp += new MouseEventHandler(pb_MouseUp);
            this.MouseMove += new MouseEventHandler(pb_MouseMove);
            this.Paint += new PaintEventHandler(pb_Paint);
            this.PreviewKeyDown += new PreviewKeyDownEventHandler(block_PreviewKeyDown);
            selectionMark = new SelectionMark(new Rectangle(new Point(this.Width - 5, this.Height - 5), new Size(5, 5)), Color.Black);
            
            image = new Bitmap[] { Properties.Resources.input, Properties.Resources.input1 };
            setImage(false);
            
            this.DoubleClick += new EventHandler(blockDoubleClick);
            form = new Forms.SourceForm(this);


            // The restored block places itself on the canvas, routes sensor clicks to the main
            // window, and adds its tooltip, block-list entry and tree-view entry.
            parrent.image.Controls.Add(this);

            this.SensorClick += new block.ClickHandler(parrent.b_SensorClick);

            

            parrent.tt.SetToolTip(this, blockName);
            parrent.blocks.Add(this);

            parrent.refreshTreeView();
        }
        public override void openForm()
        {
            form.Show();
        }

        /// <summary>
        /// In line-drawing mode a synthetic left click at (0,0) goes to Mark_MouseDown, so the
        /// double-click also counts as a connection click. After that, the form opens modally and
        /// blocks until it is closed.
        /// </summary>
        private void blockDoubleClick(object sender, EventArgs e)
        {
            if (parrent.drawLine)
            {
                parrent.Mark_MouseDown(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
            form.Open();
        }
    }
}
