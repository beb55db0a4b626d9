using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Prediktor1.Classes;

namespace Prediktor1.Tests {
    /// <summary>
    /// Builds diagrams the way the main window does: blocks through Form1.addBlock, lines through
    /// two sensor clicks (an output sensor, then an input sensor).
    /// </summary>
    static class Harness {
        public static Form1 NewForm() {
            Form1 form = new Form1();
            form.Show();
            form.Activate();
            Application.DoEvents();
            return form;
        }

        public static void Connect(DDForm form, block from, block to, int output = 0, int input = 0) {
            form.b_SensorClick(from, from.sensors.Cast<Sensor>().Where(s => s.Type == nodeType.output).ElementAt(output));
            form.b_SensorClick(to, to.sensors.Cast<Sensor>().Where(s => s.Type == nodeType.input).ElementAt(input));
        }

        // Presses the left button at from, moves the mouse by offset and releases it, through the control's own mouse events.
        public static void Drag(Control control, Point from, Size offset) {
            Raise(control, "OnMouseDown", from);
            Raise(control, "OnMouseMove", from + offset);
            Raise(control, "OnMouseUp", from + offset);
        }

        static void Raise(Control control, string method, Point p) {
            Raise(control, method, new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
        }

        // Raises one of the control's own events, such as OnDoubleClick or OnPreviewKeyDown.
        public static void Raise(Control control, string method, EventArgs e) {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        // Closes the message boxes the action shows; returns the action's result and the count shown.
        public static bool Dismissing(Func<bool> action, out int shown) {
            int count = 0;
            Timer t = new Timer { Interval = 100 };
            t.Tick += delegate {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList()) {
                    count++;
                    f.Close();
                }
            };
            t.Start();
            try {
                return action();
            }
            finally {
                t.Dispose();
                shown = count;
            }
        }

        public static string TempFile(string text, string extension = ".csv") {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            File.WriteAllText(path, text);
            return path;
        }
    }
}
