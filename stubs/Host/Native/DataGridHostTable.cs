// The plain stand-in of the native host: one of its tables, with its rows, the rows marked
// deleted (kept in place until the table is packed) and the rows selected.
using System.Collections.Generic;
using System.Data;

internal sealed class DataGridHostTable
{
    public DataGridHostTable(int id, DataTable data, ALLTYPE_TYPE[] types)
    {
        Id = id;
        Data = data;
        Types = types;
    }

    public int Id { get; private set; }

    public DataTable Data { get; private set; }

    /// <summary>
    /// The host's type of each column of Data.
    /// </summary>
    public ALLTYPE_TYPE[] Types { get; private set; }

    public HashSet<int> HyperlinkColumns { get; } = new HashSet<int>();

    public HashSet<DataRow> Deleted { get; } = new HashSet<DataRow>();

    public HashSet<DataRow> Selected { get; } = new HashSet<DataRow>();
}
