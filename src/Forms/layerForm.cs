/*
 * Dialog of a layer block (input, hidden or output layer) in the network editor: numericUpDown1
 * holds the layer's neuron count. The input and output layers are sized from the data by the
 * neural network's check, so the spinner starts disabled; the hidden layer enables it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Prediktor1.Forms {
    public class layerForm : BlockForm {

        public NumericUpDown numericUpDown1 = new NumericUpDown();
        protected Label label1 = new Label();

        public layerForm(block b)
            : base(b.blockName, new Size(230, 80)) {

            label1.Text = "Neurons in layer:";
            label1.Location = new Point(10, 12);
            label1.AutoSize = true;

            numericUpDown1.Location = new Point(120, 10);
            numericUpDown1.Size = new Size(100, 20);
            numericUpDown1.Minimum = 1;
            numericUpDown1.Maximum = 100000;
            numericUpDown1.Value = 1;
            numericUpDown1.Enabled = false;

            this.Controls.Add(label1);
            this.Controls.Add(numericUpDown1);
        }
    }
}
