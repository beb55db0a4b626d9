/*
 * Sits inside the neural-network editor and drives weight training with an evolutionary search.
 * The first constructor takes the editor form as parent and copies its schema and data.
 * somaTrainingSession gathers the network's connection weights, or random start values, into one
 * flat array. It hands that array to the network's Train method with the dialog's settings and the
 * main form's inputs and expected outputs. inputCheck and processData just return true, so this
 * block does no work in a data pass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization;
using NeuralNetworkT;

namespace Prediktor1
{
    [Serializable]
    public class EvolutionSomaBlock : block, ISerializable
    {
        public Forms.EvolutionSoma form;
        /// <summary>
        /// The editor form that owns this block; somaTrainingSession reaches the main form through
        /// its parrent.
        /// </summary>
        private Forms.NeuralNet nn;
        
        public EvolutionSomaBlock()
        { }

        /// <summary>
        /// No sensors are added here, so this block has no connection points.
        /// </summary>
        public EvolutionSomaBlock(int[] io, System.Drawing.Size size, System.Drawing.Point loc, int blockNo, Forms.NeuralNet _parrent)
            : base(io, size, loc, blockNo, _parrent)
        {
            nn = _parrent;
            image = new Bitmap[] { Properties.Resources.ea, Properties.Resources.ea1 };
            setImage(false);

            this.DoubleClick += new EventHandler(blockDoubleClick);
            blockName = "Evolution SOMA " + blockNo.ToString();
            // parrent is cast back to the editor form to copy its current schema and data.
            schema = ((Forms.NeuralNet)parrent).schema;
            packet = ((Forms.NeuralNet)parrent).data;
            form = new Forms.EvolutionSoma();
        }
        #region Serialize&Deserialize
        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {

            info.AddValue(this.GetType().ToString(), this, typeof(EvolutionSomaBlock));
            info.AddValue("Location1", this.Location);
            info.AddValue("Size1", this.Size);
            info.AddValue("Sensors1", sensors);
            info.AddValue("Number", blockNr);
            info.AddValue("Name1", blockName);

        }

        public EvolutionSomaBlock(SerializationInfo info, StreamingContext ctxt)
        {
            this.Location = (Point)info.GetValue("Location1", typeof(Point));
            this.Size = (Size)info.GetValue("Size1", typeof(Size));
            sensors = (System.Collections.ArrayList)info.GetValue("Sensors1", typeof(System.Collections.ArrayList));
            blockNr = (int)info.GetValue("Number", typeof(int));
            blockName = (string)info.GetValue("Name1", typeof(string));
            // The parent is the stream's context (else the active form) as Form1; this constructor
            // does not restore nn (somaTrainingSession finds it), schema or packet.
            parrent = (Form1)(ctxt.Context ?? Form.ActiveForm);
            //this
            this.BackColor = Color.White;
            this.Visible = true;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.BringToFront();
            //Actions

            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pb_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pb_MouseUp);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pb_MouseMove);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.pb_Paint);
            this.PreviewKeyDown += new PreviewKeyDownEventHandler(block_PreviewKeyDown);
            selectionMark = new SelectionMark(new Rectangle(new Point(this.Width - 5, this.Height - 5), new Size(5, 5)), Color.Black);
            image = new Bitmap[] { Properties.Resources.ea, Properties.Resources.ea1 };
            setImage(false);

            this.DoubleClick += new EventHandler(blockDoubleClick);
            form = new Forms.EvolutionSoma();
        }
        #endregion
        public override void openForm()
        {
            form.Show();
        }
        #region DoubleClick
        private void blockDoubleClick(object sender, EventArgs e)
        {
            if (parrent.drawLine)
                parrent.Mark_MouseDown(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            form.Open();
        }
        #endregion

        /// <summary>
        /// Returns true without doing any work, so a check pass continues past this block.
        /// </summary>
        public override bool inputCheck(int[] data, DataTable schema, block sender)
        {
            return true;
        }

        public override bool processData(DataTable data)
        {
            return true;
        }

        public void somaTrainingSession(NeuralNetworkT.NeuralNet net, bool onlyEA)
        {
            // A loaded block has no editor form yet; it is the one of the network's block.
            if (nn == null) nn = net.owner.form;
            // The main form's neuron count minus the size of its perception layer is passed to
            // Train as PersonsNeuralIndex.
            int PersonsNeuralIndex = nn.parrent.neuronCount - nn.parrent.net.PerceptionLayer.Count;
            int j = 0;
            double[] myParameters = new double[1];

            Random r = new Random();
            for (int i = 0; i < net.m_layers.Count; i++)
            {
                for (int a = 0; a < net.m_layers[i].Count; a++)
                {
                    // Layer 0 is skipped. For every later neuron, each input connection adds one
                    // value: its current weight, or a random value in [0, 1) when onlyEA is set.
                    if (i != 0)
                    {
                        foreach (System.Collections.Generic.KeyValuePair<INeuronSignal, NeuralFactor> n in net.m_layers[i][a].Input)
                        {
                            if (!onlyEA) { myParameters[j] = n.Value.Weight; }
                            else { myParameters[j] = r.NextDouble(); }
                            // The array grows by one slot after each value, so n values leave it
                            // with length n + 1; for 3 weights it ends with length 4 and the last
                            // slot holding 0.
                            System.Array.Resize(ref myParameters, myParameters.Length + 1);
                            j++;
                        }
                    }
                }
            }
            // Train receives this block, the bounds -5 and 5, the index above, five dialog
            // settings, the main form's inputs and expected outputs, and the start values.
            net.Train(this, -5, 5, PersonsNeuralIndex, (int)form.numericUpDown5.Value, (int)form.numericUpDown1.Value, (double)form.numericUpDown4.Value, (double)form.numericUpDown2.Value, (double)form.numericUpDown3.Value, nn.parrent.inputsToNet, nn.parrent.expectedOutNet, myParameters);
        }

        /// <summary>
        /// Array.Resize makes a new, longer array, so the caller's array is left untouched. The new
        /// last entry is objDataTable's column count, e.g. {4, 6} becomes {4, 6, 3} for three
        /// columns.
        /// </summary>
        public override int[] getLayerSchema(int[] schema)
        {
            System.Array.Resize(ref schema, schema.Length + 1);
            schema[schema.Length - 1] = objDataTable.Columns.Count;
            return schema;
        }
    } 
}
