/*
 * Dialog of the Evolution SOMA block: the settings that somaTrainingSession hands to the network's
 * SOMA training (population size, step, path length, PRT, migrations), and whether the search
 * starts from random weights instead of the network's current ones.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Prediktor1.Forms {
    public class EvolutionSoma : BlockForm {

        public NumericUpDown numericUpDown1 = new NumericUpDown();
        public NumericUpDown numericUpDown2 = new NumericUpDown();
        public NumericUpDown numericUpDown3 = new NumericUpDown();
        public NumericUpDown numericUpDown4 = new NumericUpDown();
        public NumericUpDown numericUpDown5 = new NumericUpDown();
        public CheckBox checkBox1 = new CheckBox();

        public EvolutionSoma()
            : base("Evolution SOMA", new Size(290, 230)) {

            // rows: population size, step along the path, path length, perturbation (PRT), migrations
            NumericUpDown[] spinners = { numericUpDown1, numericUpDown2, numericUpDown3, numericUpDown4, numericUpDown5 };
            string[] texts = { "Population size:", "Step:", "Path length:", "PRT:", "Migrations:" };
            int[] decimals = { 0, 3, 2, 2, 0 };
            decimal[] mins = { 2, 0.001M, 0.1M, 0, 1 };
            decimal[] maxs = { 10000, 10, 100, 1, 1000000 };
            decimal[] values = { 20, 0.11M, 3, 0.1M, 50 };
            decimal[] increments = { 1, 0.01M, 0.1M, 0.01M, 1 };
            for (int i = 0; i < spinners.Length; i++) {
                Label l = new Label();
                l.Text = texts[i];
                l.Location = new Point(10, 12 + 30 * i);
                l.AutoSize = true;
                spinners[i].Location = new Point(170, 10 + 30 * i);
                spinners[i].Size = new Size(110, 20);
                spinners[i].DecimalPlaces = decimals[i];
                spinners[i].Minimum = mins[i];
                spinners[i].Maximum = maxs[i];
                spinners[i].Value = values[i];
                spinners[i].Increment = increments[i];
                this.Controls.Add(l);
                this.Controls.Add(spinners[i]);
            }

            checkBox1.Text = "SOMA only (start from random weights)";
            checkBox1.Location = new Point(10, 160);
            checkBox1.AutoSize = true;

            this.Controls.Add(checkBox1);
        }
    }
}
