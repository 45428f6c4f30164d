// The plain stand-in of the native host: its tables, its browser windows and their documents, and
// what the program asked of it (commands, errors, menus). The document memory lies below 4 GB so
// that its address fits the 32-bit handle the program keeps.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

internal static unsafe class DataGridHost
{
    private static readonly Dictionary<int, DataGridHostTable> _tables = new Dictionary<int, DataGridHostTable>();
    private static readonly Dictionary<uint, DataGridHostDoc> _docs = new Dictionary<uint, DataGridHostDoc>();
    private static readonly Dictionary<int, DataGridHostDoc> _windows = new Dictionary<int, DataGridHostDoc>();
    private static int _lastId;

    public static int FrontWindow { get; set; }

    /// <summary>
    /// The current tool, in the program's numbering (select, info, hyperlink).
    /// </summary>
    public static int CurrentTool { get; set; }

    public static List<string> Commands { get; } = new List<string>();

    /// <summary>
    /// Errors set and not yet reported to the user, and those reported.
    /// </summary>
    public static List<string> Errors { get; } = new List<string>();

    public static List<string> ReportedErrors { get; } = new List<string>();

    public static List<uint> MenusShown { get; } = new List<uint>();

    public static Dictionary<int, short> MenuChecks { get; } = new Dictionary<int, short>();

    /// <summary>
    /// Ids of the hidden tables that custom views are.
    /// </summary>
    public static HashSet<int> HiddenTables { get; } = new HashSet<int>();

    public static DataGridHostTable CreateTable(DataTable data, params ALLTYPE_TYPE[] types)
    {
        DataGridHostTable table = new DataGridHostTable(++_lastId, data, types);
        _tables[table.Id] = table;
        return table;
    }

    /// <summary>
    /// Opens a browser window on the table and makes it the front window.
    /// </summary>
    public static DataGridHostDoc OpenBrowser(DataGridHostTable table, int flags)
    {
        int win = ++_lastId;
        TeltaTroDataGridTable* native = LayerControlHost.Alloc<TeltaTroDataGridTable>();
        native->table = table.Id;
        wininfo* info = LayerControlHost.Alloc<wininfo>();
        info->win = win;
        info->type = (int)MIWinTypes.MIDataGridWinT;
        info->flags = flags;
        DataGridHostDoc doc = new DataGridHostDoc(win, table, native, info);
        _docs[doc.Handle] = doc;
        _windows[win] = doc;
        Module1.HostOpenWindow(win);
        FrontWindow = win;
        return doc;
    }

    /// <summary>
    /// The line form: opens a browser window on a new table of text columns from rows of
    /// ';'-separated values, the first naming the columns, and returns the window.
    /// </summary>
    public static int OpenBrowser(params string[] rows)
    {
        DataTable data = new DataTable();
        foreach (string column in rows[0].Split(';'))
        {
            data.Columns.Add(column);
        }
        for (int i = 1; i < rows.Length; i++)
        {
            data.Rows.Add(rows[i].Split(';'));
        }
        return OpenBrowser(CreateTable(data, Enumerable.Repeat(ALLTYPE_TYPE.ALLTYPE_STRING, data.Columns.Count).ToArray()), 0).Win;
    }

