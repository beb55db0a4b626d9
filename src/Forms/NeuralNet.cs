/*
 * The inner editor of a neural network block: a canvas with its own toolbox of input, hidden and
 * output layers, expected data and Evolution SOMA blocks, the log and the block trees on the first
 * tab, and the trained network drawn by neuralNet.processData on the second. The block keeps this
 * form for its life, so closing it only hides it.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Prediktor1.Classes;

namespace Prediktor1.Forms {
    public class NeuralNet : EditorForm {

        /// <summary>
        /// The neural network block this editor belongs to.
        /// </summary>
        public neuralNet parrent;
        /// <summary>
        /// Packet and schema of the training inputs, and of the expected outputs (check side).
        /// </summary>
        public int[] data;
        public DataTable schema;
        public int[] checkData;
        public DataTable checkSchema;

        public TabControl tabControl1 = new TabControl();

        public NeuralNet(neuralNet block)
            : base(new Type[] { typeof(inputLayer), typeof(hiddenLayer), typeof(outputLayer), typeof(expectedData), typeof(EvolutionSomaBlock) },
                   new string[] { "Input layer", "Hidden layer", "Output layer", "Expected data", "Evolution SOMA" }) {
            parrent = block;
            this.Text = "Neural network";

            ToolStripMenuItem edit = new ToolStripMenuItem("Edit");
            edit.DropDownItems.Add("Check", null, checkToolStripMenuItem_Click);
            menuStrip1.Items.Add(edit);

            //first page: the editor, second page: the trained network
            TabPage editor = new TabPage("Editor");
            editor.Controls.Add(splitContainer1);
            TabPage network = new TabPage("Network");
            network.AutoScroll = true;
            tabControl1.TabPages.Add(editor);
            tabControl1.TabPages.Add(network);
            tabControl1.Dock = DockStyle.Fill;

            this.FormClosing += new FormClosingEventHandler(NeuralNet_FormClosing);
            layOut(tabControl1);
        }

        protected override void dropBlock(Type type, Point location) {
            addBlock(type, location);
        }

        /// <summary>
        /// Puts a new inner block of the given type on the canvas through its editor constructor and
        /// routes its sensor clicks to this form.
        /// </summary>
        public block addBlock(Type type, Point location) {
            Size size = type == typeof(outputLayer) ? new Size(60, 60) : new Size(60, 40);
            return placeBlock(type, location, size, 0);
        }

        /// <summary>
        /// Shows the editor modally for a double-click on its block; when the block's openForm
        /// already shows it, it is brought forward instead, as a visible form cannot become a dialog.
        /// </summary>
        public void Open() {
            if (this.Visible) this.Activate();
            else {
                // an editor that was shown and hidden is still an open form, which ShowDialog disables
                if (this.IsHandleCreated) this.DestroyHandle();
                this.ShowDialog();
            }
        }

        // the block shows this form again, so closing a form shown with Show only hides it
        private void NeuralNet_FormClosing(object sender, FormClosingEventArgs e) {
            if (e.CloseReason == CloseReason.UserClosing && !this.Modal) {
                e.Cancel = true;
                this.Hide();
            }
        }
    }
}
