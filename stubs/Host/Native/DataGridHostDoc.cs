// The plain stand-in of the native host: a browser document, the rows of a table a browser window
// shows, in the table's order or in a custom view (sorted and filtered) of it. Row ids are
// positions in what is shown, from 1.
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;

internal sealed unsafe class DataGridHostDoc
{
    private IntPtr _lastString;

    public DataGridHostDoc(int win, DataGridHostTable table, TeltaTroDataGridTable* native, wininfo* info)
    {
        Win = win;
        Table = table;
        Native = native;
        Info = info;
        for (int i = 0; i < table.Data.Columns.Count; i++)
        {
            Columns.Add(i);
        }
    }

    public int Win { get; private set; }

    public DataGridHostTable Table { get; private set; }

    public TeltaTroDataGridTable* Native { get; private set; }

    public uint Handle
    {
        get { return (uint)Native; }
    }

    public wininfo* Info { get; private set; }

    /// <summary>
    /// The custom view shown, or null for the table's own order.
    /// </summary>
    public DataView View { get; set; }

    /// <summary>
    /// The browser's columns in display order, as indexes of the table's columns.
    /// </summary>
    public List<int> Columns { get; } = new List<int>();

    public string Font { get; set; }

    public int RowCount
    {
        get { return View != null ? View.Count : Table.Data.Rows.Count; }
    }

    /// <summary>
    /// The row shown at rowId, or null when there is none.
    /// </summary>
    public DataRow Row(int rowId)
    {
        if (rowId < 1 || rowId > RowCount)
        {
            return null;
        }
        return View != null ? View[rowId - 1].Row : Table.Data.Rows[rowId - 1];
    }

    /// <summary>
    /// A string handed to the program stays valid until the next one.
    /// </summary>
    public sbyte* HandOut(string text)
    {
        Marshal.FreeHGlobal(_lastString);
        _lastString = Marshal.StringToHGlobalAnsi(text);
        return (sbyte*)_lastString;
    }
}
