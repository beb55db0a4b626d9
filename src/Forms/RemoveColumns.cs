/*
 * Settings dialog of the remove-columns block. Each check of the block refills listBox1 with the
 * incoming column names not in listBox2, which holds the names of the columns to remove. > or a
 * double-click moves the selected name from listBox1 to listBox2, < or a double-click moves it
 * back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Prediktor1.Forms
{
    public class RemoveColumns : BlockForm
    {
        public ListBox listBox1 = new ListBox();
        public ListBox listBox2 = new ListBox();
        Label label1 = new Label();
        Label label2 = new Label();
        Button button1 = new Button();
        Button button2 = new Button();

        public RemoveColumns(delColumn block)
            : base(block.blockName, new Size(340, 220))
        {
            label1.Text = "Columns";
            label1.Location = new Point(12, 8);
            label1.Size = new Size(130, 15);
            listBox1.Location = new Point(12, 26);
            listBox1.Size = new Size(130, 150);
            listBox1.DoubleClick += new EventHandler(button1_Click);
            button1.Text = ">";
            button1.Location = new Point(150, 60);
            button1.Size = new Size(40, 23);
            button1.Click += new EventHandler(button1_Click);
            button2.Text = "<";
            button2.Location = new Point(150, 90);
            button2.Size = new Size(40, 23);
            button2.Click += new EventHandler(button2_Click);
            label2.Text = "Columns to remove";
            label2.Location = new Point(198, 8);
            label2.Size = new Size(130, 15);
            listBox2.Location = new Point(198, 26);
            listBox2.Size = new Size(130, 150);
            listBox2.DoubleClick += new EventHandler(button2_Click);

            this.Controls.AddRange(new Control[] { label1, listBox1, button1, button2, label2, listBox2 });
        }

        private void button1_Click(object sender, EventArgs e)
        {
            object name = listBox1.SelectedItem;
            if (name != null)
            {
                listBox1.Items.Remove(name);
                listBox2.Items.Add(name);
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            object name = listBox2.SelectedItem;
            if (name != null)
            {
                listBox2.Items.Remove(name);
                listBox1.Items.Add(name);
            }
        }
    }
}
