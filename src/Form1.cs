/*
 * The main window: the canvas of the data-flow diagram with its toolbox of blocks, the log, the
 * block and data-table trees, and the File and Edit menus that create, open, save, print, undo,
 * copy, paste, delete, check and run the diagram.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Prediktor1.Classes;

namespace Prediktor1 {
    /// <summary>
    /// Main window of the diagram editor. It extends EditorForm with eleven toolbox block types and
    /// File and Edit menus whose handlers work on the inherited blocks and Lines lists. Each block
    /// placed through addBlock goes through placeBlock, which first pushes a snapshot onto History;
    /// Undo compares the current lists against those snapshots. Running empties every scope and
    /// then starts each source block. Opening clears the diagram through the New handler before
    /// deserializing, and saving writes the two lists in the order openProject reads them back.
    /// </summary>
    public class Form1 : EditorForm {

        protected ToolStripMenuItem runToolStripMenuItem = new ToolStripMenuItem("Run");
        protected ToolStripMenuItem copyToolStripMenuItem = new ToolStripMenuItem("Copy");
        protected ToolStripMenuItem pasteEditToolStripMenuItem = new ToolStripMenuItem("Paste");

        /// <summary>
        /// Types and names are paired by index, so the nth name labels the button that places the
        /// nth type, and names needs at least as many entries as types.
        /// </summary>
        public Form1()
            : base(new Type[] { typeof(source), typeof(scope), typeof(textFile), typeof(alt), typeof(avr), typeof(split), typeof(delColumn), typeof(normalize), typeof(DeleteFirst), typeof(DeleteLast), typeof(neuralNet) },
                   new string[] { "Source", "Scope", "Text file", "Alternate", "Average", "Split", "Remove columns", "Normalize", "Delete first", "Delete last", "Neural network" }) {
            this.Text = "Prediktor";

            ToolStripMenuItem file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("New", null, newToolStripMenuItem_Click);
            file.DropDownItems.Add("Open...", null, openToolStripMenuItem_Click);
            file.DropDownItems.Add("Save...", null, saveProjectToolStripMenuItem_Click);
            file.DropDownItems.Add("Save image...", null, saveToolStripMenuItem_Click);
            file.DropDownItems.Add("Print...", null, printToolStripMenuItem_Click);
            file.DropDownItems.Add("Exit", null, delegate { this.Close(); });
            ToolStripMenuItem edit = new ToolStripMenuItem("Edit");
            edit.DropDownItems.Add("Undo", null, undoToolStripMenuItem_Click);
            copyToolStripMenuItem.Click += copyToolStripMenuItem_Click;
            pasteEditToolStripMenuItem.Click += pasteToolStripMenuItem_Click;
            edit.DropDownItems.Add(copyToolStripMenuItem);
            edit.DropDownItems.Add(pasteEditToolStripMenuItem);
            edit.DropDownItems.Add("Delete", null, deleteToolStripMenuItem_Click);
            edit.DropDownItems.Add("Check", null, checkToolStripMenuItem_Click);
            runToolStripMenuItem.Click += runToolStripMenuItem_Click;
            edit.DropDownItems.Add(runToolStripMenuItem);
            menuStrip1.Items.AddRange(new ToolStripItem[] { file, edit });
            enableRun(false);
            enableCopying = false;
            enablePasting = false;

            // Called last, after the menus are built, because layOut also sets the splitter
            // distances and redraws the canvas.
            layOut(splitContainer1);
        }

        public override void enableRun(bool b) {
            runToolStripMenuItem.Enabled = b;
        }

        public override bool enableCopying {
            set { copyToolStripMenuItem.Enabled = value; }
        }

        public override bool enablePasting {
            // Both paste items, this Edit menu one and the inherited pasteToolStripMenuItem, are
            // switched by one assignment, so they are enabled and disabled together.
            set { pasteEditToolStripMenuItem.Enabled = pasteToolStripMenuItem.Enabled = value; }
        }

        protected override void dropBlock(Type type, Point location) {
            addBlock(type, location, 0);
        }

        /// <summary>
        /// Puts a new block of the given type on the canvas through its editor constructor, with a
        /// new number when blockNo is 0.
        /// </summary>
        public block addBlock(Type type, Point location, int blockNo) {
            // Split and neural network blocks get a 60 by 60 box and every other type gets 60 by
            // 40; a scope dropped at (100, 50) covers 100..160 by 50..90.
            Size size = (type == typeof(split) || type == typeof(neuralNet)) ? new Size(60, 60) : new Size(60, 40);
            return placeBlock(type, location, size, blockNo);
        }

        private void runToolStripMenuItem_Click(object sender, EventArgs e) {
            // Scopes are emptied first so their plots show only this run's data.
            foreach (block b in blocks) {
                if (b is scope) {
                    ((scope)b).clear();
                }
            }
            bool ok = true;
            // Only source blocks are started here, and the loop walks a copy so the blocks list
            // can change while a source runs.
            foreach (block b in new ArrayList(blocks)) {
                if (b is source) {
                    // run is called before the &&, so every source runs even after one fails; for
                    // results true, false, true, all three run and ok ends false.
                    ok = b.run() && ok;
                }
            }
            toolStripStatusLabel1.Text = ok ? "Run finished" : "Run failed";
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e) {
            // Only the first selected block in the list is acted on, here and in Delete, even when
            // several are selected.
            foreach (block b in blocks) {
                if (b.selected) {
                    b.copy();
                    break;
                }
            }
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e) {
            foreach (block b in blocks) {
                if (b.selected) {
                    b.deleteBlock();
                    break;
                }
            }
        }

        /// <summary>
        /// Pops snapshots until one differs from the diagram, then removes the blocks and lines
        /// added since it and puts back, as new blocks of the same type and number, the blocks
        /// deleted since it.
        /// </summary>
        private void undoToolStripMenuItem_Click(object sender, EventArgs e) {
            // Snapshots that match the current diagram are popped and dropped, so one Undo reaches
            // the latest snapshot that differs, or empties the stack.
            while (History.Count > 0) {
                object[] state = History.Pop();
                ArrayList oldBlocks = (ArrayList)state[0];
                ArrayList oldLines = (ArrayList)state[1];
                bool changed = false;
                // Walks copies of Lines and blocks so both lists can shrink during the loops.
                foreach (Line l in new ArrayList(Lines)) {
                    if (!oldLines.Contains(l)) {
                        removeLine(l);
                        changed = true;
                    }
                }
                foreach (block b in new ArrayList(blocks)) {
                    if (!oldBlocks.Contains(b)) {
                        b.destroy();
                        blocks.Remove(b);
                        changed = true;
                    }
                }
                foreach (block b in oldBlocks) {
                    if (!blocks.Contains(b)) {
                        addBlock(b.GetType(), b.Location, b.blockNr);
                        // addBlock pushed a new snapshot through placeBlock; popping it keeps the
                        // restore itself from becoming an undo step.
                        History.Pop();
                        changed = true;
                    }
                }
                // Stops at the first snapshot that changed something.
                if (changed) {
                    break;
                }
            }
            Redraw();
            refreshTreeView();
            check();
        }

        private void newToolStripMenuItem_Click(object sender, EventArgs e) {
            // Blocks are destroyed from a copy of the list, then the lists, canvas controls and
            // undo stack are emptied and the editing state is reset.
            foreach (block b in new ArrayList(blocks)) {
                b.destroy();
            }
            blocks.Clear();
            Lines.Clear();
            image.Controls.Clear();
            History.Clear();
            inbox = null;
            enablePasting = enableCopying = false;
            drawLine = false;
            docName = "";
            Redraw();
            refreshTreeView();
            check();
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e) {
            OpenFileDialog o = new OpenFileDialog();
            o.Filter = "Projects (*.nsp)|*.nsp";
            if (o.ShowDialog() == DialogResult.OK) {
                openProject(o.FileName);
            }
        }

        /// <summary>
        /// The blocks' loading constructors put themselves on this form, handed to them in the
        /// streaming context; the lines' marks go back on the canvas here.
        /// </summary>
        public void openProject(string path) {
            // Clearing first keeps the loaded blocks and lines from joining the old ones; a failed
            // load does not bring the old diagram back.
            newToolStripMenuItem_Click(this, EventArgs.Empty);
            try {
                // Index 1 is the line list, matching the order saveProject writes.
                ArrayList list = BinaryDeserialize(path, this);
                Lines = (ArrayList)list[1];
                foreach (Line l in Lines) {
                    // Both marks of each line get the canvas drag handlers and go to the front of
                    // the canvas's controls so they stay grabbable.
                    foreach (MarkControl m in new MarkControl[] { l.mark1, l.mark2 }) {
                        m.MouseUp += new MouseEventHandler(Mark_MouseUp);
                        m.MouseDown += new MouseEventHandler(Mark_MouseDown);
                        m.MouseMove += new MouseEventHandler(Mark_MouseMove);
                        image.Controls.Add(m);
                        m.BringToFront();
                    }
                }
                docName = path;
            }
            catch (Exception ex) {
                MessageBox.Show("Cannot open " + path + ": " + ex.Message);
            }
            Redraw();
            check();
        }

        private void saveProjectToolStripMenuItem_Click(object sender, EventArgs e) {
            // saveFile starts in the working directory; an empty path from it means nothing is
            // saved.
            string path = saveFile(Environment.CurrentDirectory);
            if (path != string.Empty) {
                saveProject(path);
            }
        }

        public void saveProject(string path) {
            BinarySerialize(new ArrayList { blocks, Lines }, path);
            docName = path;
        }

        private void printToolStripMenuItem_Click(object sender, EventArgs e) {
            // The whole canvas control is captured into bmpDestination before the dialog opens,
            // not only the part visible in the scrolling panel.
            bmpDestination = new Bitmap(image.Width, image.Height);
            image.DrawToBitmap(bmpDestination, new Rectangle(0, 0, image.Width, image.Height));
            PrintDocument doc = new PrintDocument();
            doc.PrintPage += new PrintPageEventHandler(Doc_PrintPage);
            PrintDialog dialog = new PrintDialog();
            dialog.Document = doc;
            try {
                if (dialog.ShowDialog() == DialogResult.OK) {
                    doc.Print();
                }
            }
            catch (Exception ex) {
                MessageBox.Show("Cannot print: " + ex.Message);
            }
        }
    }
}
