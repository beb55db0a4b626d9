/*
 * The layout that the main window and the neural network editor share: a menu strip, a toolbox
 * whose buttons are dragged onto the scrollable canvas, the log below the canvas, the block and
 * data-table trees beside it and a status strip.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Prediktor1.Classes {
    public class EditorForm : DDForm {

        protected Panel panel1 = new Panel();
        protected TreeView treeView1 = new TreeView();
        protected MenuStrip menuStrip1 = new MenuStrip();
        protected ToolStrip toolStrip1 = new ToolStrip();
        protected StatusStrip statusStrip1 = new StatusStrip();
        protected SplitContainer splitContainer1 = new SplitContainer();
        protected SplitContainer splitContainer2 = new SplitContainer();
        protected SplitContainer splitContainer3 = new SplitContainer();

        /// <summary>
        /// Builds the toolbox, one button a block type, and the canvas, log and trees inside
        /// splitContainer1.
        /// </summary>
        protected EditorForm(Type[] types, string[] names) {
            this.Size = new Size(1000, 700);
            this.Lines = new ArrayList();
            this.History = new history();

            //toolbox: drag a button onto the canvas
            for (int i = 0; i < types.Length; i++) {
                ToolStripButton button = new ToolStripButton(names[i]);
                button.Tag = types[i];
                button.MouseDown += toolboxButton_MouseDown;
                toolStrip1.Items.Add(button);
            }
            this.image.DragDrop += new DragEventHandler(image_DragDrop);

            statusStrip1.Items.Add(toolStripStatusLabel1);

            this.image.Location = new Point(0, 0);
            this.image.Size = new Size(1000, 800);
            this.bmpBack = new Bitmap(this.image.Width, this.image.Height);
            Graphics.FromImage(this.bmpBack).Clear(FillColor);
            this.panel1.AutoScroll = true;
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Controls.Add(this.image);
            this.myImages.Images.Add(new Bitmap(this.image.Width, this.image.Height));
            this.treeView1.Dock = DockStyle.Fill;

            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.Orientation = Orientation.Vertical;
            splitContainer2.Dock = DockStyle.Fill;
            splitContainer2.Orientation = Orientation.Horizontal;
            splitContainer3.Dock = DockStyle.Fill;
            splitContainer3.Orientation = Orientation.Horizontal;
            splitContainer2.Panel1.Controls.Add(panel1);
            splitContainer2.Panel2.Controls.Add(tbLog);
            splitContainer3.Panel1.Controls.Add(treeView2);
            splitContainer3.Panel2.Controls.Add(treeView1);
            splitContainer1.Panel1.Controls.Add(splitContainer2);
            splitContainer1.Panel2.Controls.Add(splitContainer3);
        }

        /// <summary>
        /// Puts content (splitContainer1 or what holds it) under the menu and toolbox.
        /// </summary>
        protected void layOut(Control content) {
            this.Controls.Add(content);
            this.Controls.Add(toolStrip1);
            this.Controls.Add(statusStrip1);
            this.Controls.Add(menuStrip1);
            this.MainMenuStrip = menuStrip1;

            splitContainer1.SplitterDistance = 760;
            splitContainer2.SplitterDistance = 480;
            Redraw();
        }

        public override TreeView getTree() { return treeView1; }

        /// <summary>
        /// Puts a new block of the given type on the canvas through its editor constructor, with a
        /// new number when blockNo is 0, and routes its sensor clicks to this form.
        /// </summary>
        protected block placeBlock(Type type, Point location, Size size, int blockNo) {
            History.Push(new object[] { new ArrayList(blocks), new ArrayList(Lines) });
            if (blockNo == 0) {
                blockNo = getNewId((block)Activator.CreateInstance(type));
            }
            block b = (block)Activator.CreateInstance(type, new object[] { new int[] { 1 }, size, location, blockNo, this });
            b.SensorClick += new block.ClickHandler(b_SensorClick);
            tt.SetToolTip(b, b.blockName);
            blocks.Add(b);
            b.selectActive(b);
            refreshTreeView();
            check();
            return b;
        }

        /// <summary>
        /// Puts a block of the given type where a toolbox button is dropped.
        /// </summary>
        protected virtual void dropBlock(Type type, Point location) { }

        private void toolboxButton_MouseDown(object sender, MouseEventArgs e) {
            sourceDragDrop = (ToolStripButton)sender;
            toolStrip1.DoDragDrop(new block(), DragDropEffects.Copy);
        }

        private void image_DragDrop(object sender, DragEventArgs e) {
            if (sourceDragDrop != null) {
                dropBlock((Type)sourceDragDrop.Tag, image.PointToClient(new Point(e.X, e.Y)));
            }
        }
    }
}
