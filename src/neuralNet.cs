/*
 * Implements the neural-network block, which holds its own inner diagram (form.blocks and
 * form.Lines) of layer, expected-data and evolution blocks. Sensor 1 takes training inputs and
 * sensor 2 takes expected outputs. As each upstream block is checked, inputCheck validates that
 * side and sizes the inner layers from schema row counts; the field success carries the input
 * side's result over to the expected side. processData runs in two passes chosen by the public
 * flag second. The first pass hands the inputs to the input layer. The second builds and trains
 * the network, writes predictions into a new table with an AutoID column, draws the network on the
 * form and returns pushData's result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Serialization;
using Prediktor1.Classes;
using System.Data;
using NeuralNetworkT;
using bitLineControlProject;
using System.Collections;

namespace Prediktor1
{
    [Serializable]
    public class neuralNet : block, ISerializable
    {
        /// <summary>
        /// Set only by the serialization constructor, so that the first showing of the form
        /// attaches the restored inner blocks exactly once.
        /// </summary>
        private bool serialized;
        
        public Forms.NeuralNet form;

        /// <summary>
        /// Holds the value returned by net.Initialize on the last training pass.
        /// </summary>
        public int wires;
        /// <summary>
        /// Sum of the layer sizes of the last built network; a layer schema of {3, 4, 1} gives 8.
        /// </summary>
        public int neuronCount;
        public ContextMenuStrip contextMenuStrip1;
        /// <summary>
        /// Result of the input layer's check from the input-side inputCheck. The expected-data side
        /// returns false unless it is true.
        /// </summary>
        private bool success;
        public NeuralNetworkT.NeuralNet net;
        /// <summary>
        /// Selects the processData pass: false only hands inputs to the input layer, true trains
        /// and predicts.
        /// </summary>
        public bool second=false;
        /// <summary>
        /// Copies of the arrays last used for training, one inner array per sample row.
        /// </summary>
        public double[][] inputsToNet;
        public double[][] expectedOutNet;

        public neuralNet() : base() { }
        public neuralNet(int[] io, Size size, Point loc, int blockNo, Form1 _parrent) : base(io, size, loc, blockNo, _parrent)
        {

            image = new Bitmap[] { Properties.Resources.nn, Properties.Resources.nn1 };
            setImage(false);
            // Two input sensors sit on the left edge, at a quarter and three quarters of the
            // height. Number 1 takes training inputs and number 2 takes expected outputs;
            // inputCheck tells them apart by this number.
            sensors.Add(new Sensor(new Rectangle(new Point(1, this.Height / 4 - 5), new Size(10, 10)), nodeType.input, new System.Collections.ArrayList(), new System.Collections.ArrayList(), 1));
            sensors.Add(new Sensor(new Rectangle(new Point(1, 3 * (this.Height / 4) - 5), new Size(10, 10)), nodeType.input, new System.Collections.ArrayList(), new System.Collections.ArrayList(), 2));
            // The output sensor is number 3, centred on the right edge.
            sensors.Add(new Sensor(new Rectangle(new Point(this.Width - 11, this.Height / 2 - 5), new Size(10, 10)), nodeType.output, new System.Collections.ArrayList(), new System.Collections.ArrayList(), 3));

            contextMenuStrip1 = new ContextMenuStrip();
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            this.DoubleClick += new EventHandler(blockDoubleClick);

            blockName = "Neural network " + blockNo.ToString();
            
            form = new Forms.NeuralNet(this);
            
        }

        /// <summary>
        /// Besides the common block fields, this saves the inner diagram's blocks and lines, so the
        /// network's structure is stored with the outer diagram.
        /// </summary>
        public  override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue(this.GetType().ToString(), this, typeof(neuralNet));
            info.AddValue("Location", this.Location);
            info.AddValue("Size", this.Size);
            info.AddValue("Sensors", sensors);
            info.AddValue("Name", blockName);
            info.AddValue("Number", blockNr);

            info.AddValue("fblocks", form.blocks);
            info.AddValue("flines", form.Lines);
        }
        /// <summary>
        /// The inner diagram is restored into a new form before anything is shown. Its blocks are
        /// only added as controls later, in form_Shown.
        /// </summary>
        public neuralNet(SerializationInfo info, StreamingContext ctxt)
            
        {
            this.Location = (Point)info.GetValue("Location", typeof(Point));
            this.Size = (Size)info.GetValue("Size", typeof(Size));
            sensors = (ArrayList)info.GetValue("Sensors", typeof(ArrayList));
            blockNr = (int)info.GetValue("Number", typeof(int));
            blockName = (string)info.GetValue("Name", typeof(string));


            form = new Forms.NeuralNet(this);
            form.blocks = (ArrayList)info.GetValue("fblocks", typeof(ArrayList));
            form.Lines = (ArrayList)info.GetValue("flines", typeof(ArrayList));

            
            // As with the other blocks, the owner is the stream's context, else the active form.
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

            image = new Bitmap[] { Properties.Resources.nn, Properties.Resources.nn1 };
            setImage(false);
            this.DoubleClick += new EventHandler(blockDoubleClick);


            parrent.image.Controls.Add(this);

            this.SensorClick += new block.ClickHandler(parrent.b_SensorClick);



            parrent.tt.SetToolTip(this, blockName);
            parrent.blocks.Add(this);

            parrent.refreshTreeView();

            // Marks that the inner blocks still have to be attached to the form's canvas on its
            // first showing.
            serialized = true;

            form.Shown += new EventHandler(form_Shown);
        }

        /// <summary>
        /// Runs on every showing but works only once after loading. It hands each restored inner
        /// block to the form as its parent, adds it to the form canvas, routes its sensor clicks to
        /// the form, then refreshes the tree and redraws the lines. Clearing serialized stops a later
        /// showing from adding the blocks again.
        /// </summary>
        void form_Shown(object sender, EventArgs e)
        {
            if (serialized)
            {
                foreach(block b in form.blocks)
                {
                    b.parrent = form;
                    form.image.Controls.Add(b);
                    b.SensorClick += new block.ClickHandler(form.b_SensorClick);
                    b.Invalidate();
                }
                form.refreshTreeView();
                form.Invalidate();
                form.Redraw();
                serialized = false;
            }
        }
        public override void openForm()
        {
            form.Show();
        }
        private void blockDoubleClick(object sender, EventArgs e)
        {
            if (parrent.drawLine)
                parrent.Mark_MouseDown(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            // The main window's check runs both before the dialog and after it, so it also sees
            // any edits made in the form.
            parrent.check();
            form.Open();
            parrent.check();
        }
        /// <summary>
        /// Checks one incoming connection, using the sensor that sender is connected to to pick the
        /// side. If sender is on no sensor, s stays 1 and the call is handled as the input side.
        /// </summary>
        public override bool inputCheck(Int32[] data, DataTable schema, block sender) 
        {
            int s = 1;

            bool _return = false;
            foreach (Sensor s1 in sensors)
                if (s1.ConnectedWith.Contains(sender))
                    s = s1.Number;

            if (s == 1)
            {
                form.data = data;
                form.schema = schema;
                this.schema = schema;
                this.packet = data;
                bool f1 = false, f2 = false;
                // l becomes the input layer's row count and sizes the hidden layers. It stays 2
                // only when there is no input layer, a case that returns false below anyway.
                // Example: a 3-row schema sets the input layer to 3 and gives hidden layers a
                // maximum of 300 and a value of 4.
                int l=2;
                foreach (block b in form.blocks)
                {
                    if (b.GetType().ToString() == typeof(inputLayer).ToString())
                    {
                        f1 = true;
                        b.schema = schema;
                        b.packet = data;
                        ((inputLayer)b).form.numericUpDown1.Maximum = (l=schema.Rows.Count);
                        ((inputLayer)b).form.numericUpDown1.Value = schema.Rows.Count;
                        // success keeps the check result of the last input layer found, and the
                        // expected-data branch reads it later.
                        success = b.check();
                    }
                }
                foreach (block b in form.blocks)
                {
                    if (b.GetType().ToString() == typeof(hiddenLayer).ToString())
                    {
                        ((hiddenLayer)b).form.numericUpDown1.Enabled = true;
                        ((hiddenLayer)b).form.numericUpDown1.Maximum = l*100;
                        ((hiddenLayer)b).form.numericUpDown1.Value = l+1;
                    }
                }
                foreach (block b in form.blocks)
                {
                    if (b.GetType().ToString() == typeof(outputLayer).ToString())
                    {
                        f2 = true;
                    }
                }
                // Errors are reported in this order: missing input layer, missing output layer,
                // then a failing input-layer check. Each appends one line to the main log and
                // returns false.
                if (!f1)
                {
                    parrent.tbLog.Text += "Error: " + blockName + " - Neural network does not contain input layer!\r\n";
                    return false;
                }
                else if (!f2)
                {
                    parrent.tbLog.Text += "Error: " + blockName + " - Neural network does not contain output layer!\r\n";
                    return false;
                }
                else if (!success)
                {
                    parrent.tbLog.Text += "Error: " + blockName + " - Please check schema of neural network!\r\n";
                    return false;
                }
                return true;
            }
            else
            {
                // The expected side reads the first block connected to sensor 2, which is index 1
                // in sensors.
                form.checkData = ((block)((Sensor)sensors[1]).ConnectedWith[0]).packet;
                form.checkSchema = ((block)((Sensor)sensors[1]).ConnectedWith[0]).schema;

                bool f3 = false;
                foreach (block b in form.blocks)
                {
                    if (b.GetType().ToString() == typeof(expectedData).ToString())
                    {
                        f3 = true;
                        // The expected-data block's counters are sized from the schema passed in.
                        // Its own inputCheck receives the packet this block stored during the
                        // input-side check.
                        b.schema = ((block)((Sensor)this.sensors[1]).ConnectedWith[0]).schema;
                        b.packet = ((block)((Sensor)this.sensors[1]).ConnectedWith[0]).packet;
                        ((expectedData)b).form.numericUpDown1.Maximum = schema.Rows.Count;
                        ((expectedData)b).form.numericUpDown1.Value = schema.Rows.Count;
                        _return = b.inputCheck(packet, schema, this);
                    }
                }
                // Output layers get as many units as the incoming schema has rows.
                foreach (block b in form.blocks)
                {
                    if (b.GetType().ToString().Equals(typeof(outputLayer).ToString()))
                    {
                        ((outputLayer)b).form.numericUpDown1.Maximum = schema.Rows.Count;
                        ((outputLayer)b).form.numericUpDown1.Value = schema.Rows.Count;
                    }
                }
                if (!f3)
                {
                    parrent.tbLog.Text += "Error: " + blockName + " - Neural network does not contain expected data block!\r\n";
                    return false;
                }
                // The result only counts if the input side has already passed and the
                // expected-data block accepted its data. The input connection must therefore be
                // checked first, or this returns false.
                bool propagated = propageteToOutputForCheck();
                if (success &&  _return == true)
                    return propagated;
                else
                    return false;
            }
        }
        /// <summary>
        /// Unboxes directly, so it throws InvalidCastException unless val holds a boxed double.
        /// </summary>
        public double objectToDouble (object val)
        {
            return (double)val;
        }

        
        /// <summary>
        /// Works on a copy, so the caller's table is left unchanged. Any exception in either pass
        /// makes the method return false.
        /// </summary>
        public override bool processData(DataTable data)
        {
            objDataTable = data.Copy();
            try
            {
                // AutoID columns are removed so that only data columns become network values.
                while(objDataTable.Columns.Contains("AutoID"))
                objDataTable.Columns.Remove("AutoID");
                // On the first pass only the input layer receives the table; on the second only
                // the expected-data block does.
                foreach (block b in form.blocks)
                {
                    if (b.GetType().Equals(typeof(inputLayer)) && !second)
                        b.processData(objDataTable);
                    if (b.GetType().Equals(typeof(expectedData)) && second)
                    {
                        while (objDataTable.Columns.Contains("AutoID"))
                            objDataTable.Columns.Remove("AutoID");
                        b.processData(objDataTable);
                    }
                }


                if (second)
                {
                    double[][] neuralInputs = new double[0][], expectedOutputs = new double[0][];
                    int[] layerSchema = new int[0];
                    foreach (block b in form.blocks)
                    {
                        if (b.GetType().Equals(typeof(inputLayer)))
                        {
                            layerSchema = b.getLayerSchema(layerSchema);

                            expectedOutputs = new double[objDataTable.Rows.Count][];
                            for (int rows = 0; rows < objDataTable.Rows.Count; rows++)
                                expectedOutputs[rows] = Array.ConvertAll(objDataTable.Rows[rows].ItemArray, Num => Convert.ToDouble(Num));
                        }
                    }
                    bool somaTrain = false, evolutionSoma = false;
                    foreach (block b in form.blocks)
                    {
                        if (b.GetType().Equals(typeof(inputLayer)))
                        {
                            // Inputs are read from the table the input layer kept from the first
                            // pass, so that pass must have run. Input rows are paired by index
                            // with expected rows below.
                            neuralInputs = new double[b.objDataTable.Rows.Count][];
                            for (int rows = 0; rows < b.objDataTable.Rows.Count; rows++)
                                neuralInputs[rows] = Array.ConvertAll(b.objDataTable.Rows[rows].ItemArray, obj => Convert.ToDouble(obj));
                        }
                        // somaTrain can only be set when an evolution block exists.
                        // Back-propagation below therefore runs exactly when the inner diagram has
                        // no evolution block.
                        if (b.GetType().Equals(typeof(EvolutionSomaBlock)))
                        {
                            somaTrain = ((EvolutionSomaBlock)b).form.checkBox1.Checked;
                            evolutionSoma = true;
                        }
                    }

                    inputsToNet = neuralInputs;
                    expectedOutNet = expectedOutputs;

                    #region Initalize Neural Network

                    // Example: layer sizes {2, 3, 1} give a neuronCount of 6.
                    neuronCount = 0;
                    for (int i = 0; i < layerSchema.Length; i++)
                        neuronCount += layerSchema[i];

                    net = new NeuralNetworkT.NeuralNet(this);

                    wires = net.Initialize(1, layerSchema);

                    #endregion //Initalize Neural Network

                    #region Learning Algorithm

                    // factor is the largest allowed absolute error per output, and numberOfCycles
                    // caps the loop. They default to 0.2 and 99999 unless the expected-data form
                    // supplies them.
                    double eror=0;
                    bool learnDone=true;
                    double factor=0.2;
                    int numberOfCycles = 99999;
                    
                        if (!evolutionSoma && !somaTrain)
                        {
                            foreach (block b in form.blocks)
                            {
                                if (b.GetType().ToString() == typeof(expectedData).ToString())
                                {
                                    try
                                    {
                                        factor = (double)((expectedData)b).form.numericUpDown2.Value;
                                        numberOfCycles = (int)((expectedData)b).form.numericUpDown3.Value;
                                    }
                                    catch
                                    {
                                        // If reading the form values throws, the defaults stay in
                                        // place.
                                        continue;
                                    }
                                }
                            }
                            int cnt=0;
                            // Each cycle trains over all samples, then tests the samples in order
                            // and stops at the first output that is off by more than factor. With
                            // factor 0.2, an output of 0.75 against an expected 1.0 gives an error
                            // of 0.25 and starts another cycle. Training ends when every output is
                            // within factor or cnt reaches numberOfCycles.
                            do
                            {
                                cnt++;
                                learnDone = true;
                                eror = 0;
                                // The learning rate is set back to 3 at the start of every cycle.
                                net.LearningRate = 3;

                                net.Train(neuralInputs, expectedOutputs, TrainingType.BackPropogation, 5);

                                // Each input column is written into the matching perception
                                // neuron's Output before Pulse, and results are read from the
                                // output layer after it.
                                for (int i = 0; i < neuralInputs.Length; i++)
                                {
                                    for (int j = 0; j < neuralInputs[i].Length; j++)
                                        net.PerceptionLayer[j].Output = neuralInputs[i][j];
                                    net.Pulse();
                                    for (int j = 0; j < expectedOutputs[i].Length; j++)
                                    {
                                        double err = Math.Abs(net.OutputLayer[j].Output - expectedOutputs[i][j]);
                                        if (err > factor)
                                            learnDone = false;
                                        eror += err;
                                        if (!learnDone)
                                            break;
                                    }
                                    if (!learnDone)
                                        break;
                                }

                            } while (!learnDone && cnt < numberOfCycles);
                        }

                    #endregion //Learning Algorithm
                    

                    #region Evolution Soma & new DataTable

                    DataColumn AutoID = new DataColumn("AutoID", typeof(Int32));

                    // Each evolution block receives the network after any back-propagation,
                    // together with the somaTrain value read from its check box.
                    foreach (block b in form.blocks)
                    {
                        if (b.GetType().ToString() == typeof(EvolutionSomaBlock).ToString())
                        {
                            ((EvolutionSomaBlock)b).somaTrainingSession(net, somaTrain);
                        }
                    }

                    // The result table has one double column per expected output, numbered from 1.
                    // Its width comes from the first expected row, so an empty expected table
                    // throws here and the method returns false.
                    DataTable table = new DataTable();
                    int count = 1;
                    foreach (double dbl in expectedOutputs[0])
                        table.Columns.Add(new DataColumn("Neural network output " + count++, typeof(double)));

                    // output is reused for every row. Assigning ItemArray copies its values into
                    // the row, so later rows do not overwrite earlier ones.
                    double[] output = new double[expectedOutputs[0].Length];
                    for (int i = 0; i < neuralInputs.Length; i++)
                    {
                        for (int j = 0; j < neuralInputs[i].Length; j++)
                        {
                            net.PerceptionLayer[j].Output = neuralInputs[i][j];
                        }
                        net.Pulse();
                        for (int j = 0; j < expectedOutputs[i].Length; j++)
                        {
                            output[j] = net.OutputLayer[j].Output;
                        }
                        DataRow row = table.NewRow();
                        
                        row.ItemArray = Array.ConvertAll(output, Num => (Object)Num);

                        table.Rows.Add(row); 
                    }
                    
                    objDataTable = table;

                    // The fresh table never has AutoID yet, so one is added, numbered from 1 and
                    // moved to the first column. Three result rows get AutoID values 1, 2 and 3.
                    if (!objDataTable.Columns.Contains("AutoID"))
                    {
                        objDataTable.Columns.Add(AutoID);
                        for (int i = 0; i < objDataTable.Rows.Count; i++)
                            objDataTable.Rows[i][AutoID] = i + 1;

                        objDataTable.Columns["AutoID"].SetOrdinal(0);
                    }

                    #endregion Evolution Soma & new DataTable

                    #region GUI
                    // The tab page is emptied of the previous run's network first, whose labels,
                    // wires and bars are then disposed with the labels' fonts.
                    Control[] previous = form.tabControl1.TabPages[1].Controls.Cast<Control>().ToArray();
                    form.tabControl1.TabPages[1].Controls.Clear();
                    foreach (Control old in previous)
                    {
                        Font font = old is Label ? old.Font : null;
                        old.Dispose();
                        if (font != null) font.Dispose();
                    }
                    // Each neuron's graphic and its incoming wires go onto the second tab page.
                    // nWire walks n.m_wires in step with the entries of n.m_input and restarts at
                    // 0 for each neuron.
                    int nWire = 0;
                    foreach (INeuralLayer neuralLayer in net.m_layers)
                        foreach (Neuron n in neuralLayer)
                        {
                            form.tabControl1.TabPages[1].Controls.Add(n.graphicRepresentation);
                            n.graphicRepresentation.Font = new Font("Arial", 8);
                            n.graphicRepresentation.TextChanged += new EventHandler(n.graphicRepresentation_TextChanged);

                            foreach (KeyValuePair<INeuronSignal, NeuralFactor> nn in n.m_input) 
                            {
                                bitLineControl line = n.m_wires[nWire];
                                // Each wire keeps its weight as text in AccessibleName.
                                line.AccessibleName = nn.Value.Weight.ToString();
                                line.LineBorder = 0;
                                line.LineColor = Color.Black;
                                line.MouseHover += new EventHandler(n.line_MouseHover);
                                form.tabControl1.TabPages[1].Controls.Add(line);
                                nWire++;
                            }
                            nWire = 0;      
                        }
                    nWire = 0;
                    
                    foreach (Neuron n in net.OutputLayer)
                    {
                        // Each output neuron gets a 0 to 100 progress bar, 50 pixels to the right
                        // of its graphic. Its value is the output times 100, truncated, so 0.987
                        // gives 98. An output outside 0 to 1 puts Value out of range, which throws
                        // and makes the method return false.
                        ProgressBar pb = new ProgressBar();
                        pb.Minimum = 0;
                        pb.Maximum = 100;
                        pb.Step = 1;
                        pb.Location = Point.Add(n.graphicRepresentation.Location, new Size(50, 0));
                        form.tabControl1.TabPages[1].Controls.Add(pb);
                        pb.Value = (int)(n.Output * 100);
                    }

                    foreach (Neuron n in net.PerceptionLayer)
                    {
                        // Each perception neuron gets a 0 to 100 track bar placed directly to its
                        // left, and the neuron's text starts at "0". The bar's Tag carries the
                        // network and the tab page's controls, and moving the bar calls the
                        // neuron's trackbarMove.
                        TrackBar tb = new TrackBar();
                        tb.Minimum = 0;
                        tb.Maximum = 100;
                        tb.TickFrequency = 10;
                        tb.SmallChange = 1;
                        n.m_graphicRepresentation.Text = "0";
                        tb.Tag = new object[] { net, form.tabControl1.TabPages[1].Controls };
                        tb.Location = Point.Subtract(n.graphicRepresentation.Location, new Size(tb.Width, 0));
                        form.tabControl1.TabPages[1].Controls.Add(tb);
                        tb.ValueChanged += new EventHandler(n.trackbarMove);
                    }
                    nWire = 0;
                    
                    

                    // The result is pushData's, called after the prediction table has replaced
                    // objDataTable.
                    return pushData();
                    #endregion //GUI
                }
                else
                {
                    // The first pass ends here with true. Nothing is trained until second is set
                    // and processData runs again.
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any exception in either pass, such as a non-numeric cell, ends in false with no
                // log entry.
                return false;
            }
        }
    }
}
