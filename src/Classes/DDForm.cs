/*
 * Base form for a block-diagram editor: blocks and line-end markers (MarkControl) sit as child
 * controls on a PictureBox canvas, and connection lines are painted into the canvas picture. A
 * line starts when b_SensorClick sees an unconnected output sensor, follows the mouse through
 * iMouseMove, and is stored in Lines once an input sensor of another connectable block is clicked.
 * Redraw rebuilds the picture from bmpBack and then paints every line, so any change to Lines,
 * marks or the matrix setting needs a Redraw to show. check validates the diagram, writes its
 * findings into tbLog and calls enableRun, which subclasses override along with getTree,
 * enableCopying and enablePasting. Lines and History are not created here and must be set before
 * the handlers that walk them run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.IO;
using Prediktor1.Classes;
using ZedGraph;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing.Printing;

namespace Prediktor1.Classes {
    /// <summary>
    /// Subclasses supply the tree, run and copy/paste hooks; everything else here works on the
    /// shared canvas, block list and line list.
    /// </summary>
    public class DDForm : Form {

        /// <summary>
        /// The canvas: blocks and marks are its child controls, and its Image is replaced on every
        /// Redraw.
        /// </summary>
        public PictureBox image = new PictureBox();
        /// <summary>
        /// check() clears this box and writes its error or ready report into it.
        /// </summary>
        public RichTextBox tbLog = new RichTextBox();
        /// <summary>
        /// Filled by refreshTreeView only while it is visible; collapsing is cancelled so block
        /// nodes stay open.
        /// </summary>
        public TreeView treeView2 = new TreeView();
        /// <summary>
        /// Receives two-element snapshots (copy of blocks, copy of Lines) before a block is deleted
        /// or a line is connected.
        /// </summary>
        public history History;
        /// <summary>
        /// Tree handlers find blocks by comparing blockName with node text, so every block with a
        /// matching name is acted on.
        /// </summary>
        public ArrayList blocks = new ArrayList();
        /// <summary>
        /// Canvas position of the output sensor where the pending line starts: the sensor's
        /// location shifted by its block's Left and Top.
        /// </summary>
        protected Point sensorLoc = new Point();
        /// <summary>
        /// In matrix mode slot 0 carries the canvas picture.
        /// </summary>
        public ImageList myImages = new ImageList();
        /// <summary>
        /// Background of the canvas when matrix mode is off, and of saved pictures when it is on.
        /// </summary>
        public Color FillColor = Color.White;
        /// <summary>
        /// ClearLineGraph empties its curve list.
        /// </summary>
        private GraphPane m_graphPane;

        /// <summary>
        /// True only while a mark of a placed line is held with the left button; Mark_MouseMove
        /// moves marks only then.
        /// </summary>
        protected bool isSelected;
        /// <summary>
        /// Canvas point where contextMenu1 opened; the block Delete and Copy items act on every
        /// block whose bounds contain it.
        /// </summary>
        protected Point tmpPoint = new Point();

        /// <summary>
        /// Placed connections; Redraw paints each, removeLine takes one out and disposes its marks.
        /// </summary>
        public ArrayList Lines;

        /// <summary>
        /// Background cloned into image.Image on each Redraw: transparent in matrix mode so the
        /// tiled grid shows, otherwise filled with FillColor.
        /// </summary>
        public Bitmap bmpBack;
        /// <summary>
        /// Title printed above the picture by Doc_PrintPage.
        /// </summary>
        protected string docName = "";

        /// <summary>
        /// Mouse position inside a mark when it was pressed; Mark_MouseMove subtracts it so the
        /// grabbed point stays under the cursor.
        /// </summary>
        protected int _X;
        protected int _Y;

        /// <summary>
        /// Block and output sensor the pending line starts from; set when drawing starts and read
        /// when it finishes.
        /// </summary>
        protected block outBlock;
        protected Sensor outSens;

        /// <summary>
        /// The line being drawn; iMouseMove points it at the pending marks and Redraw paints it
        /// only while drawLine is true.
        /// </summary>
        protected Line tmpLine = new Line();
        /// <summary>
        /// True from a click on an unconnected output sensor until the line is finished or
        /// cancelled.
        /// </summary>
        public bool drawLine = false;
        /// <summary>
        /// Last Line built by b_SensorClick or getLineByMark.
        /// </summary>
        protected Line line;
        /// <summary>
        /// Pending line's endpoints: mark1 sits on the output sensor, mark2 follows the mouse until
        /// it snaps to an input sensor.
        /// </summary>
        protected MarkControl mark1;
        protected MarkControl mark2;

        /// <summary>
        /// Rubber-band selection runs from iMouseDown on the canvas to iMouseUp, starting at
        /// startPos.
        /// </summary>
        protected bool isDragging;
        protected Point startPos;
        public ToolTip tt = new ToolTip();
        /// <summary>
        /// Delete_Click casts the control this menu was opened on to MarkControl, so it belongs on
        /// line marks.
        /// </summary>
        public ContextMenu linecmenu = new ContextMenu();
        /// <summary>
        /// Block menu; its Popup handler records tmpPoint before any item is clicked.
        /// </summary>
        public ContextMenu contextMenu1 = new ContextMenu();
        protected MenuItem menuItem1 = new MenuItem();
        protected MenuItem menuItem2 = new MenuItem();
        protected MenuItem menuItem3 = new MenuItem();
        public MenuItem Delete = new MenuItem();

        /// <summary>
        /// Picture built by the Save image item; Doc_PrintPage prints it, so it must have been
        /// built first.
        /// </summary>
        protected Bitmap bmpDestination;
        protected bool enablePaste;
        protected bool enableCopy;
        /// <summary>
        /// Block whose paste() the Paste item calls; it must be set before Paste is enabled.
        /// </summary>
        public block inbox;

        /// <summary>
        /// Shows the mouse position on the canvas as it moves.
        /// </summary>
        public ToolStripStatusLabel toolStripStatusLabel1 = new ToolStripStatusLabel();
        public ToolStripButton sourceDragDrop;

        /// <summary>
        /// Right-click menu of the canvas, attached in the constructor.
        /// </summary>
        protected ContextMenuStrip contextMenuStrip2 = new ContextMenuStrip();
        protected ToolStripMenuItem propertiesToolStripMenuItem = new ToolStripMenuItem();
        protected ToolStripMenuItem pasteToolStripMenuItem = new ToolStripMenuItem();
        protected ToolStripMenuItem linesToolStripMenuItem = new ToolStripMenuItem();
        protected ToolStripMenuItem checkToolStripMenuItem = new ToolStripMenuItem();
        protected ToolStripMenuItem enlargeToolStripMenuItem = new ToolStripMenuItem();
        protected ToolStripMenuItem matrixToolStripMenuItem = new ToolStripMenuItem();

        protected ToolStripMenuItem manhatanToolStripMenuItem = new ToolStripMenuItem();
        protected ToolStripMenuItem eucleidianToolStripMenuItem = new ToolStripMenuItem();

        protected ToolStripMenuItem colorToolStripMenuItem = new ToolStripMenuItem();
        protected ToolStripMenuItem saveToolStripMenuItem = new ToolStripMenuItem();

        /// <summary>
        /// Builds the menus and wires the canvas, tree and menu events; tbLog and treeView2 fill
        /// their containers.
        /// </summary>
        public DDForm() {
            //contexmenu for lines
            this.linecmenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.Delete});

            this.Delete.Index = 0;
            this.Delete.Text = "Delete";
            this.Delete.Click += new System.EventHandler(this.Delete_Click);
            // 
            // ContextMenu Events
            //
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { menuItem2, menuItem3, menuItem1});
            // Popup fires before an item's Click, so tmpPoint is current when Delete or Copy runs.
            this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
            this.menuItem2.Index = 0;
            this.menuItem2.Text = "Delete";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            this.menuItem3.Index = 1;
            this.menuItem3.Text = "Copy";
            menuItem3.Click += new EventHandler(menuItem3_Click);
            this.menuItem1.Index = 2;
            this.menuItem1.Text = "Properties";
            // The handler refreshes only when the form itself is visible, and refreshTreeView then
            // does nothing unless treeView2 is visible.
            this.treeView2.VisibleChanged += new EventHandler(treeView2_VisibleChanged);

            // Canvas menu order: Lines, Paste, Check, Enlarge canvas, Save image, Matrix.
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.linesToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.checkToolStripMenuItem,
            this.enlargeToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.matrixToolStripMenuItem});
                    this.contextMenuStrip2.Name = "contextMenuStrip2";
                    this.contextMenuStrip2.Size = new System.Drawing.Size(159, 158);
                    // 
                    // propertiesToolStripMenuItem
                    // 
                    this.propertiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.colorToolStripMenuItem});
                    this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
                    this.propertiesToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
                    this.propertiesToolStripMenuItem.Text = "Properties";
                    // 
                    // pasteToolStripMenuItem
                    // 
                    this.pasteToolStripMenuItem.Enabled = false;
                    this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
                    this.pasteToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
                    this.pasteToolStripMenuItem.Text = "Paste";
                    this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
                    // 
                    // linesToolStripMenuItem
                    // 
                    this.linesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.manhatanToolStripMenuItem,
            this.eucleidianToolStripMenuItem});
                    this.linesToolStripMenuItem.Name = "linesToolStripMenuItem";
                    this.linesToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
                    this.linesToolStripMenuItem.Text = "Lines";
                    // 
                    // manhatanToolStripMenuItem
                    // 
                    this.manhatanToolStripMenuItem.Name = "manhatanToolStripMenuItem";
                    this.manhatanToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
                    this.manhatanToolStripMenuItem.Text = "Manhatan";
                    this.manhatanToolStripMenuItem.Click += new System.EventHandler(this.manhatanToolStripMenuItem_Click);
                    // 
                    // checkToolStripMenuItem
                    // 
                    this.checkToolStripMenuItem.Name = "checkToolStripMenuItem";
                    this.checkToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
                    this.checkToolStripMenuItem.Text = "Check";
                    this.checkToolStripMenuItem.Click += new System.EventHandler(this.checkToolStripMenuItem_Click);
                    // 
                    // eucleidianToolStripMenuItem
                    // 
                    this.eucleidianToolStripMenuItem.Name = "eucleidianToolStripMenuItem";
                    this.eucleidianToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
                    this.eucleidianToolStripMenuItem.Text = "Eucleidian";
                    this.eucleidianToolStripMenuItem.Click += new System.EventHandler(this.eucleidianToolStripMenuItem_Click);
                    // 
                    // enlargeToolStripMenuItem
                    // 
                    this.enlargeToolStripMenuItem.Name = "enlargeToolStripMenuItem";
                    this.enlargeToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
                    this.enlargeToolStripMenuItem.Text = "Enlarge canvas";
                    this.enlargeToolStripMenuItem.Click += new System.EventHandler(this.enlargeToolStripMenuItem_Click);
                    // 
                    // saveToolStripMenuItem
                    // 
                    this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
                    this.saveToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
                    this.saveToolStripMenuItem.Text = "Save image";
                    this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
                    // 
                    // matrixToolStripMenuItem
                    // 
                    this.matrixToolStripMenuItem.Name = "matrixToolStripMenuItem";
                    this.matrixToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
                    this.matrixToolStripMenuItem.Text = "Matrix";
                    this.matrixToolStripMenuItem.Click += new System.EventHandler(this.matrixToolStripMenuItem_Click);
                    // 
                    // colorToolStripMenuItem
                    // 
                    this.colorToolStripMenuItem.Name = "colorToolStripMenuItem";
                    this.colorToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
                    this.colorToolStripMenuItem.Text = "Color";

            // Right-clicking empty canvas opens contextMenuStrip2.
            this.image.ContextMenuStrip = this.contextMenuStrip2;

            this.tbLog.Dock = System.Windows.Forms.DockStyle.Fill;
            // iDragEnter accepts only drag data holding a block.
            this.image.AllowDrop = true;
            this.image.MouseMove += new System.Windows.Forms.MouseEventHandler(this.iMouseMove);
            this.image.MouseDown += new System.Windows.Forms.MouseEventHandler(this.iMouseDown);
            this.image.MouseUp += new System.Windows.Forms.MouseEventHandler(this.iMouseUp);
            this.image.DragEnter += new System.Windows.Forms.DragEventHandler(this.iDragEnter);
            // The grid is tiled behind the canvas picture; it shows through only where the picture
            // is transparent, as in matrix mode.
            this.image.BackgroundImage = global::Prediktor1.Properties.Resources.raster;
            this.image.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Tile;
            // 
            // treeView2
            // 
            this.treeView2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView2.Location = new System.Drawing.Point(3, 3);
            this.treeView2.Name = "treeView2";
            this.treeView2.Size = new System.Drawing.Size(186, 409);
            this.treeView2.TabIndex = 0;
            this.treeView2.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView2_NodeMouseClick);
            this.treeView2.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView2_NodeMouseDoubleClick);
            // Cancelling every collapse keeps all nodes expanded.
            this.treeView2.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView2_BeforeCollapse);
        }

        private void treeView2_BeforeCollapse(Object sender, TreeViewCancelEventArgs e) {
            //set nonCollapsable
            e.Cancel = true;
        }

        /// <summary>
        /// Returns the chosen path, or null when the dialog is not confirmed, which
        /// saveToolStripMenuItem_Click treats as cancel.
        /// </summary>
        private string SelectFile(string initialDirectory, string filter) {
            SaveFileDialog fd = new SaveFileDialog();
            fd.Filter = filter;
            fd.InitialDirectory = initialDirectory;
            fd.OverwritePrompt = true;
            fd.DefaultExt = ".bmp";
            fd.AddExtension = true;
            fd.Title = "Save image";

            if (fd.ShowDialog() != DialogResult.OK) {
                return null;
            }

            return fd.FileName;
        }

        /// <summary>
        /// Opens the form of every block named like the node; detail nodes such as "X: 10" normally
        /// match no block.
        /// </summary>
        private void treeView2_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e) {
            foreach (block b in blocks) {
                if (b.blockName == e.Node.Text) {
                    b.openForm();
                }
            }
        }

        private void treeView2_VisibleChanged(object sender, EventArgs e) {
            if (this.Visible) {
                refreshTreeView();
            }
        }

        /// <summary>
        /// getLineByMark finds the placed line that owns the clicked mark; the point is used only
        /// when the mark belongs to none. After removal the diagram is rechecked, and a pending
        /// line is cancelled by sending this form to Mark_MouseDown, which disposes and replaces
        /// mark1 and mark2. Any exception is swallowed.
        /// </summary>
        public void Delete_Click(object sender, EventArgs e) {
            try {
                removeLine(getLineByMark((MarkControl)linecmenu.SourceControl, new Point(100, 100)));
                linecmenu.SourceControl.Dispose();
                check();
                if (drawLine) { Mark_MouseDown(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)); }
                Redraw();
            }
            catch { }
        }

        /// <summary>
        /// First every sensor holding either mark lets its block clear both marks, and a sensor
        /// left with no connections turns red. Then each sensor of the input block drops the output
        /// block from ConnectedWith, and the reverse, so every sensor link between these two blocks
        /// goes, not only this line's. Finally the line leaves Lines and both marks are disposed.
        /// </summary>
        public void removeLine(Line l) {
                foreach (block b in blocks) {
                    foreach (Sensor s in b.sensors) {
                        if (s.connections.Contains(l.mark1) || s.connections.Contains(l.mark2)) {
                            b.clearMarks(l.mark1, l.mark2);

                            // Red marks a sensor with nothing attached; b_SensorClick turns
                            // connected sensors green.
                            if (s.connections.Count == 0) {
                                s.color = Color.Red;
                            }
                        }
                    }
                }

                foreach (Sensor s in l.inputBlock.sensors) {
                    if (s.ConnectedWith.Contains(l.outputBlock)) { s.ConnectedWith.Remove(l.outputBlock); }
                }
                foreach (Sensor s in l.outputBlock.sensors) {
                    if (s.ConnectedWith.Contains(l.inputBlock)) { s.ConnectedWith.Remove(l.inputBlock); }
                }

                Lines.Remove(l);
                l.mark1.Dispose();
                l.mark2.Dispose();
        }

        /// <summary>
        /// Copies every block whose bounds contain the point where the menu opened.
        /// </summary>
        protected void menuItem3_Click(object sender, EventArgs e) {
            foreach (block bl in blocks) {
                if (bl.getPos.Contains(tmpPoint)) {
                    bl.copy();
                }
            }
        }

        /// <summary>
        /// selectActive marks the block; the tree is then rebuilt so its "Selected" node and
        /// highlighted node follow.
        /// </summary>
        protected void treeView2_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e) {
            foreach (block b in blocks) {
                if (b.blockName == e.Node.Text) {
                    b.selectActive(b);
                }
            }

            refreshTreeView();
        }

        /// <summary>
        /// Returns null here, so refrshTreeViewDatatables throws inside its try and leaves no tree,
        /// unless a subclass returns one.
        /// </summary>
        public virtual TreeView getTree() { return null; }

        /// <summary>
        /// Builds a "DataTables" root with one node per block, each holding a "DataTable" child;
        /// the node of a selected block becomes the tree's selection.
        /// </summary>
        public void refrshTreeViewDatatables() {
            try {
                TreeView tree = getTree();
                tree.Nodes.Clear();

                TreeNode dataTablesNode = new TreeNode("DataTables");

                foreach (block b in blocks) {
                    TreeNode t = new TreeNode(b.blockName);

                    t.Nodes.Add("DataTable");
                    t.Expand();
                    if (b.selected) {
                        tree.SelectedNode = t;
                    }
                    dataTablesNode.Nodes.Add(t);
                }
                tree.Nodes.Add(dataTablesNode);
                dataTablesNode.Expand();
            }catch { }
        }

        /// <summary>
        /// Without matrix mode the saved picture starts as a copy of the canvas picture, lines
        /// included; with it, a fresh bitmap filled with FillColor, on which only blocks and
        /// sensors are painted. A cancelled dialog saves nothing.
        /// </summary>
        public void saveToolStripMenuItem_Click(object sender, EventArgs e) {
            string fileName = SelectFile(Environment.CurrentDirectory, "Bitmap (*.bmp)|*.bmp|JPEG  (*.jpg)|*.jpg");

            if (fileName != null) {
                if (!matrixToolStripMenuItem.Checked) {
                    bmpDestination = new Bitmap(image.Image);
                }
                else {
                    // The filled background is the saved picture's own; the canvas keeps its grid.
                    bmpDestination = new Bitmap(image.Width, image.Height);
                    Graphics.FromImage(bmpDestination).Clear(FillColor);
                }

                using (Graphics g = Graphics.FromImage(bmpDestination)) {
                    try {
                        // Every child other than a MarkControl is cast to block; its background
                        // image is drawn at its bounds and each sensor as a filled rectangle in
                        // its color, offset by the block's location: a block at (40,60) with a
                        // sensor at (0,10) fills from (40,70). A failed cast or save lands in the
                        // catch and shows a message.
                        foreach (Control b in image.Controls) {
                            if (b.GetType().ToString() != typeof(MarkControl).ToString()) {

                                g.DrawImage(((block)b).BackgroundImage, ((block)b).Location.X, ((block)b).Location.Y, ((block)b).Size.Width, ((block)b).Size.Height);
                                foreach (Sensor s in ((block)b).sensors) {
                                    Point loc = Point.Add(((block)b).Location, new Size(s.Location.X, s.Location.Y));
                                    g.FillRectangle(new SolidBrush(s.color), loc.X, loc.Y, s.size.Width, s.size.Height);
                                }
                            }
                        }
                        g.Dispose();

                        // The extension must be exactly ".bmp" or ".jpg"; any other, including
                        // upper case, writes no file.
                        switch (new FileInfo(fileName).Extension) {
                            case ".bmp":
                                this.bmpDestination.Save(fileName, System.Drawing.Imaging.ImageFormat.Bmp);
                                break;
                            case ".jpg":
                                this.bmpDestination.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                                break;
                        }
                    }
                    catch (Exception ex) {
                        MessageBox.Show("Cannot save the image: " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Doubles both sides while each is below 2000: 800x600 becomes 1600x1200, then 3200x2400,
        /// after which it stops. bmpBack is rebuilt at the new size in the current mode, the
        /// parent, which must be a Panel, takes the new size, and Redraw repaints the lines.
        /// </summary>
        public void enlargeToolStripMenuItem_Click(object sender, EventArgs e) {
            if (this.image.Width < 2000 && this.image.Height < 2000) {
                this.image.Size = new Size(this.image.Size.Width * 2, this.image.Size.Height * 2);
                if (matrixToolStripMenuItem.Checked) {
                    myImages.TransparentColor = Color.Transparent;
                    bmpBack = new Bitmap(image.Width, image.Height);
                    Graphics.FromImage(bmpBack).Clear(Color.Transparent);
                    image.Image = (Bitmap)bmpBack.Clone();
                    myImages.Images[0] = image.Image;
                    this.image.Image = this.myImages.Images[0];
                }
                else {
                    image.Image = new Bitmap(image.Width, image.Height);
                    bmpBack = new Bitmap(image.Width, image.Height);
                    Graphics.FromImage(bmpBack).Clear(FillColor);
                    image.Image = (Bitmap)bmpBack.Clone();
                }
                ((Panel)this.image.Parent).Size = this.image.Size;
                Redraw();
            }
        }

        /// <summary>
        /// Runs the diagram validation on demand.
        /// </summary>
        protected void checkToolStripMenuItem_Click(object sender, EventArgs e) {
            this.check();
        }

        /// <summary>
        /// inbox must be set, or this throws.
        /// </summary>
        protected void pasteToolStripMenuItem_Click(object sender, EventArgs e) {
            inbox.paste();
        }

        /// <summary>
        /// DrawLine reads this setting, so every line changes style on the Redraw.
        /// </summary>
        protected void manhatanToolStripMenuItem_Click(object sender, EventArgs e) {
            Prediktor1.Properties.Settings.Default.ManhatanLines = true;
            Redraw();
        }

        protected void eucleidianToolStripMenuItem_Click(object sender, EventArgs e) {
            Prediktor1.Properties.Settings.Default.ManhatanLines = false;
            Redraw();
        }

        /// <summary>
        /// Toggles the check mark, then rebuilds bmpBack: transparent when checked so the tiled
        /// grid shows, FillColor when not, which hides the grid. Redraw then puts a clone of it on
        /// the canvas with the lines.
        /// </summary>
        protected void matrixToolStripMenuItem_Click(object sender, EventArgs e) {
            ((ToolStripMenuItem)sender).Checked = !((ToolStripMenuItem)sender).Checked;
            if (((ToolStripMenuItem)sender).Checked) {
                myImages.TransparentColor = Color.Transparent;
                bmpBack = new Bitmap(image.Width, image.Height);
                Graphics.FromImage(bmpBack).Clear(Color.Transparent);
                image.Image = (Bitmap)bmpBack.Clone();
                myImages.Images[0] = image.Image;
                this.image.Image = this.myImages.Images[0];
                myImages.Images[0] = image.Image;
            }
            else {
                bmpBack = new Bitmap(image.Width, image.Height);
                Graphics.FromImage(bmpBack).Clear(FillColor);
                image.Image = (Bitmap)bmpBack.Clone();
            }

            Redraw();
        }

        /// <summary>
        /// The snapshot is pushed before anything changes. Every block containing the menu point is
        /// destroyed, but only the last one found leaves blocks; when none contains it, the
        /// placeholder block is not in the list and Remove does nothing. Copy and paste are
        /// switched off once the list is empty, then the diagram is rechecked and redrawn.
        /// </summary>
        protected void menuItem2_Click(object sender, EventArgs e) {
            try {
                this.History.Push(new object[] { new ArrayList(this.blocks), new ArrayList(this.Lines) });


                block b = new block();
                foreach (block bl in blocks) {
                    if (bl.getPos.Contains(tmpPoint)) {
                        bl.destroy();
                        b = bl;
                    }
                }
                blocks.Remove(b);

                if (blocks.Count == 0) {
                    this.enablePasting = enableCopying = false;
                }

                check();
                Redraw();
                refrshTreeViewDatatables();
                this.Invalidate();
            }
            catch { }
        }

        /// <summary>
        /// Converts the cursor to canvas coordinates for Delete and Copy.
        /// </summary>
        public void contextMenu1_Popup(object sender, EventArgs e) {
            this.tmpPoint = image.PointToClient(MousePosition);
        }

        /// <summary>
        /// Highest blockNr among blocks of the same runtime type, plus one: source blocks numbered
        /// 1 and 3 give 4, none gives 1. Gaps are not reused.
        /// </summary>
        public int getNewId(block b) {
            int maxId = 0;//max id for this type of blocks

            foreach (block b2 in this.blocks) {
                if (b2.GetType().ToString().Equals(b.GetType().ToString()) && b2.blockNr > maxId) {
                    maxId = b2.blockNr;
                }
            }
            return maxId + 1;
        }

        /// <summary>
        /// Presses on the canvas itself start a rubber-band selection and switch copying off until
        /// something is selected again.
        /// </summary>
        public void iMouseDown(object sender, MouseEventArgs e) {
            isDragging = true;
            startPos = image.PointToClient(MousePosition);
            enableCopying = false;
        }

        /// <summary>
        /// Only data holding a block gets the Copy effect; anything else is refused.
        /// </summary>
        public void iDragEnter(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(typeof(block)))
                e.Effect = DragDropEffects.Copy;
            else
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// While a line is pending, mark1 is pinned to the sensor and mark2 to the cursor on every
        /// move, and Redraw paints the pending line.
        /// </summary>
        protected void iMouseMove(object sender, MouseEventArgs e) {
            //if drawing lines enabled
            if (drawLine) {
                mark1.Location = sensorLoc;
                mark1.BringToFront();
                this.image.Controls.Add(mark1);
                mark2.Location = e.Location;
                mark2.BringToFront();
                this.image.Controls.Add(mark2);

                tmpLine.mark1 = mark1;
                tmpLine.mark2 = mark2;

                Redraw();
            }
            this.toolStripStatusLabel1.Text = "X: " + e.X + " Y: " + e.Y;

            //if dragging create rectangle
            if (isDragging) {
                // Redraw restores background and lines first, which wipes the previous rubber band
                // before the new one is drawn.
                Redraw();
                Point curPos = e.Location;
                Rectangle r;
                //inverse the rectangle if mouse move up past starting point
                if (curPos.Y > startPos.Y) {
                    r = new Rectangle(Math.Min(startPos.X, curPos.X), startPos.Y, Math.Abs(curPos.X - startPos.X), curPos.Y - startPos.Y);
                }
                else {
                    r = new Rectangle(Math.Min(curPos.X, startPos.X), curPos.Y, Math.Abs(startPos.X - curPos.X), startPos.Y - curPos.Y);
                }

                Graphics g = Graphics.FromImage(image.Image);
                Pen rectPen = new Pen(Color.Black, 1);
                rectPen.DashStyle = DashStyle.Dash;
                g.DrawRectangle(rectPen, r);
                rectPen.Dispose();

                g.Dispose();
                image.Invalidate();
            }
            this.Invalidate();
        }

        /// <summary>
        /// Two phases. With no line pending, a click on an output sensor with no connection records
        /// outBlock, outSens and sensorLoc, creates fresh marks with drag handlers and sets
        /// drawLine. With a line pending, it finishes only on a sensor of another block that
        /// outBlock can connect with, that is not an output and has no connection yet; other clicks
        /// leave the line pending. Exceptions, such as a null outBlock, are swallowed.
        /// </summary>
        public void b_SensorClick(block b, Sensor sensor) {
            try {
                if (drawLine) {//if mark1 and sensor is not from the same block and sensor == input sensor
                    if (b != outBlock && outBlock.isConnectableWith(b) && sensor.Type != nodeType.output && sensor.ConnectedWith.Count < 1) {
                        // Snapshot taken before the new connection is recorded.
                        History.Push(new object[] { new ArrayList(blocks), new ArrayList(Lines) });

                        drawLine = false;
                        isSelected = false;
                        // Snaps the end mark onto the input sensor's canvas position.
                        mark2.Location = Point.Add(sensor.Location, new Size(b.Left, b.Top));
                        line = new Line();
                        line.mark1 = mark1;
                        line.mark2 = mark2;
                        line.outputBlock = outBlock;
                        line.inputBlock = b;
                        line.Width = 1;
                        Lines.Add(line);
                        outSens.color = Color.Green;
                        sensor.color = Color.Green;
                        line.mark1.color = Color.Green;
                        line.mark2.color = Color.Green;

                        // removeLine finds a line's sensors through these connection lists.
                        outSens.connections.Add(mark1);
                        sensor.connections.Add(mark2);

                        // Links both blocks both ways; the Count < 1 tests above use these lists,
                        // so each output and each input takes one line.
                        outSens.ConnectedWith.Add(b);
                        sensor.ConnectedWith.Add(outBlock);


                        image.Invalidate();
                        b.Invalidate();
                        outBlock.Invalidate();
                        Redraw();
                        this.check();
                    }
                }
                else if (sensor.Type == nodeType.output && sensor.ConnectedWith.Count < 1) {
                    this.sensorLoc = Point.Add(sensor.Location, new Size(b.Left, b.Top));
                    mark1 = new MarkControl();
                    mark2 = new MarkControl();
                    outBlock = b;
                    outSens = sensor;
                    mark1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Mark_MouseUp);
                    mark1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Mark_MouseDown);
                    mark1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Mark_MouseMove);
                    mark2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Mark_MouseUp);
                    mark2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Mark_MouseDown);
                    mark2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Mark_MouseMove);
                    drawLine = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Clears every selection, then selects each block whose bounds touch the rubber band;
        /// marks fail the block cast and are skipped by the catch. Tree refresh, end of dragging
        /// and Redraw, which wipes the band, run on every mouse up.
        /// </summary>
        public void iMouseUp(object sender, MouseEventArgs e) {
            if (isDragging) {
                Point endPos = e.Location;
                Rectangle r;
                //inverse the rectangle if mouse move up past starting point
                if (endPos.Y > startPos.Y) {
                    r = new Rectangle(Math.Min(startPos.X, endPos.X), startPos.Y, Math.Abs(endPos.X - startPos.X), endPos.Y - startPos.Y);
                }
                else {
                    r = new Rectangle(Math.Min(endPos.X, startPos.X), endPos.Y, Math.Abs(startPos.X - endPos.X), startPos.Y - endPos.Y);
                }

                foreach (block b in blocks) {
                    b.selected = false;
                    b.Invalidate();
                }

                Region selectionBox = new Region(r);

                foreach (Control c in image.Controls) {
                    try {
                        block b = (block)c;
                        // IsVisible is true for any overlap, so a partly covered block is selected
                        // too.
                        if (selectionBox.IsVisible(b.Bounds)) {
                            b.multiselect(b);
                        }
                        else {
                            b.selected = false;
                        }
                    }
                    catch { }
                }
                this.Invalidate();	// Need to validate drawing 
            }
            refreshTreeView();
            isDragging = false;
            Redraw();
            image.Invalidate();
        }

        /// <summary>
        /// Returns the placed line owning m. Otherwise it moves the pending mark2 to p and returns
        /// a new Line built from the pending marks with no input block; this Line is not added to
        /// Lines.
        /// </summary>
        public Line getLineByMark(MarkControl m, Point p) {
            foreach (Line l in Lines) {
                if (l.mark1 == m || l.mark2 == m) {
                    return l;
                }
            }
            mark2.Location = p;

            line = new Line();
            line.mark1 = mark1;
            line.mark2 = mark2;
            line.outputBlock = outBlock;
            line.Width = 1;
            return line;
        }

        /// <summary>
        /// Euclidean mode draws one straight segment between the mark centers. Manhattan mode draws
        /// horizontal, vertical, horizontal through a bend x of mark1.X plus half the horizontal
        /// distance, with a small square at each bend: centers (100,50) and (200,150) give points
        /// (100,50), (150,50), (150,150), (200,150). Errors are shown in a message box.
        /// </summary>
        protected void DrawLine(Line line) {

            try {
                if (!Prediktor1.Properties.Settings.Default.ManhatanLines) {
                    Graphics g = Graphics.FromImage(image.Image);
                    g.DrawLine(new Pen(Color.Black, line.Width), line.mark1.Center.X, line.mark1.Center.Y, line.mark2.Center.X, line.mark2.Center.Y);
                    g.Dispose();
                }
                else {
                    Graphics g = Graphics.FromImage(image.Image);
                    g.DrawRectangle(new Pen(Color.Black, line.Width + 1), line.mark1.Center.X + (Math.Abs(line.mark1.Center.X - line.mark2.Center.X) / 2), line.mark1.Center.Y, line.Width + 1, line.Width + 1);
                    g.DrawRectangle(new Pen(Color.Black, line.Width + 1), line.mark1.Center.X + (Math.Abs(line.mark1.Center.X - line.mark2.Center.X) / 2), line.mark2.Center.Y, line.Width + 1, line.Width + 1);
                    g.DrawLines(new Pen(Color.Black, line.Width), new Point[] {
                        new Point(line.mark1.Center.X, line.mark1.Center.Y),
                        new Point(line.mark1.Center.X + (Math.Abs(line.mark1.Center.X-line.mark2.Center.X)/2), line.mark1.Center.Y),
                        new Point(line.mark1.Center.X + (Math.Abs(line.mark1.Center.X-line.mark2.Center.X)/2), line.mark2.Center.Y),
                        new Point(line.mark2.Center.X, line.mark2.Center.Y)
                    });

                    g.Dispose();
                }
            }
            catch (Exception ex) {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Used while a mark is dragged: repaints background and placed lines into the current
        /// picture without replacing it, then invalidates only the area around the line and p and
        /// paints it at once.
        /// </summary>
        protected void Redraw(Line line, Point p) {
            Graphics.FromImage(image.Image).DrawImage(this.bmpBack, 0, 0, image.Image.Width, image.Image.Height);

            foreach (Line l in Lines) {
                DrawLine(l);
            }
            Region r = this.getRegionByLine(line, p);
            image.Invalidate(r);
            image.Update();
        }

        /// <summary>
        /// The old picture is disposed only after the canvas holds and has shown the new one, so it
        /// is never painted after being released.
        /// </summary>
        public void Redraw() {
            //redraw background; the picture it replaces is released
            Image old = image.Image;
            if (bmpBack != null) {
                image.Image = (Bitmap)bmpBack.Clone();
            }
            else {
                image.Image = new Bitmap(image.Width, image.Height);
                Graphics.FromImage(image.Image).Clear(FillColor);
            }

            //redraw line being drawn 
            if (drawLine) {
                DrawLine(tmpLine);
            }

            foreach (Line line in Lines) {
                DrawLine(line);
            }
            image.Refresh();
            if (old != null) {
                old.Dispose();
            }
        }

        /// <summary>
        /// Layout stays suspended until Mark_MouseUp. A mark of a placed line is armed for dragging
        /// only with the left button. Any other mark toggles drawLine; when that ends a pending
        /// line, both pending marks are disposed and replaced with fresh ones.
        /// </summary>
        public void Mark_MouseDown(object sender, MouseEventArgs e) {
            this.SuspendLayout();
            isSelected = false;
            _X = e.X;
            _Y = e.Y;
            foreach (Line l in Lines) {
                if (l.mark1 == sender || l.mark2 == sender) {//a placed line's mark is dragged, not toggled
                    isSelected = e.Button == MouseButtons.Left;
                    return;
                }
            }
            drawLine = !drawLine;
            if (!drawLine) {
                mark1.Dispose();
                mark2.Dispose();
                mark1 = new MarkControl();
                mark2 = new MarkControl();
            }
            Redraw();
        }

        /// <summary>
        /// New location is the old one plus the mouse travel from the grab point: grabbed at (3,4)
        /// on a mark at (100,50), a move to (8,4) places it at (105,50).
        /// </summary>
        protected void Mark_MouseMove(object sender, MouseEventArgs e) {
            if (isSelected) {
                MarkControl mark = (MarkControl)sender;

                Line line = getLineByMark(mark, e.Location);

                Point p = new Point((e.X - _X) + mark.Left, (e.Y - _Y) + mark.Top);
                mark.Location = p;

                Redraw(line, p);
            }
        }

        /// <summary>
        /// Ends a drag and repaints the whole canvas.
        /// </summary>
        protected void Mark_MouseUp(object sender, MouseEventArgs e) {
            isSelected = false;
            this.ResumeLayout();
            Redraw();
        }

        /// <summary>
        /// Returns the opposite endpoint of the first line holding m; a mark in no line throws.
        /// </summary>
        protected MarkControl getOtherMark(MarkControl m) {
            foreach (Line l in Lines) {
                if (l.mark1 == m) {
                    return l.mark2;
                }
                else if (l.mark2 == m) {
                    return l.mark1;
                }
            }
            throw new Exception("No relative mark found");
        }

        /// <summary>
        /// Matches a mark whose top-left Location equals p exactly; with no match a new, unattached
        /// MarkControl is returned, never null.
        /// </summary>
        public MarkControl getMarkByPoint(Point p) {
            foreach (Line l in Lines) {
                if (l.mark1.Location == p) {
                    return l.mark1;
                }
                else if (l.mark2.Location == p) {
                    return l.mark2;
                }
            }
            return new MarkControl();
        }

        /// <summary>
        /// Bounds of the triangle through both mark centers and p, grown by 100 on every side:
        /// centers (10,10), (50,40) and p (30,80) give x -90 to 150, y -90 to 180.
        /// </summary>
        protected Region getRegionByLine(Line l, Point p) {
            GraphicsPath path = new GraphicsPath();
            path.AddPolygon(new Point[] { l.mark1.Center, l.mark2.Center, p, l.mark1.Center });
            RectangleF r = path.GetBounds();
            path.Dispose();
            r.Inflate(100, 100);
            return new Region(r);
        }

        /// <summary>
        /// No-op here; subclasses react to copy and paste being switched.
        /// </summary>
        public virtual bool enableCopying { set { } }

        public virtual bool enablePasting { set { } }

        /// <summary>
        /// Builds a "Blocks" root with one node per block holding its X, Y, Selected and OK values;
        /// the selected block's node becomes the tree's selection.
        /// </summary>
        public void refreshTreeView() {
            if (treeView2.Visible) {
                treeView2.Nodes.Clear();

                TreeNode blocksNode = new TreeNode("Blocks");

                foreach (block b in blocks) {
                    TreeNode t = new TreeNode(b.blockName);

                    t.Nodes.Add("X: " + b.Location.X);
                    t.Nodes.Add("Y: " + b.Location.Y);
                    t.Nodes.Add("Selected: " + b.selected);
                    t.Nodes.Add("OK: " + b.isOk);
                    t.Expand();
                    if (b.selected) {
                        treeView2.SelectedNode = t;
                    }
                    blocksNode.Nodes.Add(t);
                }
                treeView2.Nodes.Add(blocksNode);
                blocksNode.Expand();
            }
        }

        /// <summary>
        /// No-op here; check() calls it to switch running on or off.
        /// </summary>
        public virtual void enableRun(bool b) { }

        /// <summary>
        /// Order: clear the log, rebuild the data-table tree, reject an empty diagram, reset every
        /// block image (and those inside a neuralNet's own form), check source and inputLayer
        /// blocks, then look for a sink. The first failing source check stops with an error footer.
        /// The type tests are exact, so subclasses of these block types do not count. Any exception
        /// returns false without touching enableRun.
        /// </summary>
        public bool check() {
            try {
                tbLog.Clear();
                refrshTreeViewDatatables();

                bool noSource = true;
                bool noSink = true;
                if (blocks.Count == 0) {
                    enableRun(false);
                    tbLog.Text += "Drag & drop some functional blocks first!";
                    return false;
                }

                foreach (block b in blocks) {
                    b.setImage(false);
                    if (b.GetType().ToString().Equals(typeof(neuralNet).ToString())) {
                        foreach (block b2 in ((neuralNet)b).form.blocks) {
                            b2.setImage(false);
                        }
                    }
                }

                bool temp = false;
                foreach (block b in blocks) {
                    if (b.GetType().Equals(typeof(source)) || b.GetType().Equals(typeof(inputLayer))) {
                        noSource = false;
                        temp = b.check();
                        if (!temp) {
                            // The error count is the log's line count minus one: two reported
                            // lines each ending in a line break give three entries, so "2 Errors".
                            tbLog.Text += "------------------------------------------------------------" + (tbLog.Lines.Length - 1) + " Errors ------------------------------------------------------------\r\n";
                            enableRun(false);
                            return false;
                        }
                    }
                }


                foreach (block b in blocks) {
                    if (b.GetType().Equals(typeof(scope)) || b.GetType().Equals(typeof(textFile))) {
                        noSink = false;
                        break;
                    }
                }

                if (noSource) {
                    enableRun(false);
                    tbLog.Text += "No source block! Drag & drop at least one source block.\r\n";
                    tbLog.Text += "------------------------------------------------------------" + (tbLog.Lines.Length - 1) + " Errors ------------------------------------------------------------\r\n";
                    return false;
                }
                // Only a form whose type is exactly Form1 needs a scope or text-file sink.
                if (this.GetType().ToString().Equals(typeof(Form1).ToString()))
                {
                    if (noSink)
                    {
                        enableRun(false);
                        tbLog.Text += "No output block! Connect at least one scope or output to file block.\r\n";
                        tbLog.Text += "------------------------------------------------------------" + (tbLog.Lines.Length - 1) + " Errors ------------------------------------------------------------\r\n";
                        return false;
                    }
                }

                tbLog.Text += "------------------------------------------------------------ Project is ready to run ------------------------------------------------------------";

                // temp holds the last source check, which is true whenever this line is reached.
                enableRun(temp);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Returns the chosen project path, or string.Empty when the dialog is not confirmed.
        /// </summary>
        public string saveFile(string initialDirectory) {
            SaveFileDialog s = new SaveFileDialog();
            s.DefaultExt = "nsp";
            s.Filter = "Neural studio projects (*.nsp)|*.nsp";
            s.AddExtension = true;
            s.RestoreDirectory = true;
            s.Title = "Where do you want to save project?";
            s.InitialDirectory = initialDirectory;
            if (s.ShowDialog() == DialogResult.OK) {
                s.Dispose();
                return s.FileName;
            }
            s.Dispose();
            s = null;
            return string.Empty;
        }

        /// <summary>
        /// Creates or overwrites the file and writes the whole list into it.
        /// </summary>
        protected static void BinarySerialize(ArrayList list, string path) {
            using (FileStream fs = System.IO.File.Create(path)) {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(fs, list);
            }
        }

        /// <summary>
        /// owner travels in the StreamingContext so objects being rebuilt can reach the form
        /// loading them; the root must be an ArrayList or the cast throws.
        /// </summary>
        protected static ArrayList BinaryDeserialize(string path, object owner = null) {
            ArrayList list = null;
            using (FileStream fs = File.OpenRead(path)) {
                BinaryFormatter bf = new BinaryFormatter(null, new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.All, owner));
                bf.Binder = new DiagramBinder();
                list = (ArrayList)bf.Deserialize(fs);
            }
            return list;
        }

        /// <summary>
        /// Lets a project file name only this program's own types and the framework types that a
        /// saved diagram holds; any other type stops the loading before it is made.
        /// </summary>
        private sealed class DiagramBinder : System.Runtime.Serialization.SerializationBinder {
            /// <summary>
            /// assemblyName is not consulted; the name is looked up in diagramTypes first and then
            /// in the assembly holding DDForm, and a name found in neither throws.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName) {
                Type type = Array.Find(diagramTypes, t => t.FullName == typeName) ?? typeof(DDForm).Assembly.GetType(typeName);
                if (type == null) {
                    throw new System.Runtime.Serialization.SerializationException("A diagram holds no " + typeName + ".");
                }
                return type;
            }

            /// <summary>
            /// Framework types a saved diagram may hold besides this program's own.
            /// </summary>
            private static readonly Type[] diagramTypes = { typeof(ArrayList), typeof(Color), typeof(Point), typeof(Rectangle), typeof(Size) };
        }

        /// <summary>
        /// Subclasses may override; in this class it clears the curves of m_graphPane.
        /// </summary>
        public virtual void ClearLineGraph() {
            m_graphPane.CurveList.Clear();
        }

        protected void Doc_PrintPage(object sender, PrintPageEventArgs e) {
            Font printFont = new Font("Arial", 16);
            float x = e.MarginBounds.Left;
            float y = e.MarginBounds.Top;
            float lineHeight = printFont.GetHeight(e.Graphics);

            StringFormat basicFormat = new StringFormat();
            basicFormat.Alignment = StringAlignment.Center;
            e.Graphics.DrawString(docName, printFont, Brushes.Black, new Rectangle(new System.Drawing.Point((int)x, (int)(y - lineHeight - 4)), new Size(e.MarginBounds.Right - e.MarginBounds.Left, (int)lineHeight)), basicFormat);
            e.Graphics.DrawRectangle(new Pen(Brushes.Black), e.MarginBounds.Left, e.MarginBounds.Top, e.MarginBounds.Right - e.MarginBounds.Left, e.MarginBounds.Bottom - e.MarginBounds.Top);
            Bitmap bmp = new Bitmap(bmpDestination);
            e.Graphics.DrawImage(bmp, x + 2, y + lineHeight + 2, e.MarginBounds.Right - e.MarginBounds.Left - 4, e.MarginBounds.Bottom - e.MarginBounds.Top - lineHeight - 4);
            bmp.Dispose();
            y += 25 * lineHeight;
            printFont.Dispose();
            printFont = new Font("Arial", 10);
            e.Graphics.DrawString('©' + "Neural studio 1.0 (author@mail.example)", printFont, Brushes.Black, x, y);
            printFont.Dispose();
        }
    }
}
