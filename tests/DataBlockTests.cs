/*
 * Builds small diagrams of a source, one or more data blocks and scopes or a text file in a live
 * main window, runs them, and compares what reaches each end block with values worked out from the
 * ten-row table. Every test starts from the same loaded source, created in the constructor, and
 * adds blocks with Add, joins them with Harness.Connect or Chain, then calls CheckAndRun. A
 * diagram's result is read from the scope's objDataTable, and the block's packet is checked
 * against the delivered row count. Several tests also check what form.check writes to the log when
 * a diagram is rejected.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Prediktor1.Tests {
    /// <summary>
    /// Runs diagrams source → block → scope on a table x = 1..10, y = 10..100 and checks what
    /// reaches the end block.
    /// </summary>
    public class DataBlockTests : IDisposable {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test gets its own window
        /// and its own copy of the file, and Dispose closes and deletes both.
        /// </summary>
        readonly Form1 form = Harness.NewForm();
        /// <summary>
        /// The file holds the header "x,y" and then the rows "1,10" through "10,100", one per line.
        /// </summary>
        readonly string csv = Harness.TempFile("x,y\n" + string.Join("\n", Enumerable.Range(1, 10).Select(i => i + "," + i * 10)) + "\n");
        readonly source src;

        /// <summary>
        /// The load is asserted here so that no test starts from an empty source.
        /// </summary>
        public DataBlockTests() {
            src = Add<source>();
            Assert.True(src.form.LoadFile(csv));
        }

        public void Dispose() {
            form.Dispose();
            File.Delete(csv);
        }

        /// <summary>
        /// Each new block goes 80 pixels to the right of the previous one, by the current block
        /// count: the first at (20,20), the second at (100,20), and so on.
        /// </summary>
        T Add<T>() where T : block {
            return (T)form.addBlock(typeof(T), new Point(20 + 80 * form.blocks.Count, 20), 0);
        }

        /// <summary>
        /// Joins the first output of from to the first input of middle, then middle to a new scope,
        /// and returns the scope so the test can read the result.
        /// </summary>
        scope Chain(block from, block middle) {
            scope sc = Add<scope>();
            Harness.Connect(form, from, middle);
            Harness.Connect(form, middle, sc);
            return sc;
        }

        /// <summary>
        /// The check must pass before anything runs, and then every source in the window runs. The
        /// log text is the assertion message, so a failure shows what the window reported.
        /// </summary>
        void CheckAndRun() {
            Assert.True(form.check(), form.tbLog.Text);
            foreach (source s in form.blocks.OfType<source>().ToList()) {
                Assert.True(s.run(), form.tbLog.Text);
            }
        }

        static double[] Column(DataTable t, string name) {
            return t.Rows.Cast<DataRow>().Select(r => Convert.ToDouble(r[name])).ToArray();
        }

        [Fact]
        public void SourceLoadsHeaderColumnsAfterAutoIdAndRejectsBadFiles() {
            // The source puts AutoID in front of the header columns, leaves it out of the schema,
            // numbers it 1 to 10 as doubles, and reports the row count, 10, in packet.
            Assert.Equal(new[] { "AutoID", "x", "y" }, src.objDataTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { "x", "y" }, src.schema.Rows.Cast<DataRow>().Select(r => (string)r["COLUMN_NAME"]));
            Assert.Equal(new[] { 10 }, src.packet);
            Assert.Equal(Enumerable.Range(1, 10).Select(i => (double)i), Column(src.objDataTable, "AutoID"));

            // The first file uses semicolons and exponent notation, and it must still load with b
            // read as 1000. The second has a value that is not a number.
            string semicolon = Harness.TempFile("a;b\n0.5;1e3\n");
            string bad = Harness.TempFile("a,b\n1,abc\n");
            source other = Add<source>();
            Assert.True(other.form.LoadFile(semicolon));
            Assert.Equal(1000.0, other.objDataTable.Rows[0]["b"]);
            // A file with a bad value and a path that does not exist must each make LoadFile
            // return false after exactly one message box.
            foreach (string path in new[] { bad, semicolon + ".missing" }) {
                int shown;
                Assert.False(Harness.Dismissing(() => other.form.LoadFile(path), out shown));
                Assert.Equal(1, shown);
            }
            // The packet is still 1, the row count of the semicolon file, so a failed load keeps
            // the table that was already loaded.
            Assert.Equal(new[] { 1 }, other.packet);
            File.Delete(semicolon);
            File.Delete(bad);
        }

        [Fact]
        public void AlternateKeepsEveryNthRow() {
            alt a = Add<alt>();
            a.form.numericUpDown1.Value = 3;
            scope sc = Chain(src, a);
            CheckAndRun();
            // With a setting of 3, the rows at positions 0, 3, 6 and 9 are kept, which are x = 1,
            // 4, 7 and 10.
            Assert.Equal(new double[] { 1, 4, 7, 10 }, Column(sc.objDataTable, "x"));
            Assert.Equal(a.packet[0], sc.objDataTable.Rows.Count);
        }

        [Fact]
        public void AverageAveragesWholeGroupsOfNAsItsPacketSays() {
            avr a = Add<avr>();
            a.form.numericUpDown1.Value = 3;
            scope sc = Chain(src, a);
            CheckAndRun();
            // Groups of three, (1,2,3), (4,5,6) and (7,8,9), average to 2, 5 and 8. Row 10 makes
            // no full group and is dropped, and y gives 20, 50 and 80 in the same way.
            Assert.Equal(new double[] { 2, 5, 8 }, Column(sc.objDataTable, "x"));
            Assert.Equal(new double[] { 20, 50, 80 }, Column(sc.objDataTable, "y"));
            Assert.Equal(a.packet[0], sc.objDataTable.Rows.Count);
        }

        [Fact]
        public void DeleteFirstAndDeleteLastDropNRows() {
            DeleteFirst first = Add<DeleteFirst>();
            first.form.numericUpDown1.Value = 3;
            scope sc1 = Chain(src, first);
            // A second, separate diagram in the same window is run by the same CheckAndRun.
            source src2 = Add<source>();
            Assert.True(src2.form.LoadFile(csv));
            DeleteLast last = Add<DeleteLast>();
            last.form.numericUpDown1.Value = 3;
            scope sc2 = Chain(src2, last);
            CheckAndRun();
            // DeleteFirst 3 drops x = 1 to 3, and DeleteLast 3 drops x = 8 to 10.
            Assert.Equal(new double[] { 4, 5, 6, 7, 8, 9, 10 }, Column(sc1.objDataTable, "x"));
            Assert.Equal(new double[] { 1, 2, 3, 4, 5, 6, 7 }, Column(sc2.objDataTable, "x"));
            Assert.Equal(last.packet[0], sc2.objDataTable.Rows.Count);
        }

        [Fact]
        public void SplitSendsTheFirstNRowsToTheTopOutputAndTheRestToTheBottom() {
            split sp = Add<split>();
            sp.form.numericUpDown1.Value = 3;
            scope top = Add<scope>(), bottom = Add<scope>();
            Harness.Connect(form, src, sp);
            Harness.Connect(form, sp, top, 0);
            Harness.Connect(form, sp, bottom, 1);
            CheckAndRun();
            // The split's first output, index 0, gets rows 1 to 3, and its second output gets the
            // other seven. Each output has its own packet.
            Assert.Equal(new double[] { 1, 2, 3 }, Column(top.objDataTable, "x"));
            Assert.Equal(Enumerable.Range(4, 7).Select(i => (double)i), Column(bottom.objDataTable, "x"));
            Assert.Equal(new[] { 3, 7 }, new[] { sp.packet[0], sp.packet1[0] });
        }

        [Fact]
        public void DeleteFirstAndSplitCountRowsByPositionAfterADeleteFirst() {
            DeleteFirst first = Add<DeleteFirst>(), second = Add<DeleteFirst>();
            first.form.numericUpDown1.Value = 2;
            second.form.numericUpDown1.Value = 3;
            Harness.Connect(form, src, first);
            scope sc = Chain(first, second);
            source src2 = Add<source>();
            Assert.True(src2.form.LoadFile(csv));
            DeleteFirst third = Add<DeleteFirst>();
            third.form.numericUpDown1.Value = 2;
            split sp = Add<split>();
            sp.form.numericUpDown1.Value = 3;
            scope top = Add<scope>(), bottom = Add<scope>();
            Harness.Connect(form, src2, third);
            Harness.Connect(form, third, sp);
            Harness.Connect(form, sp, top, 0);
            Harness.Connect(form, sp, bottom, 1);
            CheckAndRun();
            // Deleting 2 and then 3 rows leaves x = 6 to 10. In the other diagram, after deleting
            // 2 rows, the split takes the first three remaining rows, x = 3, 4 and 5, by position
            // rather than by their AutoID values.
            Assert.Equal(new double[] { 6, 7, 8, 9, 10 }, Column(sc.objDataTable, "x"));
            Assert.Equal(new double[] { 3, 4, 5 }, Column(top.objDataTable, "x"));
            Assert.Equal(new double[] { 6, 7, 8, 9, 10 }, Column(bottom.objDataTable, "x"));
        }

        [Fact]
        public void RemoveColumnsDropsTheChosenColumnOnEveryRunAndLeavesTheSource() {
            delColumn d = Add<delColumn>();
            scope sc = Chain(src, d);
            // Column y is offered in listBox1, and putting it in listBox2 chooses it for removal.
            Assert.Contains("y", d.form.listBox1.Items.Cast<object>());
            d.form.listBox2.Items.Add("y");
            // Two runs show that the removal still holds on a second run.
            for (int run = 0; run < 2; run++) {
                CheckAndRun();
                Assert.Equal(new[] { "AutoID", "x" }, sc.objDataTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            }
            Assert.Equal(new object[] { "x" }, d.form.listBox1.Items.Cast<object>());
            Assert.Equal(new[] { "AutoID", "x", "y" }, src.objDataTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        [Fact]
        public void NormalizeScalesAllDataColumnsTogetherIntoZeroToOne() {
            normalize n = Add<normalize>();
            scope sc = Chain(src, n);
            CheckAndRun();
            // x and y are scaled together. The minimum is 1 and the maximum is 100, so x = 1
            // becomes 0, y = 100 becomes 1, and y = 10 becomes (10 − 1) / 99.
            Assert.Equal(0.0, Column(sc.objDataTable, "x")[0]);
            Assert.Equal(1.0, Column(sc.objDataTable, "y")[9]);
            Assert.Equal(9.0 / 99, Column(sc.objDataTable, "y")[0], 12);

            // a table whose AutoID is not its first column
            DataTable moved = src.objDataTable.Copy();
            // AutoID is moved to the last position and normalize's processData is called directly.
            // The result is read at the scope downstream, where AutoID must still be 1 to 10,
            // unscaled.
            moved.Columns["AutoID"].SetOrdinal(2);
            Assert.True(n.processData(moved));
            Assert.Equal(Enumerable.Range(1, 10).Select(i => (double)i), Column(sc.objDataTable, "AutoID"));
            Assert.Equal(1.0, Column(sc.objDataTable, "y")[9]);
        }

        [Fact]
        public void AverageAndNormalizeComputeColumnsWhoseNamesHaveSpaces() {
            // The header "first x" has a space in it. With a setting of 2 the fifth row makes no
            // full pair.
            string spaced = Harness.TempFile("first x,y\n1,10\n2,20\n3,30\n4,40\n5,50\n");
            Assert.True(src.form.LoadFile(spaced));
            File.Delete(spaced);
            avr a = Add<avr>();
            a.form.numericUpDown1.Value = 2;
            normalize n = Add<normalize>();
            Harness.Connect(form, src, a);
            scope sc = Chain(a, n);
            CheckAndRun();
            // averaged to 1.5, 3.5 and 15, 35, then scaled by (v - 1.5) / 33.5
            Assert.Equal(new[] { 0, 2 / 33.5 }, Column(sc.objDataTable, "first x"));
            Assert.Equal(new[] { 13.5 / 33.5, 1 }, Column(sc.objDataTable, "y"));
        }

        [Fact]
        public void CheckFailsASplitWhoseFirstOutputRejectsThoughTheSecondAccepts() {
            // The top output gets three rows and goes to an Alternate with a setting of 2, which
            // the check must reject. The scope on the bottom output accepts its rows, yet the
            // whole check fails and the split's isOk stays false.
            split sp = Add<split>();
            sp.form.numericUpDown1.Value = 3;
            alt a = Add<alt>();
            a.form.numericUpDown1.Value = 2;
            Harness.Connect(form, src, sp);
            Harness.Connect(form, sp, a, 0);
            Harness.Connect(form, sp, Add<scope>(), 1);
            Assert.False(form.check());
            Assert.Contains("Alternate 1 - has unsatisfactory input!", form.tbLog.Text);
            Assert.False(sp.isOk);
        }

        [Fact]
        public void TextFileWritesATableThatTheSourceReadsBackUnchanged() {
            normalize n = Add<normalize>();
            textFile file = Add<textFile>();
            Harness.Connect(form, src, n);
            Harness.Connect(form, n, file);
            Assert.True(form.check(), form.tbLog.Text);
            // The check passes with no file chosen, because the text file's input check looks only
            // at the row count and the columns. The run then fails when the block tries to write.
            Assert.False(src.run());
            Assert.Contains("Text file 1 - no file chosen", form.tbLog.Text);

            // The empty temporary file is overwritten by the block's StreamWriter.
            file.fileName = Harness.TempFile("");
            CheckAndRun();
            source back = Add<source>();
            // Reading the written file back must give the normalized table's columns, with AutoID
            // numbered again by the source, and values equal to those of the normalized table.
            Assert.True(back.form.LoadFile(file.fileName));
            Assert.Equal(n.objDataTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName), back.objDataTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            foreach (string name in new[] { "AutoID", "x", "y" }) {
                Assert.Equal(Column(n.objDataTable, name), Column(back.objDataTable, name));
            }
            File.Delete(file.fileName);
        }

        [Fact]
        public void CheckRejectsASpinnerTooLargeForTheDataAndAnUnconnectedOutput() {
            alt a = Add<alt>();
            // On ten rows, a setting of 4 is rejected, while AlternateKeepsEveryNthRow shows that
            // 3 is accepted.
            a.form.numericUpDown1.Value = 4;
            Chain(src, a);
            Assert.False(form.check());
            Assert.Contains("Alternate 1 - has unsatisfactory input!", form.tbLog.Text);
            // Setting it back to 3 leaves the unconnected output below as the only thing that can
            // fail the second check.
            a.form.numericUpDown1.Value = 3;

            source src2 = Add<source>();
            Assert.True(src2.form.LoadFile(csv));
            // The output of the DeleteFirst block is left unconnected.
            Harness.Connect(form, src2, Add<DeleteFirst>());
            Assert.False(form.check());
            Assert.Contains("Delete first 1 - all sensors must be connected!", form.tbLog.Text);
        }
    }
}
