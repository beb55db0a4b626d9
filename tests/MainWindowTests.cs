/*
 * Drives the main window through its menus, keys, mouse events and context menus, and checks the
 * diagram state that results. The tests cover the check messages, running a source-to-scope
 * diagram, copy, paste, delete and undo, saving and opening a diagram file, opening a file that
 * holds another type, the selection box, dragging a line's end mark, deleting a line, and the line
 * style. Most tests start from SourceToScope, which loads the three-row file into a source and
 * joins it to a scope. Menu finds items by their visible text, so the tests depend on those
 * labels.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Prediktor1.Classes;
using Xunit;

namespace Prediktor1.Tests {
    public class MainWindowTests : IDisposable {
        /// <summary>
        /// Each test gets a fresh window and a fresh three-row file, and both are closed or deleted
        /// in Dispose.
        /// </summary>
        readonly Form1 form = Harness.NewForm();
        readonly string csv = Harness.TempFile("x,y\n1,10\n2,20\n3,30\n");

        public void Dispose() {
            form.Dispose();
            File.Delete(csv);
        }

        /// <summary>
        /// First throws if either the top-level text or the item text is not found, so a renamed
        /// menu item fails the test here.
        /// </summary>
        static ToolStripMenuItem Menu(Form1 form, string top, string item) {
            ToolStripMenuItem menu = form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().First(m => m.Text == top);
            return menu.DropDownItems.OfType<ToolStripMenuItem>().First(m => m.Text == item);
        }

        scope SourceToScope() {
            source s = (source)form.addBlock(typeof(source), new Point(20, 20), 0);
            Assert.True(s.form.LoadFile(csv));
            scope sc = (scope)form.addBlock(typeof(scope), new Point(200, 20), 0);
            Harness.Connect(form, s, sc);
            return sc;
        }

        [Fact]
        public void JoiningSourceToScopeMakesTheProjectReadyAndRunDeliversTheTable() {
            scope sc = SourceToScope();
            // A single join gives one line and turns every sensor green. The check then logs that
            // the project is ready and enables Edit > Run.
            Assert.Single(form.Lines);
            Assert.All(form.blocks.Cast<block>().SelectMany(b => b.sensors.Cast<Sensor>()), s => Assert.Equal(Color.Green, s.color));
            Assert.True(form.check());
            Assert.Contains("Project is ready to run", form.tbLog.Text);
            Assert.True(Menu(form, "Edit", "Run").Enabled);

            // Running delivers all three rows, and the third row has y = 30.
            Menu(form, "Edit", "Run").PerformClick();
            Assert.Equal(3, sc.objDataTable.Rows.Count);
            Assert.Equal(30.0, Convert.ToDouble(sc.objDataTable.Rows[2]["y"]));
        }

        [Fact]
        public void CheckReportsMissingBlocksAndDisablesRun() {
            // With no blocks, with only a scope, and with a source whose output is unconnected,
            // the check fails each time with its own message, and Run stays disabled.
            Assert.False(form.check());
            Assert.Contains("Drag & drop some functional blocks first!", form.tbLog.Text);

            form.addBlock(typeof(scope), new Point(200, 20), 0);
            Assert.False(form.check());
            Assert.Contains("No source block!", form.tbLog.Text);

            source s = (source)form.addBlock(typeof(source), new Point(20, 20), 0);
            s.form.LoadFile(csv);
            Assert.False(form.check());
            Assert.Contains("Source 1 - all sensors must be connected!", form.tbLog.Text);
            Assert.False(Menu(form, "Edit", "Run").Enabled);
        }

        /// <summary>
        /// Reads the block's public field named form by reflection, so one helper serves every
        /// block type that uses a NumberForm.
        /// </summary>
        static NumericUpDown Setting(block b) {
            return ((Forms.NumberForm)b.GetType().GetField("form").GetValue(b)).numericUpDown1;
        }

        [Fact]
        public void CopyPasteDeleteAndUndo() {
            block b = form.addBlock(typeof(alt), new Point(50, 50), 0);
            // Ctrl+V before anything is copied pastes nothing
            Harness.Raise(b, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Control | Keys.V));
            Assert.Single(form.blocks);
            Menu(form, "Edit", "Copy").PerformClick();
            // After Copy, Paste is enabled. The pasted copy is 25 pixels right and down of the
            // original, at (75,75), and it gets number 2.
            Assert.True(Menu(form, "Edit", "Paste").Enabled);
            Menu(form, "Edit", "Paste").PerformClick();
            block pasted = (block)form.blocks[1];
            Assert.IsType<alt>(pasted);
            Assert.Equal(new Point(75, 75), pasted.Location);
            Assert.Equal(2, pasted.blockNr);

            pasted.selectActive(pasted);
            Menu(form, "Edit", "Delete").PerformClick();
            Assert.Equal(new object[] { b }, form.blocks.Cast<object>());

            // The undo history is add, paste, delete. The first undo brings the deleted copy back
            // with its number and place, and two more undos remove the paste and then the first
            // block.
            Menu(form, "Edit", "Undo").PerformClick();
            Assert.Equal(2, form.blocks.Count);
            Assert.Contains(form.blocks.Cast<block>(), x => x is alt && x.blockNr == 2 && x.Location == new Point(75, 75));

            Menu(form, "Edit", "Undo").PerformClick();
            Menu(form, "Edit", "Undo").PerformClick();
            Assert.Empty(form.blocks);
        }

        [Fact]
        public void UndoRemovesTheLastLine() {
            // Undoing the join removes the line and clears every sensor's connections, but it
            // keeps both blocks.
            SourceToScope();
            Menu(form, "Edit", "Undo").PerformClick();
            Assert.Empty(form.Lines);
            Assert.Equal(2, form.blocks.Count);
            Assert.All(form.blocks.Cast<block>().SelectMany(b => b.sensors.Cast<Sensor>()), s => Assert.Empty(s.ConnectedWith));
        }

        [Fact]
        public void SavedDiagramOpensWithItsBlocksLinesAndSettings() {
            SourceToScope();
            foreach (Type type in new[] { typeof(alt), typeof(avr), typeof(split), typeof(DeleteFirst), typeof(DeleteLast) }) {
                // Each spinner block is saved with a setting of 5, so that opening the file must
                // bring back values that are not the defaults.
                Setting(form.addBlock(type, new Point(20 + 80 * form.blocks.Count, 200), 0)).Value = 5;
            }
            string path = Path.ChangeExtension(csv, ".nsp");
            form.saveProject(path);
            Menu(form, "File", "New").PerformClick();
            Assert.Empty(form.blocks);

            form.openProject(path);
            File.Delete(path);
            // Opening must restore the names, in the saved order, and the settings. It must also
            // reconnect the line to the reopened source and scope, put its first mark back on the
            // canvas, list the source on the scope's input sensor, and colour the end mark green.
            Assert.Equal(new[] { "Source 1", "Scope 1", "Alternate 1", "Average 1", "Split 1", "Delete first 1", "Delete last 1" }, form.blocks.Cast<block>().Select(b => b.blockName));
            Assert.All(form.blocks.Cast<block>().Skip(2), b => Assert.Equal(5, Setting(b).Value));
            Line l = (Line)form.Lines[0];
            Assert.Same(form.blocks[0], l.outputBlock);
            Assert.Same(form.blocks[1], l.inputBlock);
            Assert.Contains(l.mark1, form.image.Controls.Cast<Control>());
            Assert.Contains(form.blocks[0], ((Sensor)l.inputBlock.sensors[0]).ConnectedWith.Cast<object>());
            Assert.Equal(Color.Green, l.mark2.color);
        }

        /// <summary>
        /// The OnDeserialized callback sets the static flag, so made shows whether an instance of
        /// this type was ever built from the stream.
        /// </summary>
        [Serializable]
        class NotADiagramPart {
            public static bool made;

            [OnDeserialized]
            void Made(StreamingContext context) {
                made = true;
            }
        }

        [Fact]
        public void OpeningAFileThatHoldsAnotherTypeMakesNothingOfIt() {
            string path = Path.ChangeExtension(csv, ".nsp");
            using (FileStream fs = File.Create(path)) {
                // The stream is shaped like a diagram file, a list of two lists, but its second
                // list holds a foreign object.
                new BinaryFormatter().Serialize(fs, new ArrayList { new ArrayList(), new ArrayList { new NotADiagramPart() } });
            }
            int shown;
            Harness.Dismissing(() => { form.openProject(path); return true; }, out shown);
            File.Delete(path);
            // Opening such a file shows one message box, never builds the foreign object, and adds
            // no blocks.
            Assert.Equal(1, shown);
            Assert.False(NotADiagramPart.made);
            Assert.Empty(form.blocks);
        }

        [Fact]
        public void DraggingTheSelectionBoxDownLeftOrUpRightSelectsTheBlocksInIt() {
            block a = form.addBlock(typeof(alt), new Point(100, 100), 0);
            block b = form.addBlock(typeof(avr), new Point(300, 100), 0);
            // The first drag goes down and to the left, over x 200 to 50, which holds the block at
            // x 100 only. The second goes up and to the right, over x 250 to 400, which holds the
            // block at x 300 only.
            foreach (Point[] drag in new[] { new[] { new Point(200, 60), new Point(50, 180) }, new[] { new Point(250, 180), new Point(400, 60) } }) {
                // the canvas takes the box's start from the pointer
                Cursor.Position = form.image.PointToScreen(drag[0]);
                Harness.Drag(form.image, drag[0], new Size(drag[1].X - drag[0].X, drag[1].Y - drag[0].Y));
                Assert.Equal(drag[1].X < drag[0].X, a.selected);
                Assert.Equal(drag[1].X > drag[0].X, b.selected);
            }
        }

        [Fact]
        public void DraggingALinesEndMarkMovesIt() {
            SourceToScope();
            MarkControl end = ((Line)form.Lines[0]).mark2;
            Point was = end.Location;
            // The drag starts at (2,2) inside the mark, and the mark must move by exactly the drag
            // offset.
            Harness.Drag(end, new Point(2, 2), new Size(20, 10));
            Assert.Equal(was + new Size(20, 10), end.Location);
        }

        [Fact]
        public void DeletingALineFromItsMenuFreesTheSensors() {
            SourceToScope();
            Line l = (Line)form.Lines[0];
            // The mark is put on the canvas so the menu source set below is a control on the
            // canvas.
            form.image.Controls.Add(l.mark1);
            // ContextMenu.Show is modal under Mono, so the menu's source is set as a right click on the mark sets it
            typeof(ContextMenu).GetField("src_control", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form.linecmenu, l.mark1);
            form.Delete.PerformClick();
            Assert.Empty(form.Lines);
            Assert.True(l.mark1.IsDisposed);
            // After the delete the line is gone, its mark is disposed, and every sensor turns red
            // because it is unconnected.
            Assert.All(form.blocks.Cast<block>().SelectMany(b => b.sensors.Cast<Sensor>()), s => Assert.Equal(Color.Red, s.color));
        }

        [Fact]
        public void LineStyleMenuRedrawsTheLines() {
            block a = form.addBlock(typeof(source), new Point(20, 20), 0);
            block b = form.addBlock(typeof(scope), new Point(200, 120), 0);
            Harness.Connect(form, a, b);
            ToolStripMenuItem lines = (ToolStripMenuItem)form.image.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == "Lines");
            Line l = (Line)form.Lines[0];
            // Halfway across between the two marks, at the height of the first mark. The blocks
            // sit at different heights, so a straight line between the marks does not pass through
            // this point.
            Point corner = new Point(l.mark1.Center.X + (l.mark2.Center.X - l.mark1.Center.X) / 2, l.mark1.Center.Y);

            // The Manhatan item is expected to save the choice in the settings and redraw the line
            // through this point in black. Eucleidian is expected to clear the setting and redraw
            // the line away from it.
            lines.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "Manhatan").PerformClick();
            Assert.True(Properties.Settings.Default.ManhatanLines);
            Assert.Equal(Color.Black.ToArgb(), ((Bitmap)form.image.Image).GetPixel(corner.X, corner.Y).ToArgb());

            lines.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "Eucleidian").PerformClick();
            Assert.False(Properties.Settings.Default.ManhatanLines);
            Assert.NotEqual(Color.Black.ToArgb(), ((Bitmap)form.image.Image).GetPixel(corner.X, corner.Y).ToArgb());
        }
    }
}
