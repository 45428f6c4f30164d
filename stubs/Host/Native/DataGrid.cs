// The plain stand-in of the native host: the functions its browser (data grid) windows offer the
// program, over its model in DataGridHost.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;

internal partial class Module1
{
    private static readonly Dictionary<int, IntPtr> _tokenTexts = new Dictionary<int, IntPtr>();

    #region Windows, menus, commands, errors

    internal static int get_front_doc_window()
    {
        return DataGridHost.FrontWindow;
    }

    internal static unsafe wininfo* get_app_data(int win)
    {
        DataGridHostDoc doc = DataGridHost.Window(win);
        return doc != null ? doc.Info : LayerControlHost.Info(win);
    }

    /// <summary>
    /// The stand-in's windows are not children of a native window, so their parent is 0. Of
    /// window 0 the host tells its frame window (301), whose handle (602) is get_frame_hwnd's.
    /// </summary>
    internal static int get_value(int win, int what)
    {
        const int FrameWindow = -1;
        if (win == 0 && what == 301)
        {
            return FrameWindow;
        }
        if (win == FrameWindow && what == 602)
        {
            return get_frame_hwnd();
        }
        if (DataGridHost.Window(win) == null || what != (int)WIN_INFO.WIN_INFO_HWND_PARENT)
        {
            throw new ArgumentException("no window value " + what + " of window " + win);
        }
        return 0;
    }

    internal static unsafe short WindowIsType(int win, int type)
    {
        wininfo* info = get_app_data(win);
        return (short)(info != null && info->type == type ? 1 : 0);
    }

    internal static void CheckMenu(int id, short check)
    {
        DataGridHost.MenuChecks[id] = check;
    }

    internal static void display_context_menu(uint id)
    {
        DataGridHost.MenusShown.Add(id);
    }

    /// <summary>
    /// The text of a keyword of the host's command language; null for an unknown token.
    /// </summary>
    internal static unsafe sbyte* token_text(int token)
    {
        if (!Enum.IsDefined(typeof(MI_TOKENS), token))
        {
            return null;
        }
        IntPtr text;
        if (!_tokenTexts.TryGetValue(token, out text))
        {
            string name = ((MI_TOKENS)token).ToString().Substring(4);
            text = Marshal.StringToHGlobalAnsi(name.Substring(0, 1) + name.Substring(1).ToLowerInvariant());
            _tokenTexts[token] = text;
        }
        return (sbyte*)text;
    }

    internal static unsafe short run_command(sbyte* command, short bReportErrors, short bNoPost)
    {
        DataGridHost.Commands.Add(new string(command));
        Console.WriteLine("host: run_command {0}", new string(command));
        return 1;
    }

    internal static unsafe void SetError(short subsys, short code, sbyte* text, sbyte* text2)
    {
        string error = string.Format("{0}/{1}: {2} {3}", subsys, code,
            text != null ? new string(text) : "", text2 != null ? new string(text2) : "").TrimEnd();
        Console.WriteLine("host: error " + error);
        DataGridHost.Errors.Add(error);
    }

    internal static void report_errors(short bImmediate)
    {
        DataGridHost.ReportedErrors.AddRange(DataGridHost.Errors);
        DataGridHost.Errors.Clear();
    }

    /// <summary>
    /// The stand-in has no keyboard: no escape is ever pending.
    /// </summary>
    internal static void clear_escape()
    {
    }

    internal static int get_current_tool()
    {
        return DataGridHost.CurrentTool;
    }

    /// <summary>
    /// The stand-in has no listeners to tell.
    /// </summary>
    internal static void win_contents_changed(int win)
    {
    }

    #endregion

    #region Selection

    /// <summary>
    /// Mode -1 clears the selection; another mode adds row gid of table to it.
    /// </summary>
    internal static void sel_select_gid(int table, int gid, int mode, int flags)
    {
        if (mode == -1)
        {
            foreach (DataGridHostTable t in DataGridHost.Tables)
            {
                t.Selected.Clear();
            }
            return;
        }
        DataGridHostTable selected = DataGridHost.Tables.First(t => t.Id == table);
        selected.Selected.Add(selected.Data.Rows[gid - 1]);
    }

