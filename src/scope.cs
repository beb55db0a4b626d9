/*
 * Implements the scope block: an end block with one input sensor and no output, which shows
 * incoming tables on its form. inputCheck accepts a connection when the upstream packet's first
 * value is positive and its schema has columns. propageteToOutputForCheck always succeeds, since
 * there is no downstream block to check. processData passes any non-empty table to the form's
 * AddCols, and clear empties the graph and both list boxes. A scope can also be rebuilt from a
 * saved diagram, where it registers itself with the active main window.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Serialization;
using Prediktor1.Classes;
using System.Data;
using Prediktor1.Forms;
using System.Collections;

namespace Prediktor1
{
    [Serializable]
    public class scope : block, ISerializable
    {
        ArrayList plotData;
        public Forms.ScopeForm form;
        
        public scope() : base() { }
        public scope(int[] io, Size size, Point loc, int blockNo, Form1 _parrent) : base(io, size, loc, blockNo, _parrent)
        {
            image = new Bitmap[] { Properties.Resources.scope, Properties.Resources.scope1 };
            setImage(false);
            // The single input sensor, number 1, is 10 by 10 pixels, 1 pixel in from the left edge
            // and centred vertically. For a 40-pixel-high block its top is at 15.
            sensors.Add(new Sensor(new Rectangle(new Point(1, this.Height / 2 - 5), new Size(10, 10)), nodeType.input, new ArrayList(), new ArrayList(), 1));

            this.DoubleClick += new EventHandler(blockDoubleClick);
            plotData = new ArrayList();
            blockName = "Scope " + blockNo.ToString();
            form = new ScopeForm(this);
        }

        /// <summary>
        /// Most keys carry a 1 suffix, but Number does not. The serialization constructor reads
        /// exactly these strings, so a key changed on only one side breaks loading of saved scopes.
        /// </summary>
        public  override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue(this.GetType().ToString(), this, typeof(scope));
            info.AddValue("Location1", this.Location);
            info.AddValue("Size1", this.Size);
            info.AddValue("Sensors1", sensors);            
            info.AddValue("Number", blockNr);
            info.AddValue("Name1", blockName);
        }
        public scope(SerializationInfo info, StreamingContext ctxt)
            : base()
        {
            this.Location = (Point)info.GetValue("Location1", typeof(Point));
            this.Size = (Size)info.GetValue("Size1", typeof(Size));
            sensors = (ArrayList)info.GetValue("Sensors1", typeof(ArrayList));
            blockNr = (int)info.GetValue("Number", typeof(int));
            blockName = (string)info.GetValue("Name1", typeof(string));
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

            image = new Bitmap[] { Properties.Resources.scope, Properties.Resources.scope1 };
            setImage(false);
            this.DoubleClick += new EventHandler(blockDoubleClick);

            form = new Forms.ScopeForm(this);
            // The restored scope places itself on the canvas and adds its sensor-click routing,
            // tooltip, block-list entry and tree-view entry.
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
        /// Empties the plotted lines and both list boxes on the form; the block's own objDataTable
        /// is left as it is.
        /// </summary>
        public void clear()
        {
            form.ClearLineGraph();
            form.listBox1.Items.Clear();
            form.listBox2.Items.Clear();
        }

        private void blockDoubleClick(object sender, EventArgs e)
        {
            // In line-drawing mode the double-click first acts as a left click at (0,0) on the
            // connection handler; then the form opens modally.
            if (parrent.drawLine)
            {
                parrent.Mark_MouseDown(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
            form.Open();
        }

        /// <summary>
        /// With no output sensor there is nothing further to check, so the check chain ends here
        /// with true.
        /// </summary>
        public override bool propageteToOutputForCheck()
        {
            return true;
        }

        /// <summary>
        /// data must have at least one element, so an empty array throws. A packet of {5} with a
        /// 2-column schema passes, while {0} fails. isOk is only ever set to true here and is not
        /// cleared by a failing check.
        /// </summary>
        public override bool inputCheck(Int32[] data, DataTable schema, block sender)
        {
            if (data[0] > 0 && schema.Columns.Count > 0)
            {
                this.isOk = true;
                return true;
            }
            return false;
        }

        public override bool processData(DataTable data)
        {
            // The table is copied into objDataTable, but AddCols receives the caller's table. A
            // table with no columns or no rows returns false and nothing is plotted.
            objDataTable = data.Copy();
            if (data.Columns.Count > 0 && data.Rows.Count > 0)
            {
                form.AddCols(data);
                return true;  
            }
            return false;
        }
    }
}