    /// <summary>
    /// The line form of the reference grid picker's block: a bitmap of cols x rows tiles of
    /// width x height pixels, each its own colour (red by column, green by row), and the grid's
    /// counts; returns the block's address, for InitReferenceGrid's ptr: word.
    /// </summary>
    public static uint CreateReferenceGrid(int cols, int rows, int width, int height)
    {
        mi_matric_info_struct* block = LayerControlHost.Alloc<mi_matric_info_struct>();
        using (Bitmap bitmap = new Bitmap(cols * width, rows * height))
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(col * 255 / Math.Max(cols - 1, 1), row * 255 / Math.Max(rows - 1, 1), 128)))
                    {
                        graphics.FillRectangle(brush, col * width, row * height, width, height);
                    }
                }
            }
            block->hBitmap = (HBITMAP__*)bitmap.GetHbitmap().ToPointer();
        }
        block->iStyleType = cols;
        block->iColor = rows;
        block->iWindIdMap = width;
        block->iFontSize = height;
        return (uint)block;
    }

    public static DataGridHostDoc Doc(uint hDoc)
    {
        DataGridHostDoc doc;
        _docs.TryGetValue(hDoc, out doc);
        return doc;
    }

    public static DataGridHostDoc Window(int win)
    {
        DataGridHostDoc doc;
        _windows.TryGetValue(win, out doc);
        return doc;
    }

    public static IEnumerable<DataGridHostTable> Tables
    {
        get { return _tables.Values; }
    }

    public static int NewTableId()
    {
        return ++_lastId;
    }

    /// <summary>
    /// The value of a cell as the host hands it over; a string lives until the document's next one.
    /// </summary>
    public static void WriteValue(DataGridHostDoc doc, ALLTYPE* value, ALLTYPE_TYPE type, object cell)
    {
        *value = new ALLTYPE();
        value->ptype = type;
        if (cell == null || cell is DBNull)
        {
            value->ptype = ALLTYPE_TYPE.ALLTYPE_NONE;
            return;
        }
        switch (type)
        {
            case ALLTYPE_TYPE.ALLTYPE_SHORT:
            case ALLTYPE_TYPE.ALLTYPE_NULLSHORT:
                value->value.shortVal = (short)cell;
                break;
            case ALLTYPE_TYPE.ALLTYPE_LONG:
            case ALLTYPE_TYPE.ALLTYPE_NULLLONG:
                value->value.longVal = (int)cell;
                break;
            case ALLTYPE_TYPE.ALLTYPE_LARGEINT:
            case ALLTYPE_TYPE.ALLTYPE_NULLLARGEINT:
                value->value.largeIntVal = (long)cell;
                break;
            case ALLTYPE_TYPE.ALLTYPE_FLOAT:
                value->value.floatVal = (float)cell;
                break;
            case ALLTYPE_TYPE.ALLTYPE_DOUBLE:
                value->value.doubleVal = (double)cell;
                break;
            case ALLTYPE_TYPE.ALLTYPE_DECIMAL:
                value->value.doubleVal = (double)(decimal)cell;
                break;
            case ALLTYPE_TYPE.ALLTYPE_LOGICAL:
                value->value.logicalVal = (bool)cell ? 1 : 0;
                break;
            case ALLTYPE_TYPE.ALLTYPE_DATE:
            case ALLTYPE_TYPE.ALLTYPE_TIME:
            case ALLTYPE_TYPE.ALLTYPE_DATETIME:
                value->value.doubleVal = ((DateTime)cell).ToOADate();
                break;
            default:
                value->ptype = ALLTYPE_TYPE.ALLTYPE_STRING;
                value->value.stringVal = doc.HandOut(cell.ToString());
                break;
        }
    }

    /// <summary>
    /// The value the program hands over, as the column's .NET type; the host frees a string it is
    /// given.
    /// </summary>
    public static object ReadValue(ALLTYPE* value, Type columnType)
    {
        object cell;
        switch (value->ptype)
        {
            case ALLTYPE_TYPE.ALLTYPE_NONE:
                return DBNull.Value;
            case ALLTYPE_TYPE.ALLTYPE_SHORT:
            case ALLTYPE_TYPE.ALLTYPE_NULLSHORT:
                cell = value->value.shortVal;
                break;
            case ALLTYPE_TYPE.ALLTYPE_LONG:
            case ALLTYPE_TYPE.ALLTYPE_NULLLONG:
                cell = value->value.longVal;
                break;
            case ALLTYPE_TYPE.ALLTYPE_LARGEINT:
            case ALLTYPE_TYPE.ALLTYPE_NULLLARGEINT:
                cell = value->value.largeIntVal;
                break;
            case ALLTYPE_TYPE.ALLTYPE_FLOAT:
                cell = value->value.floatVal;
                break;
            case ALLTYPE_TYPE.ALLTYPE_DOUBLE:
            case ALLTYPE_TYPE.ALLTYPE_DECIMAL:
                cell = value->value.doubleVal;
                break;
            case ALLTYPE_TYPE.ALLTYPE_LOGICAL:
                cell = value->value.logicalVal != 0;
                break;
            case ALLTYPE_TYPE.ALLTYPE_DATE:
            case ALLTYPE_TYPE.ALLTYPE_TIME:
            case ALLTYPE_TYPE.ALLTYPE_DATETIME:
                cell = DateTime.FromOADate(value->value.doubleVal);
                break;
            case ALLTYPE_TYPE.ALLTYPE_STRING:
                cell = new string(value->value.stringVal);
                Marshal.FreeHGlobal((IntPtr)value->value.stringVal);
                break;
            default:
                throw new ArgumentException("no cell value: " + value->ptype);
        }
        return Convert.ChangeType(cell, columnType);
    }

    /// <summary>
    /// A 32-bit process's memory all lies below 4 GB; a 64-bit one on Unix asks mmap for it there.
    /// </summary>
    internal static IntPtr AllocBelow4GB(int size)
    {
        if (IntPtr.Size == 4 || Environment.OSVersion.Platform != PlatformID.Unix)
        {
            return Marshal.AllocHGlobal(size);
        }
        const int PROT_READ_WRITE = 3, MAP_PRIVATE = 0x02, MAP_ANONYMOUS = 0x20, MAP_32BIT = 0x40;
        IntPtr memory = mmap(IntPtr.Zero, (UIntPtr)size, PROT_READ_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT, -1, IntPtr.Zero);
        if (memory == new IntPtr(-1))
        {
            throw new OutOfMemoryException();
        }
        return memory;
    }

    [DllImport("libc", SetLastError = true)]
    private static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);
}
