/*
 * Represents one processing step as a PictureBox on the owning form's canvas. It holds Sensor
 * connection points, the data table and schema it carries, and its selection state. Validation
 * runs from check into propageteToOutputForCheck, which asks each block wired to its outputs to
 * accept its packet and schema through inputCheck, logs errors to the form's log box and sets
 * isOk, which swaps the background image. Execution runs from run into pushData or
 * pushMultipleData, which hand tables to the next blocks' processData. Mouse and key handlers
 * select, drag, copy, paste and delete blocks, pushing snapshots of the form's block and line
 * lists onto History.
 */
namespace Prediktor1
{
    using System;
    using System.Drawing;
    using System.Collections;
    using System.Windows.Forms;
    using ZedGraph;
    using System.Data;
    using System.Runtime.Serialization;

    [Serializable()]
    public class block :PictureBox,ISerializable
    {
        /// <summary>
        /// Small square at the bottom-right corner, built in the five-argument constructor;
        /// pb_Paint fills it only while the block is selected.
        /// </summary>
        public SelectionMark selectionMark;
        /// <summary>
        /// Receives the block that raised the event and the Sensor under the cursor.
        /// </summary>
        public delegate void ClickHandler(block b, Sensor s);
        public event ClickHandler SensorClick;
        /// <summary>
        /// True while a left-button drag is in progress: pb_MouseDown sets it when any block is
        /// selected, pb_MouseMove moves blocks only while it is set, and pb_MouseUp clears it.
        /// </summary>
        protected bool dragging = false;
        /// <summary>
        /// Drag origin in this block's client coordinates, captured on mouse down; Width holds X
        /// and Height holds Y.
        /// </summary>
        public Size loc = new Size();
        /// <summary>
        /// Sensor objects of this block; getOutputs keeps their list order, so the first output
        /// sensor here is the one that receives packet.
        /// </summary>
        public ArrayList sensors = new ArrayList();
        public int[] input; 
        public int[] output;
        public Prediktor1.Classes.DDForm parrent;
        /// <summary>
        /// Indexed by sensorColor, so only indexes 0 to 2 are valid.
        /// </summary>
        protected Color[] nodeColor = new Color[] { Color.Red, Color.Red, Color.Red };
        private bool ok = false;
        /// <summary>
        /// setImage uses index 0 when not ok and index 1 when ok, so this array needs two entries
        /// before isOk is assigned.
        /// </summary>
        protected Bitmap[] image;

        #region Pole related to DATA handling
        /// <summary>
        /// Table that pushData forwards to the next block; schema is the table
        /// propageteToOutputForCheck inspects.
        /// </summary>
        public DataTable objDataTable = null;
        public DataTable schema = null;
        public bool selected = false;
        /// <summary>
        /// packet goes to blocks on the first output sensor and packet1 to those on the second; the
        /// block is ok only if packet[0] is greater than 0.
        /// </summary>
        public int[] packet;
        public int[] packet1;
        public int blockNr = 0;
        public string blockName;
        public bool ActualyChecking = false;
        #endregion
        /// <summary>
        /// When set, a mouse press on this block does not collapse the selection to it; any
        /// left-button press on a block clears the flag on every block.
        /// </summary>
        public bool multiselected = false;

        /// <summary>
        /// Does not attach to a form or wire any handlers; propageteToOutputForCheck uses such an
        /// instance as a placeholder.
        /// </summary>
        public block()
            :base()
        {


        }
        /// <summary>
        /// Stores the whole block as a single entry keyed by the full name of its runtime type.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue(this.GetType().ToString(), this);
        }

        /// <summary>
        /// Sets a loading block's setting to the value its GetObjectData saved as "Value1"; a
        /// diagram saved before the setting was stored keeps the default.
        /// </summary>
        protected static void restoreSetting(SerializationInfo info, NumericUpDown setting)
        {
            foreach (SerializationEntry entry in info)
                if (entry.Name == "Value1") setting.Value = (decimal)entry.Value;
        }

