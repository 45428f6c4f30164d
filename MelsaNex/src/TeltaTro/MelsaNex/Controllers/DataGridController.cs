using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using TeltaTro.MelsaNex.Controls;
using TeltaTro.MelsaNex.DataAccess;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// Drives the grid of a browser (or redistricter) window over the rows of the host's table:
    /// sets up the view, hands its requests to the row provider and the host, and keeps the sort
    /// and filter the host shows as a custom view of the table.
    /// </summary>
    public abstract class DataGridController : IDataGridController
    {
        private const string InfoCursorName = "InfoCursor";
        private const string HyperlinkCursorName = "HyperlinkCursor";

        private static readonly Dictionary<int, List<DataGridController>> _controllers = new Dictionary<int, List<DataGridController>>();

        protected IDataGridProvider<TeltaTroRow> _dataProvider;
        protected IDataGridView _dataGridView;
        protected bool _isEditedSinceLastSortFilter;
        protected bool _allSelected;
        private bool _noneSelected = true;
        private int _win;
        private HwndSource _hwndSource;
        private VirtualCollection<TeltaTroRow> _collection;
        /// <summary>
        /// The column (position in the provider's columns) at each display index.
        /// </summary>
        private List<int> _displayToActual = new List<int>();
        private readonly CursorBinder _toolCursor = new CursorBinder();
        private readonly CursorBinder _cellCursor = new CursorBinder();
        private bool _dragging;
        private int _headerColumn = -1;
        private readonly List<string> _sortColumns = new List<string>();
        private readonly List<bool> _sortAscending = new List<bool>();
        private readonly List<string> _filterColumns = new List<string>();
        private readonly List<string> _filterClauses = new List<string>();
        private bool _customViewOn;
        private string _lastSortFilterCommand;

        /// <summary>
        /// For a grid of window win that the caller places itself (a layout frame).
        /// </summary>
        protected DataGridController(int win, IDataGridView dataGridView, IDataGridProvider<TeltaTroRow> dataProvider)
        {
            _win = win;
            _dataGridView = dataGridView;
            _dataProvider = dataProvider;
            Initialize();
        }

        /// <summary>
        /// For a grid that fills the host window of hwndSource and follows its size; the window id
        /// comes with RegisterDataGridWindow.
        /// </summary>
        protected DataGridController(HwndSource hwndSource, IDataGridView dataGridView, IDataGridProvider<TeltaTroRow> dataProvider)
        {
            _hwndSource = hwndSource;
            _dataGridView = dataGridView;
            _dataProvider = dataProvider;
            _hwndSource.AddHook(OnWindowMessage);
            Initialize();
        }

        #region Registry

        /// <summary>
        /// A window can have several grids (its own and those embedded in layouts): all stay
        /// registered, and the first is the window's.
        /// </summary>
        public static void RegisterDataGridWindow(int win, DataGridController controller)
        {
            controller._win = win;
            List<DataGridController> controllers;
            if (!_controllers.TryGetValue(win, out controllers))
            {
                controllers = new List<DataGridController>();
                _controllers[win] = controllers;
            }
            controllers.Add(controller);
        }

        public static DataGridController GetDataGridController(int win)
        {
            List<DataGridController> controllers;
            return _controllers.TryGetValue(win, out controllers) ? controllers[0] : null;
        }

        public static void UnregisterAll()
        {
            foreach (DataGridController controller in _controllers.Values.SelectMany(c => c).ToList())
            {
                controller.CleanUpSubscriptions();
                controller.Deinitialize();
            }
            _controllers.Clear();
        }

        #endregion

        #region Members the subclasses give

        public abstract void OnContextMenuRequested();
        public abstract void NotifySelectionChanged(IList added, IList removed, bool bControlKey);
        public abstract void Reset(bool preserveColumnPosition);
        public abstract bool IsSelected(object row);
        public abstract bool IsValid(object row);
        public abstract bool IsBound(object row);
        public abstract void OnSelectionCleared();
        public abstract void CleanUpSubscriptions();

        public virtual bool AllSelected()
        {
            return _allSelected;
        }

        public virtual bool NoneSelected()
        {
            return _noneSelected;
        }

        /// <summary>
        /// The host inserted a row, or changed row id (one-based; -1 for all).
        /// </summary>
        public virtual void UpdateRows(int id, bool bInsert, bool bUnsort)
        {
            _isEditedSinceLastSortFilter = true;
            if (bInsert)
            {
                _dataProvider.InsertRow();
            }
            else
            {
                _dataProvider.UpdateRow(id);
            }
        }

        public virtual bool NewRecord()
        {
            bool success = _dataProvider.NewRow();
            _dataGridView.NewRow();
            return success;
        }

        public virtual void Deinitialize()
        {
            _dataGridView.RowListChanged -= OnRowListChanged;
            _dataGridView.Deinitialize();
            if (_collection != null)
            {
                _collection.Dispose();
                _collection = null;
            }
            if (_hwndSource != null)
            {
                _hwndSource.RemoveHook(OnWindowMessage);
                _hwndSource.Dispose();
                _hwndSource = null;
            }
        }

        /// <summary>
        /// Row updates from the host wait until the drag ends.
        /// </summary>
        public virtual void NotifyDragBegin()
        {
            _dragging = true;
            _dataProvider.DeferUpdates = true;
        }

        public virtual void NotifyDragEnd()
        {
            _dragging = false;
            _dataProvider.DeferUpdates = false;
        }

        protected void MakeFront()
        {
            InteropUtility.RunMapBasicCommand(string.Format("Set Window {0} Front", InteropUtility.MapBasicWindowIDFromWindow(_win)), false, false);
        }

        /// <summary>
        /// (Re)builds the view: a column bound to each of the provider's columns, over the rows of
        /// one collection kept for the controller's life.
        /// </summary>
        protected void SetUpView()
        {
            if (_collection == null)
            {
                _collection = new VirtualCollection<TeltaTroRow>(_dataProvider);
                _dataGridView.CollectionView = CreateCollectionView();
            }
            else
            {
                _dataProvider.Reset();
            }
            _dataGridView.Initialize(false);
            IList<TeltaTroColumn> columns = _dataProvider.Columns;
            _displayToActual = new List<int>();
            for (int i = 0; i < columns.Count; i++)
            {
                string path = "[" + i + "]";
                _dataGridView.AddGridColumn(columns[i], new Binding(path) { Mode = BindingMode.OneWay },
                    new Binding(path) { Mode = BindingMode.TwoWay }, _dataProvider.IsReadOnlyColumn(i));
                _displayToActual.Add(i);
            }
            FrameworkElement element = _dataGridView as FrameworkElement;
            if (element != null && !element.IsLoaded)
            {
                // The view subscribes to its grid's scroll viewer, which exists once it is loaded.
                element.Loaded -= OnViewLoaded;
                element.Loaded += OnViewLoaded;
            }
            else
            {
                _dataGridView.SetSubscriptions();
            }
        }

        /// <summary>
        /// Reads from the host how many of the rows shown are selected.
        /// </summary>
        protected void UpdateSelectionStatus()
        {
            int selected = Module1.DataGridSelectionCount(_dataProvider.GetDataGridDocHandle());
            _noneSelected = selected == 0;
            _allSelected = selected > 0 && selected == _dataProvider.Count;
        }

        #endregion

        #region Display

        public bool IsEmpty
        {
            get { return _dataProvider.Count == 0 || _dataProvider.ColumnsCount == 0; }
        }

        public int LeftmostColumn
        {
            get { return _dataGridView.LeftmostColumn; }
            set { _dataGridView.LeftmostColumn = value; }
        }

        public int TopmostRow
        {
            get { return _dataGridView.TopmostRow; }
            set { _dataGridView.TopmostRow = value; }
        }

        public bool ShowGridLines
        {
            get { return _dataGridView.ShowGridLines; }
            set { _dataGridView.ShowGridLines = value; }
        }

        public bool IsSelectionBased()
        {
            return _dataProvider.IsSelectionBased();
        }

        public IDataGridView GetDataGridView()
        {
            return _dataGridView;
        }

        public void NotifyWinContentsChanged()
        {
            Module1.win_contents_changed(_win);
        }

        public void ResizeColumns(bool bIgnoreUserModifiedColumns, double dScale)
        {
            _dataGridView.ResizeColumns(bIgnoreUserModifiedColumns, dScale);
        }

        /// <summary>
        /// Applies the host's font (size in points) to the grid and tells the provider.
        /// </summary>
        public unsafe bool SetFont(XFONT* pXfont)
        {
            if (pXfont == null)
            {
                return false;
            }
            string family = new string(pXfont->szFontName);
            Color color = InteropUtility.NativeToClrColor(pXfont->col);
            bool italic = pXfont->b1s.fItalic, bold = pXfont->b1s.fBold;
            _dataGridView.SetFontInfo(family, pXfont->itsPointsHigh * 96.0 / 72.0, italic, bold, color);
            _dataProvider.NotifyFontInfo(family, pXfont->itsPointsHigh, italic, bold, color);
            return true;
        }

        public bool SetAlternatingRowColor(uint rowColor)
        {
            _dataGridView.SetAlternatingRowColor(InteropUtility.NativeToClrColor(rowColor));
            return true;
        }

        /// <summary>
        /// Keeps the host's menu check of the toolbar in step with the view.
        /// </summary>
        public void RefreshToolBarMenus()
        {
            Module1.CheckMenu((int)WIN_MENUITEM.WIN_BROWSE_TOOLBAR, (short)(_dataGridView.ShowToolBar ? 1 : 0));
        }

        public void OnCurrentTool()
        {
            _toolCursor.CurrentTool = (MelsaNexTool)Module1.get_current_tool();
            _cellCursor.CurrentTool = MelsaNexTool.selectTool;
            _dataGridView.OnCurrentToolChanged();
        }

        /// <summary>
        /// The current cell's value with its host type; null without a current cell on a valid row.
        /// </summary>
        public AlltypeWrapper CurrentCellValue
        {
            get
            {
                int row, column;
                _dataGridView.GetCurrentCellInfo(out row, out column, false);
                if (row < 0 || row >= _collection.Count || column < 0 || column >= _dataProvider.ColumnsCount)
                {
                    return null;
                }
                TeltaTroRow item = _collection[row];
                return item != null && item.IsValid ? item.CellValue(column) : null;
            }
        }

        public void SelectAll()
        {
            int count = _dataProvider.Count;
            if (count > 0)
            {
                _dataProvider.FireSelectionChanged(1, count, true, true);
            }
            UpdateSelectionStatus();
            _dataGridView.RefreshSelection();
        }

        #endregion

        #region Sort and filter

        /// <summary>
        /// Flips between the custom view and the table's own order; with useMbCommand through the
        /// host's command.
        /// </summary>
        public void Toggle(bool useMbCommand)
        {
            Toggle(!_customViewOn, useMbCommand);
        }

        /// <summary>
        /// Shows the custom view (bOn) or the table's own order. With useMbCommand the host runs it
        /// as a command, which comes back here.
        /// </summary>
        public void Toggle(bool bOn, bool useMbCommand)
        {
            if (useMbCommand)
            {
                InteropUtility.RunMapBasicCommand(string.Format("Set Browse Window {0} Custom View {1}", InteropUtility.MapBasicWindowIDFromWindow(_win), bOn ? "On" : "Off"), true, false);
            }
            else
            {
                ShowCustomView(bOn);
            }
        }

        /// <summary>
        /// Sorts by the columns (the first first); toggleOff keeps the table's own order showing.
        /// </summary>
        public bool Sort(List<string> columNames, List<bool> isAscendings, bool useMbCommand, bool toggleOff)
        {
            SetSorts(columNames, isAscendings);
            return Apply(useMbCommand, toggleOff);
        }

        bool IDataGridController.Sort(List<string> columNames, List<bool> isAscendings, bool useMbCommand)
        {
            return Sort(columNames, isAscendings, useMbCommand, false);
        }

        public void UnSortAll(bool useMbCommand)
        {
            SetSorts(null, null);
            Apply(useMbCommand, !_customViewOn);
        }

        void IDataGridController.UnSort()
        {
            UnSortAll(true);
        }

        /// <summary>
        /// Filters by the where clause of each column, all of them to be met; the operators and
        /// constants they were made of are the host's.
        /// </summary>
        public void Filter(List<string> columnNames, List<string> whereClauses, List<int> operators1, List<string> constants1,
            List<int> operators2, List<string> constants2, List<bool> combineWithOrs, bool useMbCommand, bool toggleOff)
        {
            SetFilters(columnNames, whereClauses);
            Apply(useMbCommand, toggleOff);
        }

        public void SortFilter(List<string> sortColumnNames, List<bool> isAscendings, List<string> filterColumnNames, List<string> whereClauses,
            ECommandType commandType, List<int> operators1, List<string> constants1, List<int> operators2, List<string> constants2,
            List<bool> combineWithOrs, bool useMbCommand, bool toggleOff)
        {
            SetSorts(sortColumnNames, isAscendings);
            SetFilters(filterColumnNames, whereClauses);
            Apply(useMbCommand, toggleOff);
        }

        public void UnFilterAll(bool useMbCommand)
        {
            SetFilters(null, null);
            Apply(useMbCommand, !_customViewOn);
        }

        public void ReApplySortFilters(bool useMbCommand)
        {
            Apply(useMbCommand, !_customViewOn);
        }

        public void ClearSortFilters(bool useMbCommand)
        {
            SetSorts(null, null);
            SetFilters(null, null);
            Apply(useMbCommand, false);
        }

        public bool IsFiltered()
        {
            return _customViewOn && _filterColumns.Count > 0;
        }

        /// <summary>
        /// The command of the last sort or filter; isSortFilterApplied tells whether the custom
        /// view shows, wasSortFilterApplied whether there is a sort or filter at all.
        /// </summary>
        public string GetLastExecutedSortFilter(ref bool isSortFilterApplied, ref bool wasSortFilterApplied)
        {
            isSortFilterApplied = _customViewOn;
            wasSortFilterApplied = HasSortFilter;
            return _lastSortFilterCommand;
        }

        string IDataGridController.GetLastExecutedSort()
        {
            bool isApplied = false, wasApplied = false;
            return GetLastExecutedSortFilter(ref isApplied, ref wasApplied);
        }

        public string GeneratePublicUnsortCommand()
        {
            return string.Format("Set Browse Window {0} Sort Off", InteropUtility.MapBasicWindowIDFromWindow(_win));
        }

        /// <summary>
        /// Drops the sort and filter of columns the table no longer has and shows the sort arrows.
        /// </summary>
        public void RefreshSortFilterHistory()
        {
            List<string> names = _dataProvider.Columns.Select(c => c.Name).ToList();
            for (int i = _sortColumns.Count - 1; i >= 0; i--)
            {
                if (!names.Contains(_sortColumns[i]))
                {
                    _sortColumns.RemoveAt(i);
                    _sortAscending.RemoveAt(i);
                }
            }
            for (int i = _filterColumns.Count - 1; i >= 0; i--)
            {
                if (!names.Contains(_filterColumns[i]))
                {
                    _filterColumns.RemoveAt(i);
                    _filterClauses.RemoveAt(i);
                }
            }
            _dataGridView.ClearSortIcons();
            for (int i = 0; _customViewOn && i < _sortColumns.Count; i++)
            {
                _dataGridView.SetSortIcon(_displayToActual.IndexOf(names.IndexOf(_sortColumns[i])), _sortAscending[i] ? 1 : -1);
            }
        }

        public void ColumnHeaderClicked(int columnIndex, int displayIndex)
        {
            _headerColumn = columnIndex;
            MakeFront();
            InteropUtility.DisplayContextMenu((uint)ButtonPadMenu.BDM_POP_DATAGRID_HEADER_MENU);
        }

        /// <summary>
        /// Sorts by the column of the header menu, ascending for a positive direction.
        /// </summary>
        public void ColumnHeaderSortMenuClicked(int direction)
        {
            if (_headerColumn >= 0)
            {
                Sort(new List<string> { HeaderColumnName }, new List<bool> { direction > 0 }, true, false);
            }
        }

        /// <summary>
        /// Has the host ask for a filter on the column of the header menu.
        /// </summary>
        public unsafe void ColumnHeaderFilterMenuClicked()
        {
            if (_headerColumn >= 0)
            {
                IntPtr name = Marshal.StringToHGlobalAnsi(HeaderColumnName);
                try
                {
                    Module1.DataGridFilterDialog(_win, (sbyte*)name);
                }
                finally
                {
                    Marshal.FreeHGlobal(name);
                }
            }
        }

        public void ColumnHeaderUnFilterMenuClicked()
        {
            int index = _headerColumn >= 0 ? _filterColumns.IndexOf(HeaderColumnName) : -1;
            if (index >= 0)
            {
                _filterColumns.RemoveAt(index);
                _filterClauses.RemoveAt(index);
                Apply(true, !_customViewOn);
            }
        }

        private string HeaderColumnName
        {
            get { return _dataProvider.Columns[_headerColumn].Name; }
        }

        private bool HasSortFilter
        {
            get { return _sortColumns.Count > 0 || _filterColumns.Count > 0; }
        }

        private void SetSorts(List<string> columnNames, List<bool> isAscendings)
        {
            _sortColumns.Clear();
            _sortAscending.Clear();
            if (columnNames != null)
            {
                _sortColumns.AddRange(columnNames);
                _sortAscending.AddRange(isAscendings);
            }
        }

        private void SetFilters(List<string> columnNames, List<string> whereClauses)
        {
            _filterColumns.Clear();
            _filterClauses.Clear();
            if (columnNames != null)
            {
                _filterColumns.AddRange(columnNames);
                _filterClauses.AddRange(whereClauses);
            }
        }

        private string OrderBy()
        {
            return string.Join(", ", _sortColumns.Select((c, i) => _sortAscending[i] ? c : c + " Desc"));
        }

        private string Where()
        {
            return string.Join(" And ", _filterClauses.Select(c => "(" + c + ")"));
        }

        /// <summary>
        /// Records the command of the sort and filter and runs it through the host, or shows them
        /// (unless toggleOff) itself.
        /// </summary>
        private bool Apply(bool useMbCommand, bool toggleOff)
        {
            _lastSortFilterCommand = string.Format("Set Browse Window {0} Sort {1} Filter {2}", InteropUtility.MapBasicWindowIDFromWindow(_win),
                _sortColumns.Count > 0 ? "Order By " + OrderBy() : "Off", _filterColumns.Count > 0 ? "Where " + Where() : "Off");
            if (useMbCommand)
            {
                return InteropUtility.RunMapBasicCommand(_lastSortFilterCommand, true, false);
            }
            _isEditedSinceLastSortFilter = false;
            return ShowCustomView(!toggleOff);
        }

        /// <summary>
        /// Has the host show the sort and filter as a custom view (on, and there is any) or the
        /// table's own order, and rebuilds the view on what it shows.
        /// </summary>
        private unsafe bool ShowCustomView(bool on)
        {
            on = on && HasSortFilter;
            IntPtr where = on && _filterColumns.Count > 0 ? Marshal.StringToHGlobalAnsi(Where()) : IntPtr.Zero;
            IntPtr orderBy = on && _sortColumns.Count > 0 ? Marshal.StringToHGlobalAnsi(OrderBy()) : IntPtr.Zero;
            bool shown;
            try
            {
                shown = Module1.DataGridSetCustomView(_dataProvider.GetDataGridDocHandle(), (sbyte*)where, (sbyte*)orderBy) != 0;
            }
            finally
            {
                Marshal.FreeHGlobal(where);
                Marshal.FreeHGlobal(orderBy);
            }
            if (shown)
            {
                _customViewOn = on;
                Reset(true);
                RefreshSortFilterHistory();
                NotifyWinContentsChanged();
            }
            return shown;
        }

        #endregion

        #region IDataGridController

        public void UserMovedColumn(int oldIndex, int newIndex)
        {
            int column = _displayToActual[oldIndex];
            _displayToActual.RemoveAt(oldIndex);
            _displayToActual.Insert(newIndex, column);
            _dataProvider.UpdateColumnsOrder(oldIndex, newIndex);
            NotifyWinContentsChanged();
        }

        /// <summary>
        /// Delete, outside editing, deletes the selected rows through the host (the grid can't
        /// remove rows itself).
        /// </summary>
        public void NotifyKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Delete && Keyboard.Modifiers == ModifierKeys.None && !_dataGridView.IsEditingItem)
            {
                _dataProvider.DeleteSelection();
                e.Handled = true;
            }
        }

        /// <summary>
        /// A click on a valid row with a tool other than select is the host's.
        /// </summary>
        public bool NotifyRecordChosen(DataGridRow row, int columnNumber)
        {
            TeltaTroRow item = row != null ? row.Item as TeltaTroRow : null;
            return item != null && item.IsValid && columnNumber >= 0 && _dataProvider.HandleRecordChosen(item, ActualColumn(columnNumber));
        }

        public bool NotifyRecordDoubleClick(DataGridRow row, int columnNumber)
        {
            TeltaTroRow item = row != null ? row.Item as TeltaTroRow : null;
            return item != null && item.IsValid && columnNumber >= 0 && _dataProvider.HandleRecordDoubleClick(item, ActualColumn(columnNumber));
        }

        /// <summary>
        /// The cursor resource for the current tool over the column at a display index, or null
        /// for the grid's own.
        /// </summary>
        public string CellCursorName(int columnNumber)
        {
            switch (_toolCursor.CurrentTool)
            {
                case MelsaNexTool.infoTool:
                    return InfoCursorName;
                case MelsaNexTool.hyperLinkTool:
                    return _dataProvider.IsHyperlinkColumn(ActualColumn(columnNumber)) ? HyperlinkCursorName : null;
                default:
                    return null;
            }
        }

        public void OnCellEnter(int columnIndex)
        {
            _cellCursor.CurrentTool = CellCursorName(columnIndex) != null ? _toolCursor.CurrentTool : MelsaNexTool.selectTool;
        }

        public bool IsReadOnlyColumn(int columnNumber)
        {
            return _dataProvider.IsReadOnlyColumn(columnNumber);
        }

        public bool BeepOnReadOnly
        {
            get { return _dataProvider.BeepOnReadOnly; }
        }

        /// <summary>
        /// A row coming into view that may be out of date is read again.
        /// </summary>
        public void NotifyRowLoading(object row, bool bLoading)
        {
            TeltaTroRow item = row as TeltaTroRow;
            if (item != null)
            {
                item.IsBound = bLoading;
                if (bLoading && _dataProvider.IsStale(item))
                {
                    _collection.Refresh(item.RowId - 1);
                }
            }
        }

        public ListCollectionView CreateCollectionView()
        {
            return new ListCollectionView(_collection);
        }

        public bool MenuHasFocus()
        {
            return InteropUtility.ContextMenuShowing;
        }

        /// <summary>
        /// Row updates from the host wait while a row is edited.
        /// </summary>
        public void NotifyStartedEditing(DataGridRow row)
        {
            _dataProvider.DeferUpdates = true;
        }

        public void NotifyDoneEditing()
        {
            _dataProvider.NotifyDoneEditing();
        }

        public int GetNextRow(int start, bool bWrap)
        {
            return _dataProvider.FetchNext(start, true, bWrap);
        }

        public int GetPreviousRow(int start, bool bWrap)
        {
            return _dataProvider.FetchNext(start, false, bWrap);
        }

        public void ReportErrors(bool bImmediate)
        {
            Module1.report_errors((short)(bImmediate ? 1 : 0));
        }

        /// <summary>
        /// The grid took Escape: the host must not take it for an interruption.
        /// </summary>
        public void ClearEscapeKey()
        {
            Module1.clear_escape();
        }

        public void RefreshAllRows()
        {
            _collection.RefreshAll();
        }

        public void GetDpiScaleFactors(Visual visual, ref double horizontalFactor, ref double verticalFactor)
        {
            InteropUtility.GetDPIScaleFactors(visual, ref horizontalFactor, ref verticalFactor);
        }

        public double GetWpfDeviceIndependentPixels()
        {
            return 96.0;
        }

        /// <summary>
        /// Sends the row updates held back once no drag or edit is going on.
        /// </summary>
        public void FlushPendingUpdates()
        {
            if (_dataProvider.DeferUpdates && !_dragging && !_dataGridView.IsEditingItem)
            {
                _dataProvider.DeferUpdates = false;
            }
        }

        public bool UpdatesDeferred()
        {
            return _dataProvider.DeferUpdates;
        }

        #endregion

        private void Initialize()
        {
            _dataGridView.Controller = this;
            _dataGridView.AddCursorTrigger(ToolTrigger(_cellCursor, MelsaNexTool.infoTool), InfoCursorName);
            _dataGridView.AddCursorTrigger(ToolTrigger(_cellCursor, MelsaNexTool.hyperLinkTool), HyperlinkCursorName);
            _dataGridView.AddHeaderCursorTrigger(ToolTrigger(_toolCursor, MelsaNexTool.infoTool), InfoCursorName);
            SetUpView();
            _dataGridView.RowListChanged += OnRowListChanged;
            UIElement element = _dataGridView as UIElement;
            if (element != null)
            {
                element.CommandBindings.Add(new CommandBinding(ApplicationCommands.New, (s, e) => NewRecord(), (s, e) => e.CanExecute = !_dataGridView.IsEditingItem));
            }
        }

        private static DataTrigger ToolTrigger(CursorBinder binder, MelsaNexTool tool)
        {
            return new DataTrigger { Binding = new Binding("CurrentTool") { Source = binder }, Value = tool };
        }

        private int ActualColumn(int displayIndex)
        {
            return displayIndex >= 0 && displayIndex < _displayToActual.Count ? _displayToActual[displayIndex] : displayIndex;
        }

        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            ((FrameworkElement)sender).Loaded -= OnViewLoaded;
            _dataGridView.SetSubscriptions();
        }

        private void OnRowListChanged(object sender, RowListChangedEventArgs e)
        {
            _collection.RefreshVisible(e.TopRow, e.VisibleRowsCount, e.VisibleColumnsCountIncreased);
        }

        /// <summary>
        /// The grid takes the size of the host's window, converted to WPF units.
        /// </summary>
        private IntPtr OnWindowMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_SIZE = 0x0005;
            if (msg == WM_SIZE)
            {
                int size = (int)(long)lParam;
                double horizontal = 1.0, vertical = 1.0;
                GetDpiScaleFactors(_hwndSource.RootVisual, ref horizontal, ref vertical);
                _dataGridView.SetGridSize((size & 0xFFFF) / horizontal, ((size >> 16) & 0xFFFF) / vertical);
            }
            return IntPtr.Zero;
        }
    }
}
