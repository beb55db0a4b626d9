/*
 * Tests the neural-network block on a main diagram of two CSV sources, the network block and a
 * scope. The tests go through the Edit menu's Run item, through saving and opening the project,
 * and through double-clicks on blocks whose dialogs are open or closed. Build wires the sources
 * into network inputs 0 and 1 and the network into the scope, then fills the network's inner layer
 * diagram. Run and Reopen act on the shared form. After Reopen, ReloadSources has to be called
 * before running again. Dispose closes the inner network forms and the main form, then deletes the
 * temporary CSV files.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Prediktor1.Tests {
    /// <summary>
    /// inputs → neural network ← expected, network → scope; inside: input → hidden → output ← expected data.
    /// </summary>
    public class NeuralNetBlockTests : IDisposable {
        /// <summary>
        /// Each test gets its own instance, so the form and both temporary files are new for every
        /// test and Dispose removes them afterwards.
        /// </summary>
        readonly Form1 form = Harness.NewForm();
        /// <summary>
        /// Four input rows cover every pair of 0 and 1, and outCsv holds the matching expected
        /// column.
        /// </summary>
        readonly string inCsv = Harness.TempFile("a,b\n0,0\n0,1\n1,0\n1,1\n");
        readonly string outCsv = Harness.TempFile("y\n0\n1\n1\n1\n");
        /// <summary>
        /// Mirrors the column in outCsv: 1 whenever a or b is 1. AssertPredictions compares the
        /// scope's output against it.
        /// </summary>
        readonly double[] y = { 0, 1, 1, 1 };
        /// <summary>
        /// Set by Build; after Reopen, nn still points to the old network while sc is replaced by
        /// ReloadSources.
        /// </summary>
        neuralNet nn;
        scope sc;

        public void Dispose() {
            // Each network block owns an inner form that the main form does not dispose. nn is
            // disposed too, since after Reopen it is no longer in form.blocks.
            foreach (neuralNet n in form.blocks.OfType<neuralNet>()) n.form.Dispose();
            if (nn != null) nn.form.Dispose();
            form.Dispose();
            File.Delete(inCsv);
            File.Delete(outCsv);
        }

        /// <summary>
        /// Passing false leaves the output layer with no second input, which
        /// MissingExpectedDataBlockFailsTheCheck relies on.
        /// </summary>
        void Build(bool withExpected = true) {
            source inputs = (source)form.addBlock(typeof(source), new Point(20, 20), 0);
            Assert.True(inputs.form.LoadFile(inCsv));
            source expected = (source)form.addBlock(typeof(source), new Point(20, 150), 0);
            Assert.True(expected.form.LoadFile(outCsv));
            nn = (neuralNet)form.addBlock(typeof(neuralNet), new Point(200, 60), 0);
            sc = (scope)form.addBlock(typeof(scope), new Point(400, 70), 0);
            // The input columns arrive on the network's port 0 and the expected column on port 1.
            Harness.Connect(form, inputs, nn, 0, 0);
            Harness.Connect(form, expected, nn, 0, 1);
            Harness.Connect(form, nn, sc);

            block input = nn.form.addBlock(typeof(inputLayer), new Point(20, 60));
            block hidden = nn.form.addBlock(typeof(hiddenLayer), new Point(200, 60));
            block output = nn.form.addBlock(typeof(outputLayer), new Point(400, 60));
            Harness.Connect(nn.form, input, hidden);
            Harness.Connect(nn.form, hidden, output);
            if (withExpected) {
                // The expected-data block feeds the output layer's second input, index 1, next to
                // the hidden layer on index 0.
                Harness.Connect(nn.form, nn.form.addBlock(typeof(expectedData), new Point(200, 200)), output, 0, 1);
            }
        }

        void Run() {
            // Finds the menus by their visible text, so renaming "Edit" or "Run" breaks every test
            // that runs.
            ToolStripMenuItem edit = form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().First(m => m.Text == "Edit");
            edit.DropDownItems.OfType<ToolStripMenuItem>().First(m => m.Text == "Run").PerformClick();
            // The status text is the only sign of success that is checked here.
            Assert.Equal("Run finished", form.toolStripStatusLabel1.Text);
        }

        void Reopen() {
            // Placed next to the temporary input file and deleted once the project has been opened
            // again.
            string path = Path.ChangeExtension(inCsv, ".nsp");
            form.saveProject(path);
            form.openProject(path);
            File.Delete(path);
        }

        // an opened source has no table until its file is loaded again
        void ReloadSources() {
            // Depends on the sources keeping Build's order: the inputs first, the expected values
            // second.
            source[] sources = form.blocks.OfType<source>().ToArray();
            Assert.True(sources[0].form.LoadFile(inCsv));
            Assert.True(sources[1].form.LoadFile(outCsv));
            // Checks again, now that the opened sources have their tables.
            Assert.True(form.check());
            // The opened diagram holds new block objects, so the old scope reference is replaced.
            sc = form.blocks.OfType<scope>().Single();
        }

        void AssertPredictions(double error) {
            // The scope table holds AutoID and then the network's single output column.
            Assert.Equal(new[] { "AutoID", "Neural network output 1" }, sc.objDataTable.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(y.Length, sc.objDataTable.Rows.Count);
            for (int i = 0; i < y.Length; i++) {
                Assert.Equal(i + 1, (int)sc.objDataTable.Rows[i]["AutoID"]);
                // With error 0.2 and y[i] = 1, any value from 0.8 to 1.2 passes.
                Assert.InRange((double)sc.objDataTable.Rows[i][1], y[i] - error, y[i] + error);
            }
        }

        [Fact]
        public void CheckedDiagramTrainsTheNetworkAndTheScopeGetsItsPredictions() {
            Build();
            Assert.True(form.check());
            Assert.Contains("Project is ready to run", form.tbLog.Text);
            Assert.True(nn.form.check());
            // After check, the output layer's count is 1, matching the single expected column.
            Assert.Equal(1, ((outputLayer)nn.form.blocks[2]).form.numericUpDown1.Value);
            expectedData expected = (expectedData)nn.form.blocks[3];

            Run();
            // Layer sizes 2, 3, 1: two input columns, three hidden neurons, one output.
            Assert.Equal(new[] { 2, 3, 1 }, Enumerable.Range(0, nn.net.m_layers.Count).Select(i => nn.net.m_layers[i].Count));
            // The allowed error comes from numericUpDown2 of the expected-data dialog.
            AssertPredictions((double)expected.form.numericUpDown2.Value);
            // Tab page 1 holds the network's graphic controls. The count and the controls are kept
            // to compare after the second run.
            Control.ControlCollection tab = nn.form.tabControl1.TabPages[1].Controls;
            int shown = tab.Count;
            Assert.NotEmpty(tab);
            Control[] first = tab.Cast<Control>().ToArray();

            // a second run with other expected data replaces the network on the tab
            string other = Harness.TempFile("y\n1\n0\n0\n0\n");
            // The second source is the expected-data one, now loaded with targets 1, 0, 0, 0.
            Assert.True(form.blocks.OfType<source>().ElementAt(1).form.LoadFile(other));
            File.Delete(other);
            Assert.True(form.check());
            Run();
            Assert.Equal(shown, tab.Count);
            // The first run's controls are disposed and replaced one for one, so the control count
            // stays the same.
            Assert.All(first, c => Assert.True(c.IsDisposed));
            NeuralNetworkT.Neuron output = nn.net.OutputLayer.Cast<NeuralNetworkT.Neuron>().Single();
            Assert.Contains(output.m_graphicRepresentation, tab.Cast<Control>());
            // The progress bar shows the output as a truncated percentage, for example 0.237 gives
            // 23.
            Assert.Equal((int)(output.Output * 100), tab.OfType<ProgressBar>().Single().Value);
        }

        [Fact]
        public void EvolutionSomaBlockTrainsInsteadOfBackPropagation() {
            Build();
            // Adding the block to the inner diagram is the only change from the default setup.
            EvolutionSomaBlock soma = (EvolutionSomaBlock)nn.form.addBlock(typeof(EvolutionSomaBlock), new Point(400, 200));
            soma.form.numericUpDown1.Value = 10;
            soma.form.numericUpDown5.Value = 5;
            Assert.True(form.check());

            Run();
            Assert.Equal(y.Length, sc.objDataTable.Rows.Count);
            // Only the range 0 to 1 is asserted here, not closeness to y.
            Assert.All(sc.objDataTable.Rows.Cast<System.Data.DataRow>(), r => Assert.InRange((double)r[1], 0, 1));

            // an opened diagram's SOMA block finds its network again
            Reopen();
            ReloadSources();
            Run();
            Assert.Equal(y.Length, sc.objDataTable.Rows.Count);
        }

        [Fact]
        public void MissingExpectedDataBlockFailsTheCheck() {
            Build(false);
            Assert.False(form.check());
            Assert.Contains("Neural network 1 - Please check schema of neural network!", form.tbLog.Text);
            Assert.Contains("Output layer 1 - has unsatisfactory input!", nn.form.tbLog.Text);
            // The block's own check fails too and logs a second message beside the diagram-level
            // one.
            Assert.False(((block)form.blocks[1]).check());
            Assert.Contains("Neural network 1 - Neural network does not contain expected data block!", form.tbLog.Text);
            // the output layer without expected data ends the layer sizes unchanged
            Assert.Equal(new[] { 2, 3 }, ((block)nn.form.blocks[2]).getLayerSchema(new[] { 2, 3 }));
        }

        [Fact]
        public void DoubleClickingABlockWhoseDialogIsOpenKeepsTheDialogOpen() {
            Build();
            // Covers the scope, the input layer and the output layer.
            foreach (block b in new[] { sc, (block)nn.form.blocks[0], (block)nn.form.blocks[2] }) {
                b.openForm();
                // Read through reflection because each block type declares its own field named
                // form.
                Form dialog = (Form)b.GetType().GetField("form").GetValue(b);
                // Harness.Raise calls the protected OnDoubleClick as a real double-click would.
                Harness.Raise(b, "OnDoubleClick", EventArgs.Empty);
                Assert.True(dialog.Visible);
                // The dialog stays open and modeless; the double-click does not show it again as a
                // modal dialog.
                Assert.False(dialog.Modal);
                dialog.Close();
            }
        }

        [Fact]
        public void DialogShownByOpenFormAndClosedClosesWhenItsBlockIsDoubleClicked() {
            Build();
            // Covers the scope, the hidden layer and the network block itself.
            foreach (block b in new[] { sc, (block)nn.form.blocks[1], nn }) {
                b.openForm();
                Form dialog = (Form)b.GetType().GetField("form").GetValue(b);
                // Closing hides the dialog without disposing it, as asserted further down.
                dialog.Close();
                int ticks = 0;
                // A Windows Forms timer ticks on the UI thread inside the modal loop, so it can
                // close the dialog that the double-click shows modally while Raise is still
                // blocked.
                Timer t = new Timer { Interval = 200 };
                t.Tick += delegate {
                    if (++ticks == 1) {
                        // OK, or closing the window where there is no OK
                        if (dialog.AcceptButton != null) dialog.AcceptButton.PerformClick();
                        else dialog.Close();
                    }
                    else {
                        // the loop is stuck: end it, so that the test fails instead of hanging
                        dialog.Enabled = true;
                        dialog.Close();
                    }
                };
                t.Start();
                Harness.Raise(b, "OnDoubleClick", EventArgs.Empty);
                t.Dispose();
                // Exactly one tick means the first close ended the modal loop.
                Assert.Equal(1, ticks);
                Assert.False(dialog.Visible);
                Assert.False(dialog.IsDisposed);
                // The main form must be enabled again once the modal dialog closes.
                Assert.True(form.Enabled);
            }
        }

        [Fact]
        public void SavedNetworkOpensWithItsInnerDiagramAndRunsAgain() {
            Build();
            ((hiddenLayer)nn.form.blocks[1]).form.numericUpDown1.Value = 5;
            Reopen();

            neuralNet loaded = form.blocks.OfType<neuralNet>().Single();
            // Opening creates new block objects rather than reusing nn.
            Assert.NotSame(nn, loaded);
            Assert.Equal(new[] { "Input Layer 1", "Hidden layer 1", "Output layer 1", "Expected data 1" }, loaded.form.blocks.Cast<block>().Select(b => b.blockName));
            // Three lines: input to hidden, hidden to output, and expected data to output.
            Assert.Equal(3, loaded.form.Lines.Count);
            Assert.Equal(5, ((hiddenLayer)loaded.form.blocks[1]).form.numericUpDown1.Value);
            loaded.form.Show();
            // Once shown, every inner block sits on the form's image control.
            Assert.All(loaded.form.blocks.Cast<block>(), b => Assert.Same(loaded.form.image, b.Parent));
            block hidden = (block)loaded.form.blocks[1];
            Point was = hidden.Location;
            Harness.Drag(hidden, new Point(hidden.Width / 2, hidden.Height / 2), new Size(20, 10));
            // Dragging from the block's centre by 20, 10 moves its location by the same amount.
            Assert.Equal(was + new Size(20, 10), hidden.Location);
            loaded.form.Close();
            // Closing only hides the inner form, and the later Run uses it again.
            Assert.False(loaded.form.IsDisposed);

            ReloadSources();
            Run();
            // A fixed bound of 0.2 is used here, rather than the value from the expected-data
            // dialog.
            AssertPredictions(0.2);
        }
    }
}