        /// <summary>
        /// io is not read here. Because the block is added to the canvas's Controls, Location is in
        /// canvas coordinates. The selection mark is placed from Width and Height, so Size must be
        /// set first: a 60x40 block gets a 5x5 mark at (55,35).
        /// </summary>
        public block(int[] io, Size size, Point loc, int blockNo, Prediktor1.Classes.DDForm _parrent)
        {
            parrent = _parrent;
            this.BackColor = Color.White;
            this.Location = loc;
            this.Size = size;
            this.Visible = true;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.BringToFront();
            this.MouseDown += new MouseEventHandler(this.pb_MouseDown);
            this.MouseUp += new MouseEventHandler(this.pb_MouseUp);
            this.MouseMove += new MouseEventHandler(this.pb_MouseMove);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.pb_Paint);
            
            //shortcuts
            this.PreviewKeyDown += new PreviewKeyDownEventHandler(this.block_PreviewKeyDown);
            
            parrent.image.Controls.Add(this);
            selectionMark = new SelectionMark(new Rectangle(new Point(this.Width - 5, this.Height - 5), new Size(5, 5)), Color.Black);
            
            blockNr = blockNo;


        }


        /// <summary>
        /// Does nothing in the base class.
        /// </summary>
        public virtual  void openForm()
        { }


        public void setImage(bool ok = false)
        {
            if (!ok) this.BackgroundImage = image[0];
            else this.BackgroundImage = image[1];
        }

        /// <summary>
        /// Setting the flag also swaps the background image through setImage.
        /// </summary>
        public bool isOk
        {
            set { this.ok = value;
                    if (this.ok) setImage(true);
                    else setImage(false);
            
            }
            get { return this.ok; }
        }

        public bool check()
        {
            return propageteToOutputForCheck();
        }

        /// <summary>
        /// Grows the result one slot per match, keeping the order of the sensors list; no output
        /// sensor gives an empty array.
        /// </summary>
        public Sensor[] getOutputs(ArrayList sensors)
        {
            Sensor[] rez = new Sensor[0];
            foreach (Sensor s in sensors)
            {
                if (s.Type == nodeType.output)
                {
                    Array.Resize<Sensor>(ref rez, rez.Length + 1);
                    rez[rez.Length - 1] = s;
                }
            }
            return rez;
        
        }
        /// <summary>
        /// First resets isOk to false. reF becomes true if any sensor, input or output, has no
        /// connection. With one output sensor, each block on it gets inputCheck with packet;
        /// otherwise the first two output sensors pass packet and packet1. A loop stops at the
        /// first block that rejects. Any exception leaves isOk false and the result false.
        /// </summary>
        public virtual bool propageteToOutputForCheck()
        {

            bool propagate = true, niFacheck = false, reF = false;
            this.isOk = false;
            try
            {
                niFacheck = false;
                reF = false;
                // Replaced by each downstream block as it is checked, so a rejection can be logged
                // under that block's name.
                block blokZaNePreverit = new block();
 
                if (schema == null)
                {
                    parrent.tbLog.Text += "Error " + this.blockName + " - has no input data! \r\n";
                }
                //preview all input sensors if are connected 

                
                foreach (Sensor s in this.sensors)
                {
                    if (s.ConnectedWith.Count == 0)
                    {
                        reF = true;
                        break;
                    }
                }


                int izhod = 0;
                foreach (Sensor s in this.sensors)
                {
                    if (s.Type == nodeType.output)
                    {
                        izhod++;
                    }
                }

               

                // Downstream checks run only when every sensor is connected. Otherwise niFacheck
                // stays false, so a block with a loose sensor logs both the connection error and
                // the all-sensors error.
                if (!reF)
                {
                    foreach (Sensor s in this.sensors)
                    {
                        if (s.ConnectedWith.Count == 0)
                        {
                            reF = true;
                            break;
                        }
                    }

                    Sensor[] outputs = getOutputs(this.sensors);
                    // With no output sensor at all, the else branch indexes outputs[0], which
                    // throws, and the catch returns false.
                    if (outputs.Length == 1)
                    {

                        // niFacheck records that at least one downstream block was asked, which
                        // the final test requires.
                        foreach (block b in outputs[0].ConnectedWith)
                        {
                            niFacheck = true;
                            propagate = b.inputCheck(this.packet, this.schema, this);
                            blokZaNePreverit = b;
                            if (!propagate) break;
                        }

                    }
                    else
                    {

                        //preview all sennsors connected from this block - input blocks
                        //User must maintain order of conecting blocks - always


                        //connections for fist output!
                        foreach (block b in outputs[0].ConnectedWith)
                        {
                            niFacheck = true;
                            propagate = b.inputCheck(this.packet, this.schema, this);
                            blokZaNePreverit = b;
                            if (!propagate) break;
                        }
                        //connections for second output, only while the first output's blocks accepted!
                        if (propagate)
                        foreach (block b in outputs[1].ConnectedWith)
                        {
                            // Blocks on the second output sensor get packet1 instead of packet,
                            // together with the same schema.
                            niFacheck = true;
                            propagate = b.inputCheck(this.packet1, this.schema, this);
                            blokZaNePreverit = b;

                            if (!propagate) break;
                        }
                     
                    }

                   
                }

                // All five must hold: a schema exists, it has at least one column, packet[0] > 0,
                // at least one downstream block was checked, every sensor is connected and no
                // downstream block rejected.
                if (schema != null && this.schema.Columns.Count > 0 && this.packet[0] > 0 && niFacheck != false && reF != true && propagate != false) this.isOk = true;
                else
                {
                    //writing log
                    if (this.schema != null && this.schema.Columns.Count <= 0) parrent.tbLog.Text += "Error: " + this.blockName + " - Column count must be grater than 0! \r\n";
                    if (this.schema != null && this.schema.Rows.Count <= 0) parrent.tbLog.Text += "Error: " + this.blockName + " - Row count must be grater than 0! \r\n";

                    // Several of these messages can be written for one block in a single check.
                    if (!niFacheck) parrent.tbLog.Text += "Error: " + this.blockName + " - is not correctly connected!\r\n";
                    if (reF)
                    {
                        parrent.tbLog.Text += "Error: " + this.blockName + " - all sensors must be connected!\r\n";
                        // Assigns false and returns it in one step, skipping the final return.
                        return this.isOk = false;
                    }
                    if (!propagate)
                    {
                        parrent.tbLog.Text += "Error: " + blokZaNePreverit.blockName + " - has unsatisfactory input!\r\n";
                        return this.isOk = false;

                    }
                
                }
            }

            catch (Exception ex)
            {
                // Any exception, including a null packet or a missing output sensor, only marks
                // the block as not ok.
                this.isOk = false;
                
            }
                // On success this returns propagate, which is true at this point.
                if (this.isOk) return propagate;
                else return false;
            

        }
        /// <summary>
        /// Marks the block as being run before pushing its table on.
        /// </summary>
        public bool run()
        {
            this.ActualyChecking = true;
            return this.pushData();
        }

        /// <summary>
        /// Walks output sensors in list order and returns from inside the loop, so only the first
        /// block on the first output sensor that has a connection receives objDataTable; that
        /// block's processData result is returned. No connected block gives false.
        /// </summary>
        public virtual bool pushData() //this part only pushes data into next block
        {
            foreach (Sensor s in this.sensors)
                if (s.Type == nodeType.output)
                    foreach (block b in s.ConnectedWith)
                    {
                        //used for the second input to the NEURAL NET
                        if (b.GetType().ToString() == typeof(neuralNet).ToString())
                            foreach (Sensor sen in ((neuralNet)b).sensors)
                            {
                                if (sen.isConnectedWith(this))
                                {
                                    // The neural net's sensor Number 1 clears second and Number 2
                                    // sets it; any other number leaves it unchanged.
                                    if (sen.Number == 1) ((neuralNet)b).second = false;
                                    else if (sen.Number == 2) ((neuralNet)b).second = true;
                                }
                            }
                        
                        
                        return b.processData(this.objDataTable);
                        
                    }
            return false;
       
        }


        /// <summary>
        /// Pairs an output sensor s with another output sensor s1. Every block on s gets data1, and
        /// rez keeps the result of the last of those calls. Then the first block on s1 gets data2,
        /// and the method returns that result ANDed with rez; processData(data2) runs even when rez
        /// is false. With outputs A→X,Y and B→Z: X and Y get data1, Z gets data2, and the result is
        /// Z's result AND Y's result.
        /// </summary>
        public virtual bool pushMultipleData(DataTable data1, DataTable data2) //this part only pushes data into next block
        {
            foreach (Sensor s in this.sensors)
                if (s.Type == nodeType.output)
                {
                    foreach (Sensor s1 in this.sensors)
                    {
                        if (s1.Type == nodeType.output && s1 != s)
                        {
                            bool rez = false;
                            foreach (block b in s.ConnectedWith)
                            {

                                //used for the second input to the NEURAL NET - load the inputs into neural net
                                if (b.GetType().ToString() == typeof(neuralNet).ToString())
                                    foreach (Sensor sen in ((neuralNet)b).sensors)
                                    {
                                        if (sen.isConnectedWith(this))
                                        {
                                            if (sen.Number == 1) ((neuralNet)b).second = false;
                                            else if (sen.Number == 2) ((neuralNet)b).second = true;
                                        }
                                    }

                                //for the first input call process data												            
                                rez = b.processData(data1);
                            }
                            foreach (block b in s1.ConnectedWith)
                            {
                                //used for the second input to the NEURAL NET	- load the inputs into neural net
                                if (b.GetType().ToString() == typeof(neuralNet).ToString())
                                    foreach (Sensor sen in ((neuralNet)b).sensors)
                                    {
                                        if (sen.isConnectedWith(this))
                                        {
                                            if (sen.Number == 1) ((neuralNet)b).second = false;
                                            else if (sen.Number == 2) ((neuralNet)b).second = true;
                                        }
                                    }

                                //for the second input call process data	 
                                return b.processData(data2) && rez;

                            }
                            // No block on s1 takes data2, so the sensors are not paired the other
                            // way round.
                            return false;
                        }
                    
                    }
                }
            // Reached when there are fewer than two output sensors, or no paired sensor has a
            // connected block; data1 may already have been delivered.
            return false;
        
        }

        #region Virtual methods
        /// <summary>
        /// Returns an empty array in the base class.
        /// </summary>
        public virtual  int[] getLayerSchema(int[] schema)
        { return new int[] { };} //runs only in neuralNet class


        /// <summary>
        /// Base behaviour logs and fails, so a block type that does not override this stops a run.
        /// </summary>
        public virtual bool processData(DataTable sourceData)
        {
            this.parrent.tbLog.Text += "Error: " + this.blockName + " - Process function is not implemented! \r\n";return false;
        }

        /// <summary>
        /// Base behaviour logs and rejects, so a downstream block that does not override this makes
        /// its sender fail the check.
        /// </summary>
        public virtual bool inputCheck(int[] data, DataTable Schema, block sender)
        {
            this.parrent.tbLog.Text += "Error: " + this.blockName + " - Check function is not implemented! \r\n";
            return false;
        }
        #endregion
        
        /// <summary>
        /// Deletes every selected block, not only this one. The snapshot copies the two lists but
        /// still refers to the same block and line objects. The loop walks backwards so removing an
        /// entry does not shift indexes still to be visited. Exceptions are swallowed.
        /// </summary>
        public void deleteBlock()
        {
            try
            {
                //save history
                parrent.History.Push(new object[] { new ArrayList(parrent.blocks), new ArrayList(parrent.Lines) });




                for (int i = parrent.blocks.Count - 1; i >= 0; i--)
                {
                    if (((block)parrent.blocks[i]).selected)
                    {
                        ((block)parrent.blocks[i]).destroy();
                        parrent.blocks.Remove(((block)parrent.blocks[i]));
                        //refresh datatables
                        parrent.refrshTreeViewDatatables();
                    }

                }

               


                // Only selected blocks were removed, so the remaining blocks are all unselected;
                // this selects exactly the first of them.
                if (parrent.blocks.Count > 0)
                {
                    foreach (block b in parrent.blocks)
                    {
                        b.selected = true;
                        b.Invalidate();
                        break;
                    


                    }
                }
                else
                {
                    // With no blocks left, nothing can be copied and a held block cannot be
                    // pasted.
                    parrent.enablePasting = parrent.enableCopying = false;
                }

                // The wiring is validated again because removed blocks took their connections and
                // lines with them.
                parrent.check();
                parrent.Redraw();
                parrent.Invalidate();
            }
            catch { };
            
        }

        /// <summary>
        /// Keeps only a reference; paste builds a new instance of the same type and does not copy
        /// state.
        /// </summary>
        public void copy()
        {
            parrent.inbox = this;
            parrent.enablePasting = true;
            
        }
        /// <summary>
        /// Creates a block of inbox's runtime type through its five-argument constructor, with this
        /// block's size and this block's location shifted by 25 pixels on both axes. The new block
        /// then becomes inbox, so Ctrl+V on a block at (100,100) gives (125,125), and pressing it
        /// again on the new, focused block gives (150,150).
        /// </summary>
        public void paste()
        {

            //save history
            parrent.History.Push(new object[] { new ArrayList(parrent.blocks), new ArrayList(parrent.Lines) });


            // Activator.CreateInstance throws if the type has no constructor taking these five
            // arguments.
            block b = (block)Activator.CreateInstance(parrent.inbox.GetType(), new object[] { new int[] { 1 }, this.Size, Point.Add(this.Location, new Size(25, 25)), parrent.getNewId(parrent.inbox), parrent });
            b.parrent.inbox = b;
            parrent.inbox = b;
             
            parrent.tt.SetToolTip(b, b.blockName);



            // Pasted blocks report sensor clicks to the form just as other blocks do.
            b.SensorClick += new block.ClickHandler(parrent.b_SensorClick);


            //select
            b.selectActive(b); //select the last created block
            parrent.blocks.Add(b);
        }

        #region Helper functions
        /// <summary>
        /// Returns false if test appears in any sensor's RestrictedBlocks list; a block with no
        /// sensors accepts every block.
        /// </summary>
        public bool isConnectableWith(block test)
        {

        



            foreach (Sensor s in this.sensors)
            {
                if (s.RestrictedBlocks.Contains(test))
                {
                    return false;
                }
            }
            
            return true;
        }


        #endregion

        /// <summary>
        /// Ctrl+A marks every block selected and multiselected; Delete removes all selected blocks;
        /// Ctrl+C and Ctrl+V act on the block that has focus.
        /// </summary>
        protected void block_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        
        {
            if (e.Control && e.KeyCode == Keys.A)
            {
                foreach(block b in parrent.blocks)
                b.multiselect(b);
            
            }
            if (e.KeyCode == Keys.Delete)
            {
                parrent.History.Push(new object[] { new ArrayList(parrent.blocks), new ArrayList(parrent.Lines) });
 
                this.deleteBlock();
                
            }
            if (e.Control && e.KeyCode == Keys.C)
            {
                this.copy();
            }
            // Nothing is pasted until a block is copied.
            if (e.Control && e.KeyCode == Keys.V && parrent.inbox != null)
            {
                this.paste();
                
            }
        }



        /// <summary>
        /// number indexes nodeColor, so only 0 to 2 are valid.
        /// </summary>
        public void sensorColor(int number, Color nc)
        {
            this.nodeColor[number] = nc;
        }

        /// <summary>
        /// Removes this block from the ConnectedWith list of every sensor on every neighbouring
        /// block. Then it tears down each line attached to its sensors: both end blocks drop the
        /// line's marks, the mark controls leave the canvas and the line leaves the form's list.
        /// Finally it releases the clipboard if it holds this block, and disposes the control.
        /// </summary>
        public void destroy()
        {
            foreach (Sensor s in this.sensors)
            {
                foreach (block connected in s.ConnectedWith)
                {
                    foreach (Sensor ss in connected.sensors)
                    { ss.ConnectedWith.Remove(this); }
                }
                // The loop ends only because clearMarks on the line's end blocks removes
                // connections[0] from this sensor; a line that does not end at this block would
                // never shrink the list.
                while (s.connections.Count > 0)
                {
                    Prediktor1.Classes.Line l = parrent.getLineByMark((MarkControl)s.connections[0], new Point(100, 100));
                    l.inputBlock.clearMarks(l.mark1, l.mark2);
                    l.outputBlock.clearMarks(l.mark1, l.mark2);
                    parrent.image.Controls.Remove(l.mark1);
                    parrent.image.Controls.Remove(l.mark2);
                    parrent.Lines.Remove(l);
                }
            }

            sensors.Clear();
            if (parrent.inbox == this) 
            { 
                parrent.inbox = null;
                parrent.enablePasting = false;
            }
            parrent.Controls.Remove(this);
            this.Dispose();

        }


        /// <summary>
        /// For each sensor, removes the last of its marks that equals m1 or m2. When nothing
        /// matches, removing the fresh placeholder does nothing. A sensor left with no marks is
        /// painted red again.
        /// </summary>
        public void clearMarks(MarkControl m1, MarkControl m2)
        {
            foreach (Sensor s in this.sensors)
            {
                MarkControl m = new MarkControl();
                foreach (MarkControl mm in s.connections)
                {
                    if(mm == m1 || mm == m2)
                        m = mm;
                }
                s.connections.Remove(m);
                if (s.connections.Count == 0)
                    s.color = Color.Red;
            }
        }
        
        /// <summary>
        /// Raises SensorClick with this block and the hit sensor; does nothing when no handler is
        /// attached.
        /// </summary>
        protected void onSensorClick(Sensor s)
        {
            if (this.SensorClick != null)
            {
               this.SensorClick(this, s);
            }
        }
        
        /// <summary>
        /// Bounds in canvas coordinates, since the block's parent is the canvas.
        /// </summary>
        public Rectangle getPos
        {
            get { return new Rectangle(this.Location, this.Size); }
        }
        
        /// <summary>
        /// Sensor rectangles are in this block's client coordinates, so they are filled without any
        /// offset; the selection mark is drawn over them.
        /// </summary>
        protected void pb_Paint(object sender, PaintEventArgs e)
        {
         
            foreach (Sensor s in this.sensors)
            {
               using (SolidBrush brush = new SolidBrush(s.color))
                   e.Graphics.FillRectangle(brush, s.SensorArea);
  
   
            }
            if (this.selected)
            {
                using (SolidBrush brush = new SolidBrush(this.selectionMark.color))
                    e.Graphics.FillRectangle(brush, this.selectionMark.SelectionMarkArea);
            }
        
        }

        public Point location
        {
            set { this.Location = value; }
            get { return this.Location; }
        }

        /// <summary>
        /// Marks b selected, then clears every other selected block, comparing with this rather
        /// than b; every call shown passes this as b.
        /// </summary>
        public void selectActive(block b)
        {
            b.selected = true;
            this.parrent.refreshTreeView();
            this.parrent.enableCopying = true;
            foreach (block bl in this.parrent.blocks)
            {

                if (bl != this && bl.selected)
                {

                    bl.selected = false;
                    bl.Invalidate();
                }
            }
            this.Focus();
            this.Invalidate();


        }
        /// <summary>
        /// Adds b to the selection without clearing other blocks; Ctrl+A calls it as
        /// b.multiselect(b) for each block.
        /// </summary>
        public void multiselect(block b)
        {
            this.multiselected = true;
            b.selected = true;
            this.parrent.refreshTreeView();
            this.parrent.enableCopying = true;
            b.Focus();
            b.Invalidate();
            
        }

        /// <summary>
        /// Every press pushes a history snapshot. On a sensor, a left click raises SensorClick and
        /// re-checks the diagram, and other buttons open the line menu. Off a sensor, the selection
        /// collapses to this block unless it is multiselected; a left press starts a drag when any
        /// block is selected, and other buttons open contextMenu1. Exceptions are swallowed.
        /// </summary>
        protected void pb_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                {
            
                    //save history
                    parrent.History.Push(new object[] { new ArrayList(parrent.blocks), new ArrayList(parrent.Lines) });
                    bool hitsensor = false;
                    int sensenum = 0;
                    foreach (Sensor s in this.sensors)
                    {
                        if (s.isInside(e.Location))
                        {
                            hitsensor = true;
                            if (e.Button == MouseButtons.Left)
                            {
                                this.onSensorClick(s);
                                parrent.check();
                            }
                            else
                                try
                                {
                                                    
                                    
                                    // Adding Left and Top turns the sensor's block coordinates
                                    // into canvas coordinates for the mark lookup; the menu offset
                                    // is the click position relative to the sensor area.
                                    parrent.linecmenu.Show(parrent.getMarkByPoint(Point.Add(s.Location, new Size(this.Left,this.Top))), Point.Subtract(e.Location, new Size(s.SensorArea.Left, s.SensorArea.Top)));
                                }
                                catch 
                                {
                                    // Used when the mark lookup throws: Delete is offered only if
                                    // the sensor has lines.
                                    parrent.Delete.Enabled = s.connections.Count > 0;
                                    parrent.linecmenu.Show(this, e.Location);
                                    parrent.Delete.Enabled = true;
                                }
                            break;
                        }
                        sensenum++;
                    }
                    if (!hitsensor)
                    {

                        if (!this.multiselected)
                        {
                            this.selectActive(this); 

                        }
                        if (e.Button == MouseButtons.Left)
                        {
                            foreach (block bb in parrent.blocks)
                            {
                                bb.multiselected = false;
                                if (bb.selected)
                                {
                                    // The drag origin is this block's press point, even when other
                                    // selected blocks move along with it.
                                    this.dragging = true;
                                    this.loc.Width = e.X;
                                    this.loc.Height = e.Y;
                                }
                            }
                        }

                        else parrent.contextMenu1.Show(this, e.Location);
                    }
                    
                }
            
            }
            catch { };
        }


        /// <summary>
        /// Shows the cursor in canvas coordinates. While dragging, each selected block and the line
        /// marks on its sensors move by the offset of the cursor from the press point. Because this
        /// block moves with the cursor, that offset stays incremental: pressing at (10,10) and
        /// moving to (14,7) moves a block at (100,50) to (104,47), and the cursor is back at
        /// (10,10) in the block.
        /// </summary>
        protected void pb_MouseMove(object sender, MouseEventArgs e)
        {

            Point mousePos = parrent.image.PointToClient(System.Windows.Forms.Control.MousePosition);
            parrent.toolStripStatusLabel1.Text = "X: " + mousePos.X.ToString() + " Y: " + mousePos.Y.ToString();

            {
                if (this.dragging)
                {
                    Size l = new Size(e.X, e.Y);
                    bool redraw = false;
                    foreach (block bb in parrent.blocks)
                    {
                        if (bb.selected)
                        {
                            Point pp = Point.Add(bb.Location, Size.Subtract(l, this.loc));
                            // A block moves only if it stays strictly inside the canvas, tested
                            // with its own size.
                            if (pp.X > 0 && pp.Y > 0 && pp.X + bb.Width < parrent.image.Width && pp.Y + bb.Height < parrent.image.Height)
                            {
                                bb.Location = pp;
                                foreach (Sensor s in bb.sensors)
                                    foreach (MarkControl m in s.connections)
                                        if (s.connections.Contains(m))
                                        {
                                            m.Location = Point.Add(m.Location, Size.Subtract(l, this.loc));
                                            redraw = true;
                                        }

                            }

                        }
                    }
                    // Lines are redrawn only when a mark moved; the form is invalidated on every
                    // drag step.
                    if (redraw) parrent.Redraw();
                    parrent.Invalidate();
                }
            }

        }


        


        /// <summary>
        /// A completed drag pushes a snapshot; any mouse release then collapses the selection to
        /// this block.
        /// </summary>
        protected void pb_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.dragging)
            {
                this.parrent.History.Push(new object[] { new ArrayList(parrent.blocks), new ArrayList(parrent.Lines) });

            }
            this.selectActive(this);
            this.dragging = false;
        }

    }
}