    internal static short IsHiddenBrowserTable(int table)
    {
        return (short)(DataGridHost.HiddenTables.Contains(table) ? 1 : 0);
    }

    /// <summary>
    /// Selects or unselects the rows selmin..selmax of the document, after clearing the selection
    /// when asked.
    /// </summary>
    internal static unsafe void DataGridRowSelectionChanged(int win, uint hDoc, short bUnselectPrevious)
    {
        DataGridHostDoc doc = DataGridHost.Doc(hDoc);
        if (bUnselectPrevious != 0)
        {
            doc.Table.Selected.Clear();
        }
        for (int rowId = doc.Native->selmin; rowId <= doc.Native->selmax; rowId++)
        {
            DataRow row = doc.Row(rowId);
            if (row == null)
            {
                continue;
            }
            if (doc.Native->bSelecting != 0)
            {
                doc.Table.Selected.Add(row);
            }
            else
            {
                doc.Table.Selected.Remove(row);
            }
        }
    }

    internal static short DataGridIsSelected(uint hDoc, int rowId)
    {
        DataGridHostDoc doc = DataGridHost.Doc(hDoc);
        DataRow row = doc.Row(rowId);
        return (short)(row != null && doc.Table.Selected.Contains(row) ? 1 : 0);
    }

    internal static int DataGridSelectionCount(uint hDoc)
    {
        DataGridHostDoc doc = DataGridHost.Doc(hDoc);
        int count = 0;
        for (int rowId = 1; rowId <= doc.RowCount; rowId++)
        {
            if (doc.Table.Selected.Contains(doc.Row(rowId)))
            {
                count++;
            }
        }
        return count;
    }

    #endregion

    #region Browser documents

    internal static int DataGridRowCount(uint hDoc)
    {
        return DataGridHost.Doc(hDoc).RowCount;
    }

    internal static int DataGridColumnCount(uint hDoc)
    {
        return DataGridHost.Doc(hDoc).Columns.Count;
    }

    /// <summary>
    /// The name of the browser's column col; its table column, type and DATAGRID_COLUMN_FLAGS go
    /// to the pointers.
    /// </summary>
    internal static unsafe sbyte* DataGridColumnInfo(uint hDoc, int col, int* tableColumn, ALLTYPE_TYPE* type, int* flags)
    {
        DataGridHostDoc doc = DataGridHost.Doc(hDoc);
        int index = doc.Columns[col];
        DataColumn column = doc.Table.Data.Columns[index];
        *tableColumn = index;
        *type = doc.Table.Types[index];
        *flags = (column.ReadOnly ? (int)DATAGRID_COLUMN_FLAGS.DG_COLUMN_READONLY : 0)
            | (doc.Table.HyperlinkColumns.Contains(index) ? (int)DATAGRID_COLUMN_FLAGS.DG_COLUMN_HYPERLINK : 0);
        return doc.HandOut(column.ColumnName);
    }

    internal static void DataGridMoveColumn(uint hDoc, int from, int to)
    {
        DataGridHostDoc doc = DataGridHost.Doc(hDoc);
        int column = doc.Columns[from];
        doc.Columns.RemoveAt(from);
        doc.Columns.Insert(to, column);
    }

    internal static short DataGridRowIsDeleted(uint hDoc, int rowId)
    {
        DataGridHostDoc doc = DataGridHost.Doc(hDoc);
        DataRow row = doc.Row(rowId);
        return (short)(row == null || doc.Table.Deleted.Contains(row) ? 1 : 0);
    }

    internal static unsafe short DataGridGetValue(uint hDoc, int rowId, int tableColumn, ALLTYPE* value)
    {
        DataGridHostDoc doc = DataGridHost.Doc(hDoc);
        DataRow row = doc.Row(rowId);
        if (row == null)
        {
            return 0;
        }
        DataGridHost.WriteValue(doc, value, doc.Table.Types[tableColumn], row[tableColumn]);
        return 1;
    }

