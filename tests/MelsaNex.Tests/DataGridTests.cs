using System;
using System.Data;
using TeltaTro.MelsaNex.Interop;
using Xunit;
using ALLTYPE = TeltaTro.Engine.ALLTYPE;
using ALLTYPE_TYPE = TeltaTro.Engine.ALLTYPE_TYPE;

namespace MelsaNex.Tests
{
    /// <summary>
    /// The browser grid's parts that run without WPF, over the host stand-in's tables.
    /// </summary>
    public class DataGridTests
    {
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
            TeltaTroRow row = new TeltaTroRow(Browse(data).Handle, 2, new[] { 0, 1 }, Types);
            row.Load();
            Assert.Equal(new object[] { "Bb", 20 }, new[] { row[0], row[1] });

            row.BeginEdit();
            row[1] = "25";
            Assert.Equal(20, data.Rows[1][1]);
            row.EndEdit();
            Assert.Equal(25, data.Rows[1][1]);

            row.BeginEdit();
            row[0] = "Zz";
            row.CancelEdit();
            Assert.Equal("Bb", row[0]);
            Assert.Equal("Bb", data.Rows[1][0]);
        }

        [Fact]
        public void RowKeepsItsValueWhenTextDoesNotConvertOrTheHostRefuses()
        {
            DataTable data = Cities();
            data.Columns[0].ReadOnly = true;
            TeltaTroRow row = new TeltaTroRow(Browse(data).Handle, 1, new[] { 0, 1 }, Types);
            row.Load();

            row.BeginEdit();
            Assert.Throws<FormatException>(() => row[1] = "many");
            Assert.Equal(10, row[1]);
            row[1] = "";
            Assert.Null(row[1]);

            row[0] = "Zz";
            row.EndEdit();
            Assert.Equal("Aa", row[0]);
            Assert.Equal("Aa", data.Rows[0][0]);
        }

        [Fact]
        public unsafe void CellValueGoesToTheHostWithItsType()
        {
            ALLTYPE value;
            new AlltypeWrapper(25, ALLTYPE_TYPE.ALLTYPE_LONG).GetValue(&value);
            Assert.Equal(ALLTYPE_TYPE.ALLTYPE_LONG, value.ptype);
            Assert.Equal(25, AlltypeWrapper.ToObject(&value));

            new AlltypeWrapper("Bb", ALLTYPE_TYPE.ALLTYPE_STRING).GetValue(&value);
            Assert.Equal("Bb", AlltypeWrapper.ToObject(&value));

            DateTime day = new DateTime(2020, 2, 29);
            new AlltypeWrapper(day, ALLTYPE_TYPE.ALLTYPE_DATE).GetValue(&value);
            Assert.Equal(day, AlltypeWrapper.ToObject(&value));

            new AlltypeWrapper(true, ALLTYPE_TYPE.ALLTYPE_LOGICAL).GetValue(&value);
            Assert.Equal(1, value.value.logicalVal);

            new AlltypeWrapper(null, ALLTYPE_TYPE.ALLTYPE_LONG).GetValue(&value);
            Assert.Equal(ALLTYPE_TYPE.ALLTYPE_NONE, value.ptype);
        }

        [Fact]
        public unsafe void SelectionRangesReachTheHost()
        {
            DataGridHostDoc doc = Browse(Cities());
            doc.Native->selmin = 2;
            doc.Native->selmax = 3;
            doc.Native->bSelecting = 1;
            InteropDataGrid.FireSelectionChanged(doc.Win, doc.Handle, true);
            doc.Native->selmin = doc.Native->selmax = 1;
            InteropDataGrid.FireSelectionChanged(doc.Win, doc.Handle, false);
            Assert.Equal(3, Module1.DataGridSelectionCount(doc.Handle));

            doc.Native->selmin = doc.Native->selmax = 3;
            InteropDataGrid.FireSelectionChanged(doc.Win, doc.Handle, true);
            Assert.Equal(1, Module1.DataGridSelectionCount(doc.Handle));
            Assert.Equal(1, Module1.DataGridIsSelected(doc.Handle, 3));
        }

        [Fact]
        public unsafe void CommandTextIsCopiedOnlyWhenItFits()
        {
            string command = string.Format("{0} {1}", InteropUtility.TokenText((int)MI_TOKENS.TOK_GRID), InteropUtility.TokenText((int)MI_TOKENS.TOK_OFF));
            int size = InteropUtility.GetStringSize(command);
            sbyte* buffer = stackalloc sbyte[size];
            buffer[0] = 0;

            Assert.False(InteropUtility.StringToChar(command, buffer, (uint)size - 1));
            Assert.Equal(0, buffer[0]);
            Assert.True(InteropUtility.StringToChar(command, buffer, (uint)size));
            Assert.Equal(command, new string(buffer));
        }
    }
}
