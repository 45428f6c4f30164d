/*
 * Opens a browser through DataGridHost over an in-memory DataTable, then reads and writes its rows
 * through TeltaTroRow, which addresses a row by document handle, row number, column list and
 * column types. The tests check that edits reach the table only when EndEdit runs and that
 * CancelEdit restores the loaded value. They also check that bad text or a refused edit leaves the
 * stored value, and that typed values read back unchanged. The last test checks that rows the
 * cache purges stop raising change events.
 */
using System;
using System.Data;
using TeltaTro.MelsaNex.Interop;
using Xunit;
using ALLTYPE_TYPE = TeltaTro.Engine.ALLTYPE_TYPE;

namespace MelsaNex.Tests
{
    /// <summary>
    /// The browser grid's parts that run without WPF, over the host stand-in's tables.
    /// </summary>
    public class DataGridTests
    {
        /// <summary>
        /// The column types for the two Cities columns. The same array goes to CreateTable and to
        /// each TeltaTroRow, so their order must match the table's columns.
        /// </summary>
        private static readonly ALLTYPE_TYPE[] Types = { ALLTYPE_TYPE.ALLTYPE_STRING, ALLTYPE_TYPE.ALLTYPE_LONG };

        private static DataGridHostDoc Browse(DataTable data)
        {
            return DataGridHost.OpenBrowser(DataGridHost.CreateTable(data, Types), 0);
        }

        private static DataTable Cities()
        {
            DataTable data = new DataTable();
            data.Columns.Add("Name", typeof(string));
            data.Columns.Add("Pop", typeof(int));
            data.Rows.Add("Aa", 10);
            data.Rows.Add("Bb", 20);
            data.Rows.Add("Cc", 30);
            return data;
        }

        [Fact]
        public void RowEditsReachTheHostOnEndEditOnly()
        {
            DataTable data = Cities();
            // Row number 2 loads ("Bb", 20), which is data.Rows[1], so row numbers here start at
            // 1.
            TeltaTroRow row = new TeltaTroRow(Browse(data).Handle, 2, new[] { 0, 1 }, Types);
            row.Load();
            Assert.Equal(new object[] { "Bb", 20 }, new[] { row[0], row[1] });

            row.BeginEdit();
            // The text "25" is converted for the long column, but the table still holds 20 until
            // EndEdit.
            row[1] = "25";
            Assert.Equal(20, data.Rows[1][1]);
            row.EndEdit();
            Assert.Equal(25, data.Rows[1][1]);

            row.BeginEdit();
            row[0] = "Zz";
            // CancelEdit drops the pending "Zz", and the row shows the loaded "Bb" again.
            row.CancelEdit();
            Assert.Equal("Bb", row[0]);
            Assert.Equal("Bb", data.Rows[1][0]);
        }

        [Fact]
        public void RowKeepsItsValueWhenTextDoesNotConvertOrTheHostRefuses()
        {
            DataTable data = Cities();
            // A read-only Name column makes the host refuse any edit to it.
            data.Columns[0].ReadOnly = true;
            TeltaTroRow row = new TeltaTroRow(Browse(data).Handle, 1, new[] { 0, 1 }, Types);
            row.Load();

            row.BeginEdit();
            // "many" does not convert for the long column, so the setter throws and the row keeps
            // 10.
            Assert.Throws<FormatException>(() => row[1] = "many");
            Assert.Equal(10, row[1]);
            // Empty text stores null rather than failing conversion.
            row[1] = "";
            Assert.Null(row[1]);

            row[0] = "Zz";
            // The host refuses the Name edit, so after EndEdit both the row and the table still
            // hold "Aa".
            row.EndEdit();
            Assert.Equal("Aa", row[0]);
            Assert.Equal("Aa", data.Rows[0][0]);
        }

        [Fact]
        public void RowEditIsReadBackWithItsType()
        {
            DataTable data = new DataTable();
            data.Columns.Add("Day", typeof(DateTime));
            data.Columns.Add("Open", typeof(bool));
            data.Columns.Add("Size", typeof(double));
            data.Rows.Add(new DateTime(2020, 1, 1), false, 1.5);
            ALLTYPE_TYPE[] types = { ALLTYPE_TYPE.ALLTYPE_DATE, ALLTYPE_TYPE.ALLTYPE_LOGICAL, ALLTYPE_TYPE.ALLTYPE_DOUBLE };
            uint hDoc = DataGridHost.OpenBrowser(DataGridHost.CreateTable(data, types), 0).Handle;
            TeltaTroRow row = new TeltaTroRow(hDoc, 1, new[] { 0, 1, 2 }, types);
            row.Load();

            row.BeginEdit();
            row[0] = new DateTime(2020, 2, 29);
            row[1] = true;
            // Empty text on the double column becomes null, as with the long column above.
            row[2] = "";
            row.EndEdit();

            // A fresh row loaded from the host proves the edits were written with their types, not
            // just kept in the first row.
            TeltaTroRow read = new TeltaTroRow(hDoc, 1, new[] { 0, 1, 2 }, types);
            read.Load();
            Assert.Equal(new object[] { new DateTime(2020, 2, 29), true, null }, new[] { read[0], read[1], read[2] });
        }

        [Fact]
        public void RowsTheFullCachePurgesLetGoOfTheirBindings()
        {
            DataCache<TeltaTroRow> cache = new DataCache<TeltaTroRow>(null);
            TeltaTroRow oldest = new TeltaTroRow(0, 1, new[] { 0, 1 }, Types);
            int changes = 0;
            oldest.PropertyChanged += (sender, e) => changes++;
            cache.Add(0, oldest);
            // This adds 251 entries in all. The assertion shows key 0, the first added, has been
            // purged.
            for (int i = 1; i <= 250; i++)
            {
                cache.Add(i, new TeltaTroRow(0, i + 1, new[] { 0, 1 }, Types));
            }
            Assert.Null(cache.GetValue(0));

            // Once purged, the row raises no PropertyChanged, so the counter stays at 0.
            oldest[1] = 5;
            Assert.Equal(0, changes);
        }
    }
}