    /// <summary>
    /// Fails, setting an error, on a deleted row, a read-only column or a value the column can't
    /// take.
    /// </summary>
    internal static unsafe short DataGridSetValue(uint hDoc, int rowId, int tableColumn, ALLTYPE* value)
    {
        DataGridHostDoc doc = DataGridHost.Doc(hDoc);
        DataRow row = doc.Row(rowId);
        try
        {
            object cell = DataGridHost.ReadValue(value, doc.Table.Data.Columns[tableColumn].DataType);
            if (row == null || doc.Table.Deleted.Contains(row))
            {
                throw new ArgumentException("row " + rowId + " is deleted");
            }
            row[tableColumn] = cell;
            return 1;
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidCastException || e is OverflowException || e is DataException)
        {
            DataGridHost.Errors.Add(e.Message);
            return 0;
        }
    }

    /// <summary>
    /// Appends a blank row to the table; a custom view shows it too.
    /// </summary>
    internal static short DataGridNewRow(uint hDoc)
    {
        DataGridHostDoc doc = DataGridHost.Doc(hDoc);
        doc.Table.Data.Rows.Add(doc.Table.Data.NewRow());
        return 1;
    }

    /// <summary>
    /// Marks the selected rows of the document deleted; 0 when none is selected.
    /// </summary>
    internal static short DataGridDeleteSelection(uint hDoc)
    {
        DataGridHostDoc doc = DataGridHost.Doc(hDoc);
        bool any = false;
        for (int rowId = 1; rowId <= doc.RowCount; rowId++)
        {
            DataRow row = doc.Row(rowId);
            if (doc.Table.Selected.Remove(row))
            {
                doc.Table.Deleted.Add(row);
                any = true;
            }
        }
        return (short)(any ? 1 : 0);
    }

    /// <summary>
    /// Shows the rows of the table that meet where, in the order of orderBy, as a hidden table;
    /// both null show the table itself. A clause the host can't evaluate sets an error and leaves
    /// what is shown.
    /// </summary>
    internal static unsafe short DataGridSetCustomView(uint hDoc, sbyte* where, sbyte* orderBy)
    {
        DataGridHostDoc doc = DataGridHost.Doc(hDoc);
        DataView view = null;
        if (where != null || orderBy != null)
        {
            try
            {
                view = new DataView(doc.Table.Data, where != null ? new string(where) : "", orderBy != null ? new string(orderBy) : "", DataViewRowState.CurrentRows);
            }
            catch (Exception e) when (e is DataException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                DataGridHost.Errors.Add(e.Message);
                return 0;
            }
        }
        DataGridHost.HiddenTables.Remove(doc.Native->table);
        doc.View = view;
        doc.Native->table = view != null ? DataGridHost.NewTableId() : doc.Table.Id;
        if (view != null)
        {
            DataGridHost.HiddenTables.Add(doc.Native->table);
        }
        return 1;
    }

    /// <summary>
    /// With the select tool the grid handles a click itself (0); another tool acts on the record
    /// (the host notes which) and the click is the host's (1).
    /// </summary>
    internal static short DataGridRecordChosen(uint hDoc, int rowId, int tableColumn, short bDoubleClick)
    {
        if (DataGridHost.CurrentTool == 0)
        {
            return 0;
        }
        DataGridHost.Commands.Add(string.Format("tool {0} on row {1} column {2}{3}", DataGridHost.CurrentTool, rowId, tableColumn, bDoubleClick != 0 ? " (double click)" : ""));
        return 1;
    }

    internal static unsafe void DataGridFilterDialog(int win, sbyte* column)
    {
        DataGridHost.Commands.Add("filter dialog on column " + new string(column));
    }

    internal static unsafe void DataGridSetFont(uint hDoc, sbyte* fontName, double size, short bItalic, short bBold, uint color)
    {
        DataGridHost.Doc(hDoc).Font = string.Format("{0} {1}{2}{3} {4:X6}", new string(fontName), size, bBold != 0 ? " bold" : "", bItalic != 0 ? " italic" : "", color);
    }

    #endregion
}
