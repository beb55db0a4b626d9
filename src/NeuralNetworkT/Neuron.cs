/*
 * The parts of the network: a neuron sends its Output as a signal and receives weighted signals
 * from the neurons of the layer before it (m_input, one NeuralFactor a connection, plus m_bias).
 * Each neuron also owns its picture on the network tab: a label placed by layer and position and
 * one wire a connection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using bitLineControlProject;

namespace NeuralNetworkT
{
    public enum TrainingType { BackPropogation }

    public interface INeuronSignal
    {
        double Output { get; set; }
    }

    public interface INeuron : INeuronSignal
    {
        Dictionary<INeuronSignal, NeuralFactor> Input { get; }
        void Pulse();
    }

    public interface INeuralLayer : IList<INeuron>
    {
    }

    public class NeuralLayer : List<INeuron>, INeuralLayer
    {
    }

    public class NeuralFactor
    {
        public double Weight;

        public NeuralFactor(double weight)
        {
            Weight = weight;
        }
    }

    public class Neuron : INeuron
    {
        public Dictionary<INeuronSignal, NeuralFactor> m_input = new Dictionary<INeuronSignal, NeuralFactor>();
        public NeuralFactor m_bias;
        public List<bitLineControl> m_wires = new List<bitLineControl>();
        public Label m_graphicRepresentation = new Label();
        /// <summary>
        /// Back-propagation error term of the last training sample.
        /// </summary>
        public double m_error;
        private static ToolTip weightTip = new ToolTip();

        public Neuron(int layer, int position, double bias)
        {
            m_bias = new NeuralFactor(bias);
            m_graphicRepresentation.Size = new Size(45, 20);
            m_graphicRepresentation.Location = new Point(150 + 150 * layer, 20 + 60 * position);
            m_graphicRepresentation.BorderStyle = BorderStyle.FixedSingle;
            m_graphicRepresentation.TextAlign = ContentAlignment.MiddleCenter;
            m_graphicRepresentation.ParentChanged += delegate { showOutput(); };
        }

        public double Output { get; set; }

        public Dictionary<INeuronSignal, NeuralFactor> Input
        {
            get { return m_input; }
        }

        /// <summary>
        /// The neuron's label; it shows the neuron's output when it is put on a page and after
        /// each track bar move.
        /// </summary>
        public Label graphicRepresentation
        {
            get { return m_graphicRepresentation; }
        }

        /// <summary>
        /// Sigmoid of the weighted inputs plus the bias.
        /// </summary>
        public void Pulse()
        {
            double sum = m_bias.Weight;
            foreach (KeyValuePair<INeuronSignal, NeuralFactor> input in m_input)
                sum += input.Key.Output * input.Value.Weight;
            Output = 1 / (1 + Math.Exp(-sum));
        }

        /// <summary>
        /// Adds a connection from signal with its weight and a wire drawn from the sender's label.
        /// </summary>
        public void Connect(Neuron signal, double weight)
        {
            m_input.Add(signal, new NeuralFactor(weight));
            Label from = signal.m_graphicRepresentation, to = m_graphicRepresentation;
            m_wires.Add(new bitLineControl(new Point(from.Right, from.Top + from.Height / 2), new Point(to.Left, to.Top + to.Height / 2)));
        }

        private void showOutput()
        {
            m_graphicRepresentation.Text = Output.ToString("0.00");
        }

        /// <summary>
        /// Shades the label by the output it shows: white for 0, green for 1.
        /// </summary>
        public void graphicRepresentation_TextChanged(object sender, EventArgs e)
        {
            double value;
            if (double.TryParse(m_graphicRepresentation.Text, out value))
            {
                int shade = 255 - (int)(Math.Max(0, Math.Min(1, value)) * 155);
                m_graphicRepresentation.BackColor = Color.FromArgb(shade, 255, shade);
            }
        }

        /// <summary>
        /// Shows the weight that a wire keeps in its AccessibleName.
        /// </summary>
        public void line_MouseHover(object sender, EventArgs e)
        {
            Control line = (Control)sender;
            weightTip.Show(line.AccessibleName, line, line.PointToClient(Cursor.Position), 2000);
        }

        /// <summary>
        /// A perception neuron's track bar: its value / 100 becomes the neuron's output, as the
        /// other track bars' values do for theirs; the network (Tag[0]) is pulsed, and the labels
        /// and the output progress bars among the tab page's controls (Tag[1]) show the outputs.
        /// </summary>
        public void trackbarMove(object sender, EventArgs e)
        {
            object[] tag = (object[])((TrackBar)sender).Tag;
            NeuralNet net = (NeuralNet)tag[0];
            Control.ControlCollection controls = (Control.ControlCollection)tag[1];
            Output = ((TrackBar)sender).Value / 100.0;
            // the other perception neurons take the values of their own track bars
            foreach (Control c in controls)
                foreach (Neuron n in net.PerceptionLayer)
                    if (c is TrackBar && c.Location == Point.Subtract(n.m_graphicRepresentation.Location, new Size(c.Width, 0)))
                        n.Output = ((TrackBar)c).Value / 100.0;
            net.Pulse();
            foreach (INeuralLayer layer in net.m_layers)
                foreach (Neuron n in layer)
                    n.showOutput();
            foreach (Control c in controls)
            {
                ProgressBar pb = c as ProgressBar;
                if (pb == null)
                    continue;
                foreach (Neuron n in net.OutputLayer)
                    if (pb.Location == Point.Add(n.m_graphicRepresentation.Location, new Size(50, 0)))
                        pb.Value = (int)(Math.Max(0, Math.Min(1, n.Output)) * 100);
            }
        }
    }
}
