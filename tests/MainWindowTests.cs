using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Prediktor1.Classes;
using Xunit;

namespace Prediktor1.Tests {
    public class MainWindowTests : IDisposable {
        readonly Form1 form = Harness.NewForm();
        readonly string csv = Harness.TempFile("x,y\n1,10\n2,20\n3,30\n");

        public void Dispose() {
            form.Dispose();
            File.Delete(csv);
        }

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
            Assert.Single(form.Lines);
            Assert.All(form.blocks.Cast<block>().SelectMany(b => b.sensors.Cast<Sensor>()), s => Assert.Equal(Color.Green, s.color));
            Assert.True(form.check());
            Assert.Contains("Project is ready to run", form.tbLog.Text);
            Assert.True(Menu(form, "Edit", "Run").Enabled);

            Menu(form, "Edit", "Run").PerformClick();
            Assert.Equal(3, sc.objDataTable.Rows.Count);
            Assert.Equal(30.0, Convert.ToDouble(sc.objDataTable.Rows[2]["y"]));
        }

        [Fact]
        public void CheckReportsMissingBlocksAndDisablesRun() {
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

        [Fact]
        public void CopyPasteDeleteAndUndo() {
            block b = form.addBlock(typeof(alt), new Point(50, 50), 0);
            Menu(form, "Edit", "Copy").PerformClick();
            Assert.True(Menu(form, "Edit", "Paste").Enabled);
            Menu(form, "Edit", "Paste").PerformClick();
            block pasted = (block)form.blocks[1];
            Assert.IsType<alt>(pasted);
            Assert.Equal(new Point(75, 75), pasted.Location);
            Assert.Equal(2, pasted.blockNr);

            pasted.selectActive(pasted);
            Menu(form, "Edit", "Delete").PerformClick();
            Assert.Equal(new object[] { b }, form.blocks.Cast<object>());

            Menu(form, "Edit", "Undo").PerformClick();
            Assert.Equal(2, form.blocks.Count);
            Assert.Contains(form.blocks.Cast<block>(), x => x is alt && x.blockNr == 2 && x.Location == new Point(75, 75));

            Menu(form, "Edit", "Undo").PerformClick();
            Menu(form, "Edit", "Undo").PerformClick();
            Assert.Empty(form.blocks);
        }

        [Fact]
        public void UndoRemovesTheLastLine() {
            SourceToScope();
            Menu(form, "Edit", "Undo").PerformClick();
            Assert.Empty(form.Lines);
            Assert.Equal(2, form.blocks.Count);
            Assert.All(form.blocks.Cast<block>().SelectMany(b => b.sensors.Cast<Sensor>()), s => Assert.Empty(s.ConnectedWith));
        }

        [Fact]
        public void SavedDiagramOpensWithItsBlocksAndLines() {
            SourceToScope();
            string path = Path.ChangeExtension(csv, ".nsp");
            form.saveProject(path);
            Menu(form, "File", "New").PerformClick();
            Assert.Empty(form.blocks);

            form.openProject(path);
            File.Delete(path);
            Assert.Equal(new[] { "Source 1", "Scope 1" }, form.blocks.Cast<block>().Select(b => b.blockName));
            Line l = (Line)form.Lines[0];
            Assert.Same(form.blocks[0], l.outputBlock);
            Assert.Same(form.blocks[1], l.inputBlock);
            Assert.Contains(l.mark1, form.image.Controls.Cast<Control>());
            Assert.Contains(form.blocks[0], ((Sensor)l.inputBlock.sensors[0]).ConnectedWith.Cast<object>());
            Assert.Equal(Color.Green, l.mark2.color);
        }

        [Fact]
        public void DraggingALinesEndMarkMovesIt() {
            SourceToScope();
            MarkControl end = ((Line)form.Lines[0]).mark2;
            Point was = end.Location;
            Harness.Drag(end, new Point(2, 2), new Size(20, 10));
            Assert.Equal(was + new Size(20, 10), end.Location);
        }

        [Fact]
        public void DeletingALineFromItsMenuFreesTheSensors() {
            SourceToScope();
            Line l = (Line)form.Lines[0];
            form.image.Controls.Add(l.mark1);
            // ContextMenu.Show is modal under Mono, so the menu's source is set as a right click on the mark sets it
            typeof(ContextMenu).GetField("src_control", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form.linecmenu, l.mark1);
            form.Delete.PerformClick();
            Assert.Empty(form.Lines);
            Assert.True(l.mark1.IsDisposed);
            Assert.All(form.blocks.Cast<block>().SelectMany(b => b.sensors.Cast<Sensor>()), s => Assert.Equal(Color.Red, s.color));
        }

        [Fact]
        public void LineStyleMenuRedrawsTheLines() {
            block a = form.addBlock(typeof(source), new Point(20, 20), 0);
            block b = form.addBlock(typeof(scope), new Point(200, 120), 0);
            Harness.Connect(form, a, b);
            ToolStripMenuItem lines = (ToolStripMenuItem)form.image.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == "Lines");
            Line l = (Line)form.Lines[0];
            Point corner = new Point(l.mark1.Center.X + (l.mark2.Center.X - l.mark1.Center.X) / 2, l.mark1.Center.Y);

            lines.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "Manhatan").PerformClick();
            Assert.True(Properties.Settings.Default.ManhatanLines);
            Assert.Equal(Color.Black.ToArgb(), ((Bitmap)form.image.Image).GetPixel(corner.X, corner.Y).ToArgb());

            lines.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "Eucleidian").PerformClick();
            Assert.False(Properties.Settings.Default.ManhatanLines);
            Assert.NotEqual(Color.Black.ToArgb(), ((Bitmap)form.image.Image).GetPixel(corner.X, corner.Y).ToArgb());
        }
    }
}
