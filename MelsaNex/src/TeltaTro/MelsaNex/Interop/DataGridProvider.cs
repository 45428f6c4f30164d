/*
 * Serves the rows and columns of a browser window to a virtualized grid by reading the host's
 * browser document through its handle. It also passes the grid's edits, selections and clicks back
 * to the host. Providers live in a static registry keyed by window id: RegisterDataGridWindow
 * fills it and GetDataGridProvider reads it. LoadColumns reads column data lazily into parallel
 * lists, and Reset drops them. Fetch builds rows on demand. DeferUpdates gathers row notifications
 * into one update of all rows.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Media;
using TeltaTro.MelsaNex.DataAccess;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The rows and columns of the table a browser window shows, read from and written to the
    /// host's browser document. Rows are numbered by position from 1. Changes reach the grid as
    /// PropertyChanged: "AddRow" for a row appended, "UpdateRow" with a row number for one row
    /// and -1 for all.
    /// </summary>
    public class DataGridProvider : IDataGridProvider<TeltaTroRow>
    {
        /// <summary>
        /// Registering a window id that is already present replaces its provider.
        /// </summary>
        private static readonly Dictionary<int, DataGridProvider> _providers = new Dictionary<int, DataGridProvider>();

        private readonly int _win;
        /// <summary>
        /// The browser document's handle. It is also read directly as a TeltaTroDataGridTable
        /// pointer for the live flag, the selection-based flag and the selection range.
        /// </summary>
        private readonly uint _hDoc;
        /// <summary>
        /// _columns, _tableColumns, _types and _columnFlags are parallel lists indexed by grid
        /// column position. LoadColumns rebuilds all four together whenever _columns is null.
        /// </summary>
        private List<TeltaTroColumn> _columns;
        /// <summary>
        /// The table column number the host returned for each grid column; clicks pass this number
        /// to the host, not the grid position.
        /// </summary>
        private List<int> _tableColumns;
        private List<ALLTYPE_TYPE> _types;
        private List<int> _columnFlags;
        private bool _deferUpdates;
        /// <summary>
        /// Set when UpdateRow is called while updates are deferred, so clearing DeferUpdates knows
        /// whether an update is owed.
        /// </summary>
        private bool _updatePending;

        private DataGridProvider(int win, uint hDoc)
        {
            _win = win;
            _hDoc = hDoc;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static void RegisterDataGridWindow(int win, uint hDoc)
        {
            _providers[win] = new DataGridProvider(win, hDoc);
        }

        public static void UnregisterDataGridWindow(int win)
        {
            _providers.Remove(win);
        }

        public static void UnregisterAll()
        {
            _providers.Clear();
        }

        public static IDataGridProvider<TeltaTroRow> GetDataGridProvider(int win)
        {
            DataGridProvider provider;
            // A window that isn't registered gives null.
            _providers.TryGetValue(win, out provider);
            return provider;
        }

        public int Count
        {
            // Asked of the host on every read, so the count follows rows added or removed there
            // without any notification.
            get { return Module1.DataGridRowCount(_hDoc); }
        }

        public int ColumnsCount
        {
            get { return Columns.Count; }
        }

        /// <summary>
        /// Read from the host once, and again after Reset.
        /// </summary>
        public IList<TeltaTroColumn> Columns
        {
            get
            {
                LoadColumns();
                return _columns;
            }
        }

        public bool IsLiveTable
        {
            get { unsafe { return ((TeltaTroDataGridTable*)_hDoc)->bLive != 0; } }
        }

        /// <summary>
        /// The browser beeps at an edit of a read-only column.
        /// </summary>
        public bool BeepOnReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// While set, row updates are held back; clearing it sends one update of all rows if any
        /// came meanwhile.
        /// </summary>
        public bool DeferUpdates
        {
            get
            {
                return _deferUpdates;
            }
            set
            {
                _deferUpdates = value;
                if (!value && _updatePending)
                {
                    // The flag is cleared before the update is sent; DeferUpdates is already
                    // false, so the event is raised once.
                    _updatePending = false;
                    UpdateRow(-1);
                }
            }
        }

        public TeltaTroRow Fetch(int index)
        {
            // Indexes start at 0 and row ids at 1, so index 0 becomes row 1. An index out of range
            // gives null instead of throwing.
            if (index < 0 || index >= Count)
            {
                return null;
            }
            LoadColumns();
            // The row gets the table column numbers and types of the current columns, so it can
            // read its own values from the host.
            TeltaTroRow row = new TeltaTroRow(_hDoc, index + 1, _tableColumns, _types);
            row.Load();
            return row;
        }

        public int IndexOf(TeltaTroRow item)
        {
            // The reverse of Fetch: row id 1 is index 0, and a null row gives -1.
            return item != null ? item.RowId - 1 : -1;
        }

        /// <summary>
        /// Moves the column in the host's browser; the rows keep their order of values until Reset.
        /// </summary>
        public void UpdateColumnsOrder(int oldIndex, int newIndex)
        {
            Module1.DataGridMoveColumn(_hDoc, oldIndex, newIndex);
        }

        /// <summary>
        /// Hands the range to the host in the document and tells it to select or unselect it.
        /// </summary>
        public unsafe void FireSelectionChanged(int first, int last, bool bSelecting, bool bUnselectPrev)
        {
            // The range and the mode are written into the host's table before the event fires, so
            // the host reads them from there.
            TeltaTroDataGridTable* pTable = (TeltaTroDataGridTable*)_hDoc;
            pTable->selmin = first;
            pTable->selmax = last;
            pTable->bSelecting = (short)(bSelecting ? 1 : 0);
            InteropDataGrid.FireSelectionChanged(_win, _hDoc, bUnselectPrev);
        }

        public bool IsSelected(int rowId)
        {
            return Module1.DataGridIsSelected(_hDoc, rowId) != 0;
        }

        public bool IsSelectionBased()
        {
            unsafe
            {
                return ((TeltaTroDataGridTable*)_hDoc)->bSelectionBased != 0;
            }
        }

        public void InsertRow()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("AddRow"));
        }

        public void UpdateRow(int id)
        {
            // While updates are deferred, any number of calls, even calls naming single rows,
            // collapse into one update of all rows once DeferUpdates is cleared.
            if (_deferUpdates)
            {
                _updatePending = true;
                return;
            }
            OnPropertyChanged(new VirtualCollection<TeltaTroRow>.RowChangedEventArgs("UpdateRow", id));
        }

        public bool NewRow()
        {
            bool created = Module1.DataGridNewRow(_hDoc) != 0;
            if (created)
            {
                // The grid hears of a new row only when the host actually created one.
                InsertRow();
            }
            return created;
        }

        public bool DeleteSelection()
        {
            bool deleted = Module1.DataGridDeleteSelection(_hDoc) != 0;
            if (deleted)
            {
                // After a deletion all rows are refreshed, not only the deleted ones.
                UpdateRow(-1);
            }
            return deleted;
        }

        public unsafe void NotifyFontInfo(string fontFamily, double size, bool bItalic, bool bBold, Color fgColor)
        {
            // The font name is copied into ANSI memory for the host and freed in the finally
            // block, even if the call throws.
            System.IntPtr name = Marshal.StringToHGlobalAnsi(fontFamily);
            try
            {
                Module1.DataGridSetFont(_hDoc, (sbyte*)name, size, (short)(bItalic ? 1 : 0), (short)(bBold ? 1 : 0),
                    InteropUtility.ClrToNativeColor(fgColor));
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }
        }

        public bool HandleRecordChosen(TeltaTroRow row, int columnNumber)
        {
            // The grid's column number is mapped to the host table's column. The last argument is
            // 0 for a choice and 1 for a double click.
            return row != null && Module1.DataGridRecordChosen(_hDoc, row.RowId, TableColumn(columnNumber), 0) != 0;
        }

        public bool HandleRecordDoubleClick(TeltaTroRow row, int columnNumber)
        {
            return row != null && Module1.DataGridRecordChosen(_hDoc, row.RowId, TableColumn(columnNumber), 1) != 0;
        }

        public bool IsHyperlinkColumn(int columnNumber)
        {
            return HasFlag(columnNumber, DATAGRID_COLUMN_FLAGS.DG_COLUMN_HYPERLINK);
        }

        public bool IsReadOnlyColumn(int columnNumber)
        {
            return HasFlag(columnNumber, DATAGRID_COLUMN_FLAGS.DG_COLUMN_READONLY);
        }

        /// <summary>
        /// Ends the hold on updates that editing started.
        /// </summary>
        public void NotifyDoneEditing()
        {
            DeferUpdates = false;
        }

        public bool UpdateRowAttributes(TeltaTroRow rowDest, TeltaTroRow rowSrc)
        {
            if (rowDest == null || rowSrc == null)
            {
                return false;
            }
            rowDest.CopyFrom(rowSrc);
            return true;
        }

        /// <summary>
        /// The first row from start on, forward or backward, that the host hasn't deleted;
        /// wrapping at the ends if asked, -1 when there is none.
        /// </summary>
        public int FetchNext(int start, bool bForward, bool bWrap)
        {
            int count = Count;
            int index = start;
            // At most count positions are tried, so a full wrap visits each row once and a table
            // whose rows are all deleted gives -1. Example: count 5, start 4, forward, row 5
            // deleted: index 5 is past the end, so it wraps to 0 with bWrap and gives -1 without
            // it.
            for (int tried = 0; tried < count; tried++)
            {
                if (index < 0 || index >= count)
                {
                    if (!bWrap)
                    {
                        return -1;
                    }
                    index = bForward ? 0 : count - 1;
                }
                // Host rows are numbered from 1, hence index + 1.
                if (Module1.DataGridRowIsDeleted(_hDoc, index + 1) == 0)
                {
                    return index;
                }
                index += bForward ? 1 : -1;
            }
            return -1;
        }

        public uint GetDataGridDocHandle()
        {
            return _hDoc;
        }

        /// <summary>
        /// The host's table or its columns changed: both are read again.
        /// </summary>
        public void Reset()
        {
            // With the columns dropped, the next Columns, Fetch or column lookup reads them again.
            // While updates are deferred, the refresh waits until DeferUpdates is cleared.
            _columns = null;
            UpdateRow(-1);
        }

        public bool IsBound(TeltaTroRow item)
        {
            return item != null && item.IsBound;
        }

        public void UpdateItem(int index, ref TeltaTroRow item)
        {
            if (item != null)
            {
                // Reloads the existing row object's values from the host in place.
                item.Load();
            }
        }

        public void SetStale(ref TeltaTroRow item, bool isStale)
        {
            if (item != null)
            {
                item.IsStale = isStale;
            }
        }

        public bool IsStale(TeltaTroRow item)
        {
            return item != null && item.IsStale;
        }

        public bool IsInEdit(TeltaTroRow item)
        {
            return item != null && item.IsInEdit;
        }

        private unsafe void LoadColumns()
        {
            if (_columns != null)
            {
                return;
            }
            // The host is asked for the column count only when no columns are loaded, and each
            // list is sized to it.
            int count = Module1.DataGridColumnCount(_hDoc);
            _columns = new List<TeltaTroColumn>(count);
            _tableColumns = new List<int>(count);
            _types = new List<ALLTYPE_TYPE>(count);
            _columnFlags = new List<int>(count);
            for (int i = 0; i < count; i++)
            {
                int tableColumn, flags;
                ALLTYPE_TYPE type;
                // For each grid column the host returns the name and fills in the table column
                // number, the host type and the flags.
                string name = new string(Module1.DataGridColumnInfo(_hDoc, i, &tableColumn, &type, &flags));
                TeltaTroColumn column = new TeltaTroColumn(name, AlltypeWrapper.ToType(type));
                // Columns of numeric host types are right-justified.
                column.RightJustified = TeltaTro.Engine.IsNumber(type);
                // The hyperlink flag takes precedence over the time and datetime formats; date and
                // all other columns keep the default formatting.
                if ((flags & (int)DATAGRID_COLUMN_FLAGS.DG_COLUMN_HYPERLINK) != 0)
                {
                    column.Formatting = ColumnFormatting.HotLink;
                }
                else if (type == ALLTYPE_TYPE.ALLTYPE_TIME)
                {
                    column.Formatting = ColumnFormatting.Time;
                }
                else if (type == ALLTYPE_TYPE.ALLTYPE_DATETIME)
                {
                    column.Formatting = ColumnFormatting.Datetime;
                }
                _columns.Add(column);
                _tableColumns.Add(tableColumn);
                _types.Add(type);
                _columnFlags.Add(flags);
            }
        }

        private int TableColumn(int columnNumber)
        {
            LoadColumns();
            // columnNumber indexes the list directly, so it must lie between 0 and ColumnsCount -
            // 1.
            return _tableColumns[columnNumber];
        }

        private bool HasFlag(int columnNumber, DATAGRID_COLUMN_FLAGS flag)
        {
            LoadColumns();
            // A column number out of range gives false instead of throwing.
            return columnNumber >= 0 && columnNumber < _columnFlags.Count && (_columnFlags[columnNumber] & (int)flag) != 0;
        }

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The handler is copied to a local first, so a listener removed between the null check
            // and the call can't leave a null to call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
