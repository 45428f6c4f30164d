using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using TeltaTro.MelsaNex.Controllers;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Documents;
using TeltaTro.MelsaNex.DataAccess;
using System.Linq;
using System.Timers;
using System.Media;

namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// Interaction logic for DataGridControl.xaml
    /// </summary>
    public sealed partial class DataGridControl : UserControl, IDataGridView, INotifyPropertyChanged, ICloneable<DataGridControl>
    {    
        /// <summary>
        /// Width state per column, indexed by the column's position in dataGrid.Columns: Auto for
        /// content-sized columns, FixedOnContent when DataGridLayoutUpdated pins an auto width to
        /// its measured size, UserSet when the user drags a width, and ResizeNeeded only for a
        /// moment inside ResizeColumns, between its two passes.
        /// </summary>
        private enum TeltaTroColumnWidthType
        {
            Auto,
            FixedOnContent,
            UserSet,
            ResizeNeeded
        }

        /// <summary>
        /// Shared descriptor used to attach and detach a listener for ActualWidth changes on each
        /// column, through dataGrid_ColumnsChanged and ClearColumnSubscriptions, so that user width
        /// drags reach dataGrid_ColumnWidthChanged.
        /// </summary>
        private static readonly DependencyPropertyDescriptor _dpdActualWidthProperty = DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty,
                                                                                                                                 typeof(DataGridColumn));
        /// <summary>
        /// Growth step for the _columnWidth array: it starts with 25 slots and grows by 25 whenever
        /// AddGridColumn needs a slot past the end, so adding the 26th column grows it to 50.
        /// </summary>
        private const int _columnWidthIncrement = 25;

        /// <summary>
        /// DPI scale factors, fetched lazily from the controller; a negative value means not
        /// fetched yet, so HorizontalScaleFactor and VerticalScaleFactor call
        /// CalculateDPIScaleFactors on their first read.
        /// </summary>
        private double _hScaleFactor = -1.0;
        private double _vScaleFactor = -1.0;

        /// <summary>
        /// Header drag state for column reordering: _dragPosition adds up the pointer's horizontal
        /// movement during a drag, and _dragPositionMax is the width of the header area; a drop
        /// left of 0 or past the max counts as a drop at the visible edge, using the two insert
        /// indices worked out when the drag starts.
        /// </summary>
        private double _dragPosition;
        private double _dragPositionMax;
        private int _leftInsertIndex;
        private int _rightInsertIndex;

        /// <summary>
        /// Display index of the column being moved, captured in DataGridColumnReordering and passed
        /// to the controller together with the new index once the move ends.
        /// </summary>
        private int _oldDisplayIndex = -1;

        /// <summary>
        /// Guard flag raised during initialization and around some controller callbacks;
        /// DataGridSelectionChanged, DataGridGotKeyboardFocus, DataGridCollectionChanged and
        /// MaintainScrollToRightEnd ignore events while it is true, and GetFontInfo returns false.
        /// </summary>
        private bool _isInitializing;
        /// <summary>
        /// One-shot hints for DataGridScrollChanged, armed by End, Ctrl+Down, LeftmostColumn,
        /// TopmostRow or a scrollbar thumb drag, and cleared on every key press and scrollbar
        /// press: the first lets a scroll that lands at the scrollable width go all the way to the
        /// right end, and the second lets a scroll that stops near the bottom go all the way down.
        /// </summary>
        private bool _checkForScrollToRightEnd;
        private bool _checkForScrollToBottom;
        /// <summary>
        /// Set when the view was scrolled fully to the right before a resize or a vertical scroll;
        /// DataGridScrollChanged then scrolls back to the right end so the last columns stay in
        /// view.
        /// </summary>
        private bool _forceScrollToRight;
        /// <summary>
        /// Number of realized, visible rows whose items the controller reports as not valid,
        /// counted when a vertical thumb drag starts; DataGridScrollChanged widens its near-bottom
        /// tolerance by this count.
        /// </summary>
        private int _visibleDeletedRowCount;
        /// <summary>
        /// How BeginEditCurrentCell prepares the editing TextBox: leave it alone, put the caret at
        /// the mouse position, or select all of its text.
        /// </summary>
        private enum BeginEditCurrentCellBehavior
        {
            DoNothing,
            PositionCaret,
            SelectAll
        }

        /// <summary>
        /// True from a left press on a row header until the button is released; during this drag
        /// selection the current cell follows the rows being selected, and rows that unload keep
        /// their grid selection.
        /// </summary>
        private bool _bDragging;
        /// <summary>
        /// Width kind for each column, parallel to dataGrid.Columns; only the first
        /// _columnWidthCount slots are in use, and _columnWidthSize is the length allocated.
        /// </summary>
        private TeltaTroColumnWidthType[] _columnWidth;
        private int _columnWidthCount;
        private int _columnWidthSize = _columnWidthIncrement;
        private const double _leftCellMargin = 3.0;
        private const double _rightCellMargin = 3.0;
        private const double _topCellMargin = 1.0;
        /// <summary>
        /// Set while this code changes column widths itself, so that dataGrid_ColumnWidthChanged
        /// does not record those changes as user-set widths.
        /// </summary>
        private bool _updatingColumnWidth;
        /// <summary>
        /// Converter of the last display binding passed to the public AddGridColumn;
        /// CopyGridColumns reuses it when it builds bindings for a clone.
        /// </summary>
        private IValueConverter _displayConverter;
        /// <summary>
        /// Default padding of (3,1,3,1) device-independent pixels, given to display TextBlocks by
        /// the public AddGridColumn.
        /// </summary>
        private readonly Thickness _paddingThickness = new Thickness(_leftCellMargin, _topCellMargin, _rightCellMargin, _topCellMargin);
        /// <summary>
        /// Border of the editing TextBox: 2 pixels in gold, with a margin of -2 on every side, so
        /// the border lies over the cell edge and does not push the text inward.
        /// </summary>
        private readonly Thickness _editBorder = new Thickness(_editBorderThickness);

        private const double _editBorderThickness = 2.0;
        private readonly Thickness _editMargin = new Thickness(-_editBorderThickness);
        private readonly Thickness _noThickness = new Thickness(0.0);
        private readonly Brush _editBorderBrush = Brushes.Gold;

        /// <summary>
        /// Set by DataGridScrollChanged when the grid scrolls horizontally while the current cell
        /// is realized; caret placement and word selection then select all text instead.
        /// BeginEditCurrentCell and PositionCaret clear it first.
        /// </summary>
        private bool _scrollWhileEditing;

        /// <summary>
        /// Debounce timers restarted from DataGridScrollChanged: the row-list timer runs
        /// UpdateRowList after 0.1 s, and the content timer notifies the controller after 1 s once
        /// incremental scrolling has stopped.
        /// </summary>
        private readonly DispatcherTimer _rowListChangedTimer = new DispatcherTimer();
        private readonly DispatcherTimer _contentChangedTimer = new DispatcherTimer();
        /// <summary>
        /// Set on load when the grid is scrolled horizontally and shows a vertical scrollbar; it
        /// lets DataGridScrollChanged undo a jump to the left equal to the scrollbar's width. Every
        /// layout pass after load clears it.
        /// </summary>
        private bool _checkForVerticalScrollBar;
        /// <summary>
        /// Last known current cell as row and column; kept when the grid's own CurrentCell turns
        /// invalid, so GetValidCurrentCell can restore a cell nearby.
        /// </summary>
        private int _currentRow;
        private int _currentColumn;

        /// <summary>
        /// Horizontal caret position kept across a run of Up and Down presses in an editing
        /// TextBox, so the caret stays in the same column; -1 means read it from the caret on the
        /// next vertical move. Most other keys and clicks reset it.
        /// </summary>
        private double _currentLinePosition = -1.0;
        /// <summary>
        /// Last horizontal offset seen by DataGridLayoutUpdated; together with _lastExtentWidth it
        /// decides whether a layout pass pins column widths again.
        /// </summary>
        private double _lastHorizontalOffset = -1.0;
        /// <summary>
        /// Asks the next layout pass to run GetValidCurrentCell once; set after scrolling, resizing
        /// or collection changes, and cleared when used.
        /// </summary>
        private bool _forceCurrentCell = true;
        /// <summary>
        /// Tracks which rows and columns are on screen; created at the end of Initialize, so
        /// UpdateRowList does nothing before then.
        /// </summary>
        private RowListTracker _rowsTracker;
        public event RowListChangedEventHandler RowListChanged;
        /// <summary>
        /// Subscription counters for three handlers. The Subscribe and Unsubscribe helpers keep
        /// each at 0 or 1, so a handler is never attached twice and callers can restore only what
        /// they removed.
        /// </summary>
        private int _iSelChangedHandlerCounter;
        private int _iKeyboardFocusHandlerCounter;
        private int _iLayoutUpdatedHandlerCounter;
        /// <summary>
        /// Inclusive bounds of the word selected by a double-click; while _isWordSelected is true,
        /// dragging extends the selection by whole words from this word.
        /// </summary>
        private int _wordStart = -1;
        private int _wordEnd = -1;
        /// <summary>
        /// Whether SetSubscriptions has attached all event handlers; ClearSubscriptions resets it.
        /// </summary>
        private bool _bSubscribed;
        /// <summary>
        /// Fires 500 ms after a user change to a column width; its Elapsed handler notifies the
        /// controller once and stops the timer.
        /// </summary>
        private readonly System.Timers.Timer _columnWidthChangedTimer = new System.Timers.Timer(500);
        /// <summary>
        /// Last extent width seen by DataGridLayoutUpdated; a change in it, or in
        /// _lastHorizontalOffset, sets off another pinning pass.
        /// </summary>
        private double _lastExtentWidth;
        private bool _isWordSelected;

        /// <summary>
        /// Takes the header, cell, row-header and row styles from the grid's resources and adds to
        /// two of them: an EventSetter on cells that reports the column under the mouse to the
        /// controller, and an arrow cursor on row headers. The width array gets its first 25 slots
        /// here; columns and editing are set up later by Initialize and AddGridColumn.
        /// </summary>
        public DataGridControl()
        {
            ShowSelectionHighlighting = true;

            InitializeComponent();

            dataGrid.ColumnHeaderStyle = (Style)dataGrid.Resources["DGColumnHeaderStyle"];
            dataGrid.CellStyle = (Style)dataGrid.Resources["DGCellStyle"];
            var cellSetter = new EventSetter { Event = MouseEnterEvent, Handler = new MouseEventHandler(MouseEnteredDataGridCell) };
            dataGrid.CellStyle.Setters.Add(cellSetter);
            dataGrid.RowHeaderStyle = (Style)dataGrid.Resources["DGRowHeaderStyle"];
            dataGrid.RowHeaderStyle.Setters.Add(new Setter(CursorProperty, Cursors.Arrow));
            dataGrid.RowStyle = (Style)dataGrid.Resources["DGRowStyle"];

            _columnWidth = new TeltaTroColumnWidthType[_columnWidthSize];

            ColumnBindings = new List<string>();
            ColumnFormattings = new List<ColumnFormatting>();

            dataGrid.IsReadOnly = false;
            dataGrid.CanUserSortColumns = true;
        }

        /// <summary>
        /// Reports the display index of the cell under the mouse to the controller; every cell gets
        /// this handler through the EventSetter added to the cell style.
        /// </summary>
        private void MouseEnteredDataGridCell(object sender, MouseEventArgs e)
        {
            var dgc = (DataGridCell)sender;
            if (dgc != null)
            {
                int col = dgc.Column.DisplayIndex;
                Controller.OnCellEnter(col);
            }
        }

        /// <summary>
        /// Adds a cursor trigger to the cell style. The cursor is read from a TextBlock stored in
        /// the grid's resources under cursorName. Nothing is added if that resource is absent, if
        /// its cursor is null, or if the trigger is neither a DataTrigger nor a Trigger. The
        /// caller's trigger object gets the setter and is added as it is.
        /// </summary>
        public void AddCursorTrigger(TriggerBase triggerBase, string cursorName)
        {
            bool exists = dataGrid.Resources.Contains(cursorName);
            if (exists)
            {
                var cursor = ((TextBlock)dataGrid.Resources[cursorName]).Cursor;
                if (cursor != null)
                {
                    if (triggerBase is DataTrigger)
                    {
                        var dt = (DataTrigger)triggerBase;
                        dt.Setters.Add(new Setter(CursorProperty, cursor));
                    }
                    else if (triggerBase is Trigger)
                    {
                        var trigger = (Trigger)triggerBase;
                        trigger.Setters.Add(new Setter(CursorProperty, cursor));
                    }
                    else
                        return;
                    dataGrid.CellStyle.Triggers.Add(triggerBase);
                }
            }
        }

        /// <summary>
        /// Like AddCursorTrigger but for row headers; only DataTrigger instances are accepted, and
        /// other trigger types are ignored.
        /// </summary>
        public void AddHeaderCursorTrigger(TriggerBase triggerBase, string cursorName)
        {
            bool exists = dataGrid.Resources.Contains(cursorName);
            if (exists)
            {
                var cursor = ((TextBlock)dataGrid.Resources[cursorName]).Cursor;
                if (cursor != null && triggerBase is DataTrigger)
                {
                    var dt = (DataTrigger)triggerBase;
                    dt.Setters.Add(new Setter(CursorProperty, cursor));
                    dataGrid.RowHeaderStyle.Triggers.Add(triggerBase);
                }
            }
        }

        /// <summary>
        /// Gets nearly every decision and notification; most members call it without a null check,
        /// so it has to be set before the grid is used.
        /// </summary>
        public IDataGridController Controller { get; set; }

        /// <summary>
        /// Source of the grid's DataContext; SetSubscriptions listens to its collection changes,
        /// and CloseEdit commits or cancels item edits through it.
        /// </summary>
        public ListCollectionView CollectionView { get; set; }

        /// <summary>
        /// Set by Initialize; columns added through the public AddGridColumn use it for their flow
        /// direction.
        /// </summary>
        public bool RightToLeft { get; private set; }

        /// <summary>
        /// Binding path and formatting of each column, in the order the columns were added, so
        /// index i matches dataGrid.Columns[i] and not a display position.
        /// </summary>
        public List<string> ColumnBindings { get; private set; }

        public List<ColumnFormatting> ColumnFormattings { get; private set; }

        /// <summary>
        /// Makes the grid's selected rows match the controller's selection without sending
        /// DataGridSelectionChanged back to the controller. When the controller has nothing
        /// selected the grid is cleared; otherwise only realized, visible rows with valid items are
        /// updated, and other rows get their state when DataGridLoadingRow runs.
        /// </summary>
        public void RefreshSelection()
        {
            // Nothing to do when both sides are already empty; this skips detaching the handler
            // and walking the visual tree.
            if (Controller.NoneSelected() && dataGrid.SelectedItems.Count == 0)
            {
                return;
            }

            // The handler is detached for the whole update and reattached in finally only if it
            // was attached before, so an exception cannot leave it removed.
            bool needToSubscribe = UnsubscribeFromSelectionChanged();
            try
            {
                if (Controller.NoneSelected() && dataGrid.SelectedItems.Count > 0)
                {
                    dataGrid.UnselectAll();
                }
                else
                {
                    var rowsPresenter = MIVisualTreeHelper.FindChild<DataGridRowsPresenter>(dataGrid);
                    if (rowsPresenter != null)
                    {
                        foreach (DataGridRow dgRow in rowsPresenter.Children)
                        {
                            if (dgRow != null && dgRow.Visibility == Visibility.Visible && Controller.IsValid(dgRow.Item))
                            {
                                dgRow.IsSelected = Controller.IsSelected(dgRow.Item);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (needToSubscribe)
                {
                    SubscribeToSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Stops forwarding grid selection changes; EnableSelection reattaches the handler and then
        /// reloads the selection from the controller.
        /// </summary>
        public void DisableSelection()
        {
            UnsubscribeFromSelectionChanged();
        }

        public void EnableSelection()
        {
            SubscribeToSelectionChanged();
            RefreshSelection();
        }

        /// <summary>
        /// Attaches the handler only when the counter is 0, so repeated calls never add a second
        /// handler.
        /// </summary>
        private void SubscribeToSelectionChanged()
        {
            if (_iSelChangedHandlerCounter == 0)
            {
                dataGrid.SelectionChanged += DataGridSelectionChanged;
                _iSelChangedHandlerCounter++;
            }
        }

        /// <summary>
        /// Returns true only when it really removed the handler; callers keep that value and
        /// subscribe again only in that case, so a handler that was already off stays off.
        /// </summary>
        private bool UnsubscribeFromSelectionChanged()
        {
            if (_iSelChangedHandlerCounter > 0)
            {
                dataGrid.SelectionChanged -= DataGridSelectionChanged;
                _iSelChangedHandlerCounter--;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Attaches two focus handlers together, one on the inner grid and one on this control,
        /// under a single counter.
        /// </summary>
        private void SubscribeToGotKeyboardFocus()
        {
            if (_iKeyboardFocusHandlerCounter == 0)
            {
                dataGrid.GotKeyboardFocus += DataGridGotKeyboardFocus;
                GotKeyboardFocus += DataGridControlGotKeyBoardFocus;
                _iKeyboardFocusHandlerCounter++;
            }
        }

        private bool UnsubscribeFromGotKeyboardFocus()
        {
            if (_iKeyboardFocusHandlerCounter > 0)
            {
                dataGrid.GotKeyboardFocus -= DataGridGotKeyboardFocus;
                GotKeyboardFocus -= DataGridControlGotKeyBoardFocus;
                _iKeyboardFocusHandlerCounter--;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same pattern for the layout handler; ResizeColumns, LeftmostColumn and
        /// GetValidCurrentCell take it off while they change layout themselves.
        /// </summary>
        private void SubscribeToLayoutUpdated()
        {
            if (_iLayoutUpdatedHandlerCounter == 0)
            {
                dataGrid.LayoutUpdated += DataGridLayoutUpdated;
                _iLayoutUpdatedHandlerCounter++;
            }
        }

        private bool UnsubscribeFromLayoutUpdated()
        {
            if (_iLayoutUpdatedHandlerCounter > 0)
            {
                dataGrid.LayoutUpdated -= DataGridLayoutUpdated;
                _iLayoutUpdatedHandlerCounter--;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tells the controller that a row container was loaded or unloaded; rows with no item
        /// index (GetIndex returns -1) or with a null item are skipped.
        /// </summary>
        private void NotifyRowLoading(DataGridRow row, bool bLoading)
        {
            if (row != null && row.GetIndex() != -1 && row.Item != null)
            {
                Controller.NotifyRowLoading(row.Item, bLoading);
            }
        }

        /// <summary>
        /// Recomputes the visible block of rows and columns and raises RowListChanged when the
        /// tracker reports a change or when force is true. The last visible column comes from
        /// DataGridHelper.CalculateSize, starting at ColumnDisplayIndex and the top row; for
        /// example a first visible column of 2 and a last of 5 give 4 columns. _isInitializing is
        /// held true during the update and then restored.
        /// </summary>
        private void UpdateRowList(bool force)
        {
            var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(dataGrid);
            if (_rowsTracker != null && sv != null)
            {
                bool valueSave = _isInitializing;
                _isInitializing = true;
                var actualSize = new Size(sv.ViewportWidth, sv.ViewportHeight);
                int iColEnd = DataGridHelper.CalculateSize(dataGrid,
                                                           sv.ViewportWidth, sv.ViewportHeight,
                                                           ColumnDisplayIndex, (int)sv.VerticalOffset,
                                                           ref actualSize);
                int numColumns = iColEnd - ColumnDisplayIndex + 1;
                if (_rowsTracker.TrackRows(sv, ColumnDisplayIndex, numColumns) || force)
                {
                    OnRowListChanged(new RowListChangedEventArgs(_rowsTracker));
                }
                _isInitializing = valueSave;

            }
        }

        /// <summary>
        /// Gives one row-list update per burst of scrolling: DataGridScrollChanged starts the timer
        /// only when it is idle, and this tick stops it.
        /// </summary>
        private void DataGridRowListChangedTimerTick(object sender, EventArgs e)
        {
            var timer = sender as DispatcherTimer;
            if (timer != null)
            {
                UpdateRowList(false);
                timer.Stop();
            }
        }

        private void OnRowListChanged(RowListChangedEventArgs e)
        {
            if (RowListChanged != null)
            {
                RowListChanged(this, e);
            }
        }

        /// <summary>
        /// When a row container is recycled, its item is removed from the grid's SelectedItems with
        /// the selection handler detached, so the container does not carry a selection over to
        /// another item. The controller's selection is not touched, and DataGridLoadingRow applies
        /// it again. During a row-header drag the grid selection is left as it is.
        /// </summary>
        private void DataGridUnloadingRow(object sender, DataGridRowEventArgs e)
        {
            if (e.Row != null)
            {
                if (!_bDragging && ShowSelectionHighlighting && dataGrid.SelectedItems.Contains(e.Row.Item))
                {
                    bool needToSubscribe = UnsubscribeFromSelectionChanged();
                    dataGrid.SelectedItems.Remove(e.Row.Item);
                    if (needToSubscribe)
                    {
                        SubscribeToSelectionChanged();
                    }
                }

                NotifyRowLoading(e.Row, false);
            }
        }

        /// <summary>
        /// Copies the controller's selection state onto the newly realized row, then notifies the
        /// controller.
        /// </summary>
        private void DataGridLoadingRow(object sender, DataGridRowEventArgs e)
        {
            if (ShowSelectionHighlighting)
            {
                RefreshRowSelection(e.Row);
            }

            NotifyRowLoading(e.Row, true);
        }

        /// <summary>
        /// Sets one row's IsSelected from the controller with the selection handler detached, so
        /// the change does not come back as a user selection.
        /// </summary>
        private void RefreshRowSelection(DataGridRow dgRow)
        {
            if (dgRow != null)
            {
                bool needToSubscribe = UnsubscribeFromSelectionChanged();
                try
                {
                    dgRow.IsSelected = Controller.IsSelected(dgRow.Item);
                }
                finally
                {
                    if (needToSubscribe)
                    {
                        SubscribeToSelectionChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the collection view, so CollectionView must be set; Clone uses it to give a copy
        /// its own view while an item is being edited.
        /// </summary>
        public bool IsEditingItem
        {
            get
            {
                return CollectionView.IsEditingItem;
            }
        }

        /// <summary>
        /// Lets callers suppress event handling during their own bulk changes; Initialize sets and
        /// clears it on its own.
        /// </summary>
        public bool IsInitializing
        {
            get
            {
                return _isInitializing;
            }
            set
            {
                _isInitializing = value;
            }
        }

        /// <summary>
        /// Builds a copy that shares the controller. When an item is being edited, the copy gets a
        /// fresh view from the controller instead of the view under edit. Order matters: control
        /// settings and fonts come first, then Initialize clears the copy's columns and turns
        /// adding and deleting rows back on, the data context is set, and CopyGridColumns rebuilds
        /// the columns in this grid's display order. Reordering, resizing and sorting stay off in
        /// the copy.
        /// </summary>
        public DataGridControl Clone()
        {
            var clone = new DataGridControl
                {
                    CollectionView = IsEditingItem ? Controller.CreateCollectionView() : CollectionView,
                    Controller = Controller
                };
            CopyDataGridControlSettings(this, clone);
            CopyDataGridFontSettings(dataGrid, clone.dataGrid);
            CopyDataGridAlternatingRowColorSetting(dataGrid, clone.dataGrid);
            Initialize(clone);
            SetDefaultViewForDataContext(clone);
            CopyGridColumns(this, clone);
            return clone;
        }

        /// <summary>
        /// Explicit ICloneable form, returning the typed clone.
        /// </summary>
        object ICloneable.Clone()
        {
            DataGridControl clone = Clone();
            return clone;
        }

        /// <summary>
        /// Prepares the control for a new set of columns: it clears existing columns, allows
        /// adding, deleting and editing, binds DataContext to the default view of CollectionView,
        /// and last creates the row tracker that UpdateRowList needs.
        /// </summary>
        public void Initialize(bool rightToLeft)
        {
            // Do everything with _isInitializing=true,
            // so the user doesn't hit a triggered method
            // by accident.
            _isInitializing = true;

            RightToLeft = rightToLeft;
            Initialize(this);
            SetDefaultViewForDataContext(this);

            _isInitializing = false;

            _rowsTracker = new RowListTracker(dataGrid);
        }

        /// <summary>
        /// Shared by Initialize(bool) and Clone; leaves the grid with no columns and with adding,
        /// deleting and editing allowed.
        /// </summary>
        private static void Initialize(DataGridControl dataGridControl)
        {
            ClearColumns(dataGridControl);
            dataGridControl.dataGrid.CanUserAddRows = true;
            dataGridControl.dataGrid.CanUserDeleteRows = true;
            dataGridControl.dataGrid.IsReadOnly = false;
        }

        /// <summary>
        /// Width listeners are removed before Columns.Clear, because clearing an
        /// ObservableCollection raises a Reset with no OldItems, and dataGrid_ColumnsChanged would
        /// then not detach them. The two parallel lists are emptied along with the columns.
        /// </summary>
        private static void ClearColumns(DataGridControl dataGridControl)
        {
            dataGridControl.ClearColumnSubscriptions();
            foreach (DataGridColumn dgc in dataGridControl.dataGrid.Columns)
            {
                BindingOperations.ClearAllBindings(dgc);
            }
            dataGridControl.dataGrid.Columns.Clear();
            dataGridControl.ColumnBindings.Clear();
            dataGridControl.ColumnFormattings.Clear();
        }

        /// <summary>
        /// Tears the control down: it commits any edit while CollectionView still exists, detaches
        /// every handler while dataGrid is still set, disposes the width timer, then clears
        /// columns, styles, resources and references. Afterwards dataGrid is null, so any member
        /// that touches the grid throws and the instance cannot be used again.
        /// </summary>
        public void Deinitialize()
        {
            CloseEdit(true);
            ClearSubscriptions();
            dataGrid.ItemsSource = null;
            dataGrid.ColumnHeaderStyle = null;
            dataGrid.CellStyle = null;
            dataGrid.RowHeaderStyle = null;
            dataGrid.RowStyle = null;
            _columnWidthChangedTimer.Dispose();
            ClearColumns(this);
            CollectionView = null;
            DataContext = null;
            Controller = null;
            Array.Resize(ref _columnWidth, 0);
            _columnWidth = null;
            _rowsTracker = null;
            dataGrid.Resources.Clear();
            dataGrid.Resources = null;
            dataGrid = null;
            Resources.Clear();
            Resources = null;
        }

        /// <summary>
        /// Mirror of SetSubscriptions; it also unhooks the collection view and whatever inner
        /// ScrollViewer is found at call time, and resets _bSubscribed so SetSubscriptions can
        /// attach again.
        /// </summary>
        private void ClearSubscriptions()
        {
            LostKeyboardFocus -= DataGridControlLostKeyBoardFocus;
            _columnWidthChangedTimer.Elapsed -= ColumnWidthChangedTimerElapsed;
            dataGrid.ColumnHeaderDragStarted -= DataGridColumnHeaderDragStarted;
            dataGrid.ColumnHeaderDragDelta -= DataGridColumnHeaderDragDelta;
            dataGrid.ColumnReordered -= DataGridColumnReordered;
            dataGrid.ColumnReordering -= DataGridColumnReordering;
            dataGrid.Columns.CollectionChanged -= dataGrid_ColumnsChanged;
            dataGrid.Loaded -= DataGridLoaded;
            dataGrid.LoadingRow -= DataGridLoadingRow;
            dataGrid.UnloadingRow -= DataGridUnloadingRow;
            dataGrid.PreviewMouseLeftButtonDown -= DataGridPreviewMouseLeftButtonDown;
            dataGrid.PreviewMouseLeftButtonUp -= DataGridPreviewMouseLeftButtonUp;
            dataGrid.PreviewMouseRightButtonUp -= DataGridPreviewMouseRightButtonUp;
            dataGrid.PreviewMouseMove -= DataGridPreviewMouseMove;
            dataGrid.MouseLeftButtonUp -= DataGridMouseButtonUp;
            dataGrid.MouseRightButtonUp -= DataGridMouseButtonUp;
            UnsubscribeFromSelectionChanged();
            dataGrid.PreviewKeyDown -= DataGridPreviewKeyDown;
            UnsubscribeFromLayoutUpdated();
            dataGrid.PreparingCellForEdit -= DataGridPreparingCellForEdit;
            UnsubscribeFromGotKeyboardFocus();
            INotifyCollectionChanged incc = CollectionView;
            if (incc != null)
            {
                incc.CollectionChanged -= DataGridCollectionChanged;
            }
            var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(dataGrid);
            if (sv != null)
            {
                sv.ScrollChanged -= DataGridScrollChanged;
            }
            dataGrid.CurrentCellChanged -= DataGridCurrentCellChanged;
            _contentChangedTimer.Tick -= DataGridContentChangedTimerTick;
            dataGrid.PreviewKeyUp -= DataGridPreviewKeyUp;
            _rowListChangedTimer.Tick -= DataGridRowListChangedTimerTick;
            dataGrid.Sorting -= DataGridSorted;
            _bSubscribed = false;
        }

        /// <summary>
        /// Attaches every grid, timer and focus handler once. The CollectionView and the inner
        /// ScrollViewer are hooked only if they exist at call time; _bSubscribed becomes true
        /// either way, so later calls do not hook a ScrollViewer that was absent the first time.
        /// </summary>
        public void SetSubscriptions()
        {
            if (!_bSubscribed)
            {
                LostKeyboardFocus += DataGridControlLostKeyBoardFocus;
                _columnWidthChangedTimer.Elapsed += ColumnWidthChangedTimerElapsed;
                dataGrid.ColumnHeaderDragStarted += DataGridColumnHeaderDragStarted;
                dataGrid.ColumnHeaderDragDelta += DataGridColumnHeaderDragDelta;
                dataGrid.ColumnReordered += DataGridColumnReordered;
                dataGrid.ColumnReordering += DataGridColumnReordering;
                dataGrid.Columns.CollectionChanged += dataGrid_ColumnsChanged;
                dataGrid.Loaded += DataGridLoaded;
                dataGrid.LoadingRow += DataGridLoadingRow;
                dataGrid.UnloadingRow += DataGridUnloadingRow;
                dataGrid.PreviewMouseLeftButtonDown += DataGridPreviewMouseLeftButtonDown;
                dataGrid.PreviewMouseLeftButtonUp += DataGridPreviewMouseLeftButtonUp;
                dataGrid.PreviewMouseRightButtonUp += DataGridPreviewMouseRightButtonUp;
                dataGrid.PreviewMouseMove += DataGridPreviewMouseMove;
                dataGrid.MouseLeftButtonUp += DataGridMouseButtonUp;
                dataGrid.MouseRightButtonUp += DataGridMouseButtonUp;
                SubscribeToSelectionChanged();
                dataGrid.PreviewKeyDown += DataGridPreviewKeyDown;
                SubscribeToLayoutUpdated();
                dataGrid.PreparingCellForEdit += DataGridPreparingCellForEdit;
                SubscribeToGotKeyboardFocus();
                INotifyCollectionChanged incc = CollectionView;
                if (incc != null)
                {
                    incc.CollectionChanged += DataGridCollectionChanged;
                }
                var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(dataGrid);
                if (sv != null)
                {
                    sv.ScrollChanged += DataGridScrollChanged;
                }
                dataGrid.CurrentCellChanged += DataGridCurrentCellChanged;
                _contentChangedTimer.Tick += DataGridContentChangedTimerTick;
                dataGrid.PreviewKeyUp += DataGridPreviewKeyUp;
                _rowListChangedTimer.Tick += DataGridRowListChangedTimerTick;
                dataGrid.Sorting += DataGridSorted;
                _bSubscribed = true;
            }
        }

        /// <summary>
        /// Takes over sorting from column headers: marking the event handled stops the DataGrid's
        /// own sort, and the controller receives both the column's position in Columns and its
        /// display index.
        /// </summary>
        private void DataGridSorted(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;
            if (e.Column != null)
            {
                int colIndex = 0;
                for (; colIndex < dataGrid.Columns.Count; colIndex++)
                {
                    if (dataGrid.Columns[colIndex] == e.Column)
                    {
                        break;
                    }
                }
                if (colIndex < dataGrid.Columns.Count)
                {
                    Controller.ColumnHeaderClicked(colIndex, e.Column.DisplayIndex);
                }
            }
        }

        /// <summary>
        /// True while keyboard navigation, a scrollbar repeat button or a row-header drag is moving
        /// the view; key-up and mouse-up clear it, and the content timer waits until it is false.
        /// </summary>
        private bool IncrementallyScrolling { get; set; }

        /// <summary>
        /// Ticks one second after scrolling; it notifies the controller and stops only once
        /// incremental scrolling has ended, and otherwise keeps running and checks again on the
        /// next tick.
        /// </summary>
        private void DataGridContentChangedTimerTick(object sender, EventArgs e)
        {
            Mutex mtx = new Mutex();
            mtx.WaitOne();
            var timer = sender as DispatcherTimer;
            if (timer != null && !IncrementallyScrolling)
            {
                NotifyWinContentsChanged();
                timer.Stop();
            }
            mtx.ReleaseMutex();
        }

        /// <summary>
        /// After a key is released in an editing TextBox, moves the selection anchor to the caret
        /// unless a selection still ends exactly at the anchor. With the anchor at 5, a selection
        /// from 2 to 5 keeps it, while an empty selection moves it to the caret.
        /// </summary>
        private void DataGridPreviewKeyUp(object sender, KeyEventArgs e)
        {
            IncrementallyScrolling = false;
            if (e.OriginalSource is TextBox)
            {
                var tb = e.OriginalSource as TextBox;
                if (tb != null && (tb.SelectionLength == 0 || tb.SelectionStart + tb.SelectionLength != SelectAnchorPosition))
                {
                    SelectAnchorPosition = tb.CaretIndex;
                }
            }
        }

        /// <summary>
        /// When the inner grid gains focus after load, sets up a valid current cell again if the
        /// grid has none, or if focus went somewhere other than the editing TextBox or the current
        /// cell itself.
        /// </summary>
        private void DataGridGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var dg = sender as DataGrid;
            if (dg != null && IsLoaded && !_isInitializing)
            {
                var dgc = FindGridCell(dg, dg.CurrentCell);
                if (!dg.CurrentCell.IsValid || (!(e.NewFocus is TextBox) && e.NewFocus != dgc))
                {
                    GetValidCurrentCell(dg, false);
                }
            }
        }

        /// <summary>
        /// Static handler on this control's own GotKeyboardFocus. Focus on the control itself is
        /// passed on to the inner grid, and focus on a descendant looks up the control that owns
        /// it. Either way the row list is refreshed with force, so RowListChanged is raised even
        /// when the visible rows did not change.
        /// </summary>
        private static void DataGridControlGotKeyBoardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var dgc = e.NewFocus as DataGridControl;
            if (dgc != null && dgc.dataGrid != null)
            {
                dgc.dataGrid.Focus();
            }
            else
            {
                var newFocus = e.NewFocus as Visual;
                if (newFocus != null)
                {
                    dgc = MIVisualTreeHelper.FindParent<DataGridControl>(newFocus);
                }
            }

            if (dgc != null && dgc.dataGrid != null)
            {
                dgc.UpdateRowList(true);
            }
        }

        /// <summary>
        /// Runs when focus leaves the control. If focus left an editing TextBox, the edit is
        /// committed, unless the controller's menu has focus or a context menu opened over that
        /// same focused TextBox. The current cell is then made the grid's logical focus, so focus
        /// coming back lands on it, and the controller is told that editing is done.
        /// </summary>
        private void DataGridControlLostKeyBoardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var myDataGridControl = sender as DataGridControl;
            if (myDataGridControl != null)
            {
                var tb = e.OldFocus as TextBox;
                if (tb != null && !myDataGridControl.Controller.MenuHasFocus())
                {
                    bool bShowingContext = e.NewFocus is ContextMenu && tb == FocusManager.GetFocusedElement(myDataGridControl);
                    if (!bShowingContext)
                    {
                        myDataGridControl.CloseEdit(true);
                        tb.UpdateLayout();
                    }
                }
                if (myDataGridControl.dataGrid != null)
                {
                    if (myDataGridControl.dataGrid.CurrentCell.IsValid)
                    {
                        var dgc = FindGridCell(myDataGridControl.dataGrid, myDataGridControl.dataGrid.CurrentCell);
                        if (dgc != null)
                        {
                            FocusManager.SetFocusedElement(myDataGridControl.dataGrid, dgc);
                        }
                    }
                }
                myDataGridControl.Controller.NotifyDoneEditing();
                /*
                 * This is because in QVTB and Data Tools (Attribute dialog?),
                 * close the window while a cell is being edited, causes a crash. This is because the code at 
                 * this point in the execution is being called after the STA thread has been released.
                 */
                if (e.NewFocus == null)
                {
                    IncrementallyScrolling = false;
                }
            }
        }

        /// <summary>
        /// Returns the character index on the given line at the remembered horizontal position, or
        /// -1. On the first vertical move xPos is -1 and is set from the current caret's X, written
        /// back through ref, so later Up or Down presses aim at the same X even across shorter
        /// lines. The target point sits at the vertical middle of the line's first character.
        /// </summary>
        private int MoveToLine(TextBox textBox, int line, ref double xPos, int currentIndex)
        {
            // target line could be past the end
            if (line < 0 || line >= textBox.LineCount)
            {
                return -1;
            }

            // and the middle of that line, which should be on the screen
            int start = textBox.GetCharacterIndexFromLineIndex(line);
            Rect r = textBox.GetRectFromCharacterIndex(start, false /* leading edge */);
            double yVal = r.Top + (r.Bottom - r.Top) / 2;
            if (xPos == -1)
            {
                // back to start of the line
                if (currentIndex < 0 || currentIndex > textBox.Text.Length)
                {
                    return -1;
                }

                Rect curRect = textBox.GetRectFromCharacterIndex(currentIndex, false /* leading edge */);
                xPos = curRect.X;
            }
            else if (xPos < 0 || xPos > textBox.Width)
            {
                return -1;
            }

            var target = new Point(xPos, yVal);
            // and try to move to position
            return GetTextPosition(textBox, target);
        }

        /// <summary>
        /// Caret movement inside an editing TextBox, run before the cell navigation. Keys handled
        /// here stay within the text. Right or Left at the end or start of the text, Up on the
        /// first line, Down on the last, and any arrow while all text is selected are not handled,
        /// so DataGridPreviewKeyDownWhenEditing moves to another cell.
        /// </summary>
        private void DataGridPreviewKeyDownInTextBox(TextBox textBox, KeyEventArgs e)
        {
            bool bControl = ((int)Keyboard.Modifiers & (int)ModifierKeys.Control) > 0;

            switch (e.Key)
            {
                // Ctrl+Enter inserts a line feed instead of ending the edit, replacing any
                // selection: text "abc" with "b" selected becomes "a", line feed, "c", with the
                // caret at 2. Plain Enter is left for the cell navigation.
                case Key.Enter:
                    {
                        if (bControl)
                        {
                            if (textBox.SelectionLength == 0)
                            {
                                int index = textBox.CaretIndex;
                                textBox.Text = textBox.Text.Insert(index, "\n");
                                textBox.CaretIndex = index + 1;
                            }
                            else
                            {
                                int index = textBox.SelectionStart;
                                string s = textBox.Text.Remove(index, textBox.SelectionLength);
                                textBox.Text = s.Insert(index, "\n");
                                textBox.CaretIndex = index + 1;
                            }
                            e.Handled = true;
                        }
                        _currentLinePosition = -1.0;
                    }
                    break;
                // Puts the caret one past the end of the selection, or one past the caret; in
                // "abcd" with "bc" selected the caret goes to 4.
                case Key.Right:
                    {
                        if (Keyboard.Modifiers == ModifierKeys.None)
                        {
                            if (textBox.SelectionLength != textBox.Text.Length)
                            {
                                if (textBox.CaretIndex != textBox.Text.Length)
                                {
                                    int curIndex = textBox.SelectionLength > 0 ? textBox.SelectionStart + textBox.SelectionLength : textBox.CaretIndex;
                                    textBox.CaretIndex = curIndex + 1;
                                    e.Handled = true;
                                }
                            }
                        }
                        _currentLinePosition = -1.0;
                    }
                    break;
                // Steps back one character, or two when one step would land between a carriage
                // return and its line feed; in "ab", CR, LF, "cd" with the caret at 4, the caret
                // goes to 2.
                case Key.Left:
                    {
                        if (Keyboard.Modifiers == ModifierKeys.None)
                        {
                            if (textBox.SelectionLength != textBox.Text.Length)
                            {
                                if (textBox.CaretIndex != 0)
                                {
                                    int curIndex = textBox.SelectionLength > 0 ? textBox.SelectionStart + textBox.SelectionLength : textBox.CaretIndex;
                                    if (curIndex >= 2
                                        && textBox.Text[curIndex - 2] == '\r'
                                        && textBox.Text[curIndex - 1] == '\n')
                                    {
                                        textBox.CaretIndex = curIndex - 2;
                                    }
                                    else
                                    {
                                        textBox.CaretIndex = curIndex - 1;
                                    }
                                    e.Handled = true;
                                }
                            }
                        }
                        _currentLinePosition = -1.0;
                    }
                    break;
                // Up and Down return early without resetting _currentLinePosition, so a run of
                // vertical moves keeps its X; with a modifier held the remembered X is dropped and
                // the key goes on to the grid.
                case Key.Up:
                    {
                        if (Keyboard.Modifiers == ModifierKeys.None)
                        {
                            if (textBox.SelectionLength != textBox.Text.Length && textBox.LineCount > 1)
                            {
                                int curIndex = textBox.SelectionLength > 0 ? textBox.SelectionStart + textBox.SelectionLength : textBox.CaretIndex;
                                int currLine = textBox.GetLineIndexFromCharacterIndex(curIndex);
                                if (currLine > 0)
                                {
                                    textBox.CaretIndex = MoveToLine(textBox, currLine - 1, ref _currentLinePosition, curIndex);
                                    e.Handled = true;
                                    return;
                                }
                            }
                        }
                        else
                        {
                            _currentLinePosition = -1.0;
                            return;
                        }
                    }
                    break;
                case Key.Down:
                    {
                        if (Keyboard.Modifiers == ModifierKeys.None)
                        {
                            if (textBox.SelectionLength != textBox.Text.Length && textBox.LineCount > 1)
                            {
                                int curIndex = textBox.SelectionLength > 0 ? textBox.SelectionStart + textBox.SelectionLength : textBox.CaretIndex;
                                int currLine = textBox.GetLineIndexFromCharacterIndex(curIndex);
                                if (currLine < (textBox.LineCount - 1))
                                {
                                    textBox.CaretIndex = MoveToLine(textBox, currLine + 1, ref _currentLinePosition, curIndex);
                                    e.Handled = true;
                                    return;
                                }
                            }
                        }
                        else
                        {
                            _currentLinePosition = -1.0;
                            return;
                        }
                    }
                    break;
                default:
                    _currentLinePosition = -1.0;
                    break;
            }
        }

        /// <summary>
        /// Key handling while a cell is in edit mode. The controller sees the key first, then the
        /// TextBox caret logic; only keys that neither of them handles move the edit. Tab,
        /// Shift+Tab, Right and Left go to the next or previous editable cell, and Up, Down, Enter
        /// and Shift+Enter go to the same column in another row, each committing the current edit
        /// first. Escape cancels the edit. The target cell is then opened for editing with its text
        /// selected.
        /// </summary>
        private void DataGridPreviewKeyDownWhenEditing(DataGrid myDataGrid, DataGridCell dgc, KeyEventArgs e)
        {
            Controller.NotifyKeyDown(e);
            if (!e.Handled)
            {
                var tb = MIVisualTreeHelper.FindChild<TextBox>(dgc);
                if (tb != null)
                {
                    DataGridPreviewKeyDownInTextBox(tb, e);
                }
            }

            if (!e.Handled && myDataGrid != null && dgc != null)
            {
                // The row comes from the current cell's item and not from dgc, so rowIndex is the
                // item's position in the grid.
                var dgr = myDataGrid.ItemContainerGenerator.ContainerFromItem(myDataGrid.CurrentCell.Item) as DataGridRow;
                if (dgr != null)
                {
                    int rowIndex = dgr.GetIndex();
                    DataGridCell cell = null;
                    switch (e.Key)
                    {                        
                        case Key.Tab:
                            switch (Keyboard.Modifiers)
                            {
                                case ModifierKeys.None: // tab
                                    // The next editable cell is looked up before CloseEdit
                                    // commits, from the row and display index of the cell being
                                    // left.
                                    cell = GetNextEditableCell(myDataGrid, rowIndex, dgc.Column.DisplayIndex);
                                    CloseEdit(true);
                                    break;
                                case ModifierKeys.Shift: // shift tab
                                    cell = GetPreviousEditableCell(myDataGrid, rowIndex, dgc.Column.DisplayIndex);
                                    CloseEdit(true);
                                    break;
                            }
                            e.Handled = true;
                            break;
                        case Key.Right:
                            if (Keyboard.Modifiers == ModifierKeys.None)
                            {
                                cell = GetNextEditableCell(myDataGrid, rowIndex, dgc.Column.DisplayIndex);
                                CloseEdit(true);
                                e.Handled = true;
                            }
                            break;
                        case Key.Left:
                            if (Keyboard.Modifiers == ModifierKeys.None)
                            {
                                cell = GetPreviousEditableCell(myDataGrid, rowIndex, dgc.Column.DisplayIndex);
                                CloseEdit(true);
                                e.Handled = true;
                            }
                            break;
                        case Key.Up:
                            if (Keyboard.Modifiers == ModifierKeys.None)
                            {
                                cell = GetCellPreviousRow(myDataGrid, ref rowIndex, dgc.Column.DisplayIndex);
                                CloseEdit(true);
                                e.Handled = true;
                            }
                            break;
                        case Key.Down:
                            if (Keyboard.Modifiers == ModifierKeys.None)
                            {
                                cell = GetCellNextRow(myDataGrid, ref rowIndex, dgc.Column.DisplayIndex);
                                CloseEdit(true);
                                e.Handled = true;
                            }
                            break;
                        case Key.Enter:
                            {
                                switch (Keyboard.Modifiers)
                                {
                                    case ModifierKeys.None:
                                        {                                            
                                            cell = GetCellNextRow(myDataGrid, ref rowIndex, dgc.Column.DisplayIndex);
                                            CloseEdit(true);
                                        }
                                        break;
                                    case ModifierKeys.Shift:
                                        {
                                            cell = GetCellPreviousRow(myDataGrid, ref rowIndex, dgc.Column.DisplayIndex);
                                            CloseEdit(true);
                                        }
                                        break;
                                }
                                e.Handled = true;
                            }
                            break;
                        // Escape throws away the cell and item edits and clears the controller's
                        // escape state; no other cell is opened.
                        case Key.Escape:
                            CloseEdit(false);
                            Controller.ClearEscapeKey();
                            e.Handled = true;
                            break;
                    }
                    if (cell != null)
                    {
                        BeginEditCurrentCell(myDataGrid, cell, BeginEditCurrentCellBehavior.SelectAll, false);
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a key press counts as continuous scrolling for the content timer: plain
        /// arrows and Page keys, Tab without Ctrl, or any key with Ctrl while the left mouse button
        /// is held. For example Shift+Down returns false, and Ctrl+Tab returns false.
        /// </summary>
        private static bool IsKeyboardScrolling(KeyEventArgs e, bool bControl, bool bShift)
        {
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.PageUp || e.Key == Key.PageDown)
            {
                return !bControl && !bShift;
            }
            if (e.Key == Key.Tab)
            {
                return !bControl;
            }
            return bControl && Mouse.LeftButton == MouseButtonState.Pressed;
        }

        /// <summary>
        /// Key handling when no cell is being edited. The first switch filters keys: Shift with
        /// arrows, Home or End is swallowed, Ctrl+A and Ctrl+F4 are swallowed, and keys not listed
        /// go on to the grid. For navigation keys the current cell is made valid, the target cell
        /// is found, scrolling as needed, and then made current.
        /// </summary>
        private void DataGridPreviewKeyDownWhenNotEditing(DataGrid myDataGrid, KeyEventArgs e)
        {
            Controller.NotifyKeyDown(e);
            if (!e.Handled)
            {
                var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(myDataGrid);
                if (sv != null)
                {
                    if (myDataGrid != null)
                    {
                        bool goodKey = false;
                        bool bControl = ((int)Keyboard.Modifiers & (int)ModifierKeys.Control) > 0;
                        bool bShift = ((int)Keyboard.Modifiers & (int)ModifierKeys.Shift) > 0;
                        bool ignoreGotKeyBoardFocus = false;
                        switch (e.Key)
                        {
                            case Key.Left:
                            case Key.Up:
                            case Key.Right:
                            case Key.Down:
                                goodKey = !bShift;
                                e.Handled = bShift;
                                break;
                            case Key.Tab:
                            case Key.Enter:
                                goodKey = !bControl;
                                break;
                            case Key.PageDown:
                            case Key.PageUp:
                                goodKey = true;
                                break;
                            case Key.Home:
                            case Key.End:
                                goodKey = bControl || !bShift;
                                e.Handled = bShift;
                                break;
                            case Key.Insert:
                                goodKey = true;
                                break;
                            case Key.A:
                                e.Handled = bControl;
                                break;
                            case Key.F4:
                                e.Handled = bControl;
                                break;
                        }
                        if (!goodKey)
                        {
                            return;
                        }

                        // With force true, a current cell whose item is no longer bound is
                        // scrolled back to the saved position before navigation starts.
                        GetValidCurrentCell(myDataGrid, true);
                        var dgcCurrent = FindGridCell(myDataGrid, myDataGrid.CurrentCell);
                        var dgr = myDataGrid.ItemContainerGenerator.ContainerFromItem(myDataGrid.CurrentCell.Item) as DataGridRow;
                        if (dgr != null && dgcCurrent != null)
                        {
                            int rowIndex = dgr.GetIndex();
                            DataGridCell cell = null;
                            // Navigation runs in display indices; GetColumnAtDisplayIndex turns
                            // them into collection indices before cells are looked up.
                            int columnIndex = dgcCurrent.Column != null ? dgcCurrent.Column.DisplayIndex : 0;

                            // Records whether this key is continuous scrolling, which holds back
                            // the one-second content notification until key-up.
                            IncrementallyScrolling = IsKeyboardScrolling(e, bControl, bShift);
                            switch (e.Key)
                            {
                                case Key.Left:
                                    if (!bShift)
                                    {
                                        cell = GetPreviousCell(myDataGrid, ref rowIndex, ref columnIndex);
                                    }
                                    e.Handled = true;
                                    break;
                                case Key.Right:
                                    if (!bShift)
                                    {
                                        cell = GetNextCell(myDataGrid, ref rowIndex, ref columnIndex);
                                    }
                                    e.Handled = true;
                                    break;
                                // Ctrl+Down jumps to the last row and arms the bottom check so the
                                // scroll goes all the way down; if that row has no usable cell,
                                // GetCellPreviousRow moves up from it.
                                case Key.Down:
                                    switch (Keyboard.Modifiers)
                                    {
                                        case ModifierKeys.None:
                                            cell = GetCellNextRow(myDataGrid, ref rowIndex, columnIndex);
                                            break;
                                        case ModifierKeys.Control:
                                            _checkForScrollToBottom = true;
                                            sv.ScrollToBottom();
                                            int colIdx;
                                            GetColumnAtDisplayIndex(myDataGrid.Columns, columnIndex, out colIdx);
                                            rowIndex = (int)sv.ExtentHeight - 1;
                                            cell = FindGridCell(myDataGrid, rowIndex, colIdx) ??
                                                   GetCellPreviousRow(myDataGrid, ref rowIndex, columnIndex);
                                            break;
                                        case ModifierKeys.Alt | ModifierKeys.Control:
                                            break;
                                        case ModifierKeys.Shift:
                                            break;
                                    }
                                    e.Handled = true;
                                    break;
                                // Ctrl+Up mirrors Ctrl+Down at row 0, falling back to the next row
                                // down.
                                case Key.Up:
                                    switch (Keyboard.Modifiers)
                                    {
                                        case ModifierKeys.None:
                                            cell = GetCellPreviousRow(myDataGrid, ref rowIndex, columnIndex);
                                            break;
                                        case ModifierKeys.Control:
                                            sv.ScrollToTop();
                                            int colIdx;
                                            GetColumnAtDisplayIndex(myDataGrid.Columns, columnIndex, out colIdx);
                                            rowIndex = 0;
                                            cell = FindGridCell(myDataGrid, rowIndex, colIdx) ??
                                                   GetCellNextRow(myDataGrid, ref rowIndex, columnIndex);
                                            break;
                                        case ModifierKeys.Alt | ModifierKeys.Control:
                                            break;
                                        case ModifierKeys.Shift:
                                            break;
                                    }
                                    e.Handled = true;
                                    break;
                                case Key.Tab:
                                    switch (Keyboard.Modifiers)
                                    {
                                        case ModifierKeys.None:
                                            {
                                                cell = GetNextCell(myDataGrid, ref rowIndex, ref columnIndex);
                                            }
                                            break;
                                        case ModifierKeys.Shift:
                                            {
                                                cell = GetPreviousCell(myDataGrid, ref rowIndex, ref columnIndex);
                                            }
                                            break;
                                    }
                                    e.Handled = true;
                                    break;
                                case Key.Enter:
                                    switch (Keyboard.Modifiers)
                                    {
                                        case ModifierKeys.None:
                                            {
                                                cell = GetCellNextRow(myDataGrid, ref rowIndex, columnIndex);
                                            }
                                            break;
                                        case ModifierKeys.Shift:
                                            {
                                                cell = GetCellPreviousRow(myDataGrid, ref rowIndex, columnIndex);
                                            }
                                            break;
                                    }
                                    e.Handled = true;
                                    break;
                                // PageUp moves up one viewport height and makes the first visible
                                // row current: with an offset of 30 rows and a viewport of 20 it
                                // scrolls to 10 and the current cell goes to row 10. Ctrl+PageUp
                                // pages left by one viewport width and moves to the first visible
                                // column, falling back to the previous cell.
                                case Key.PageUp:
                                    switch (Keyboard.Modifiers)
                                    {
                                        case ModifierKeys.None:
                                        case ModifierKeys.Shift:
                                            {
                                                sv.ScrollToVerticalOffset(sv.VerticalOffset - sv.ViewportHeight);
                                                UpdateGridLayout(myDataGrid);
                                                int colIdx;
                                                GetColumnAtDisplayIndex(myDataGrid.Columns, columnIndex, out colIdx);
                                                rowIndex = (int)sv.VerticalOffset;
                                                cell = FindGridCell(myDataGrid, rowIndex, colIdx) ??
                                                       GetCellNextRow(myDataGrid, ref rowIndex, columnIndex);
                                            }
                                            break;
                                        case ModifierKeys.Control:
                                            sv.ScrollToHorizontalOffset(sv.HorizontalOffset - sv.ViewportWidth);
                                            UpdateGridLayout(myDataGrid);
                                            columnIndex = ColumnDisplayIndex;
                                            int tempColIdx;
                                            GetColumnAtDisplayIndex(myDataGrid.Columns, columnIndex, out tempColIdx);
                                            cell = FindGridCell(myDataGrid, rowIndex, tempColIdx) ??
                                                   GetPreviousCell(myDataGrid, ref rowIndex, ref columnIndex);
                                            break;
                                    }
                                    e.Handled = true;
                                    break;
                                // PageDown with an offset of 5, a viewport of 10 and 12 rows
                                // clamps the target offset 15 to 11. If the offset did not move
                                // past its old value, the view was already at the bottom and the
                                // last row is the target. If the cell search then wrapped above
                                // the old offset, the row above the last row is used.
                                case Key.PageDown:
                                    switch (Keyboard.Modifiers)
                                    {
                                        case ModifierKeys.None:
                                        case ModifierKeys.Shift:
                                            {
                                                // save these so that we will know if the vertical offset changes below
                                                int origOffset = (int)sv.VerticalOffset;
                                                int newOffset = (int)(sv.VerticalOffset + sv.ViewportHeight);

                                                if (newOffset >= sv.ExtentHeight)
                                                {
                                                    newOffset = (int)sv.ExtentHeight - 1;                                                    
                                                }                                                    
                                                sv.ScrollToVerticalOffset(newOffset);
                                                UpdateGridLayout(myDataGrid);
                                                int colIdx;
                                                GetColumnAtDisplayIndex(myDataGrid.Columns, columnIndex, out colIdx);
                                                rowIndex = (int)sv.VerticalOffset;
                                                if (origOffset >= rowIndex)
                                                {
                                                    rowIndex = (int)sv.ExtentHeight - 1;
                                                }
                                                cell = FindGridCell(myDataGrid, rowIndex, colIdx) ??
                                                       GetCellNextRow(myDataGrid, ref rowIndex, columnIndex);
                                                if (rowIndex < origOffset)
                                                {
                                                    rowIndex = (int)sv.ExtentHeight - 1;
                                                    cell = GetCellPreviousRow(myDataGrid, ref rowIndex, columnIndex);
                                                }
                                            }
                                            break;
                                        // Ctrl+PageDown pages right: CalculateSize returns the
                                        // last column that fits in the viewport after the first
                                        // visible one, and that column becomes the leftmost.
                                        // LeftmostColumn also moves the current cell, so no cell
                                        // is set here.
                                        case ModifierKeys.Control:
                                            {
                                                var sz = new Size(sv.ViewportWidth, sv.ViewportHeight);
                                                int iCountChange = DataGridHelper.CalculateSize(myDataGrid, // horizontal
                                                                                                sv.ViewportWidth,
                                                                                                sv.ViewportHeight,
                                                                                                ColumnDisplayIndex,
                                                                                                (int)sv.VerticalOffset,
                                                                                                ref sz);
                                                LeftmostColumn = iCountChange;
                                            }
                                            break;
                                    }
                                    e.Handled = true;
                                    break;
                                // Home goes to the first column of the current row, and Ctrl+Home
                                // also goes to row 0. The keyboard-focus handler is detached so
                                // DataGridGotKeyboardFocus does not undo the jump, and it is
                                // reattached after the cell is set.
                                case Key.Home:
                                    if (bControl || !bShift)
                                    {
                                        ignoreGotKeyBoardFocus = UnsubscribeFromGotKeyboardFocus();
                                        if (bControl)
                                        {
                                            sv.ScrollToTop();
                                            rowIndex = 0;
                                        }
                                        sv.ScrollToLeftEnd();
                                        UpdateGridLayout(myDataGrid);
                                        columnIndex = 0;
                                        int colIdx;
                                        GetColumnAtDisplayIndex(myDataGrid.Columns, columnIndex, out colIdx);
                                        cell = FindGridCell(myDataGrid, rowIndex, colIdx) ??
                                               GetCellNextRow(myDataGrid, ref rowIndex, columnIndex);
                                    }
                                    e.Handled = true;
                                    break;
                                // End goes to the last display column, and Ctrl+End also to the
                                // last item; both arm the right-end check so the column scroll
                                // reaches the right edge fully.
                                case Key.End:
                                    if (bControl || !bShift)
                                    {
                                        ignoreGotKeyBoardFocus = UnsubscribeFromGotKeyboardFocus();
                                        if (bControl)
                                        {
                                            _checkForScrollToBottom = true;
                                            sv.ScrollToBottom();
                                            rowIndex = myDataGrid.Items.Count - 1;
                                        }
                                        _checkForScrollToRightEnd = true;
                                        sv.ScrollToRightEnd();
                                        columnIndex = myDataGrid.Columns.Count - 1;
                                        int colIdx;
                                        GetColumnAtDisplayIndex(myDataGrid.Columns, columnIndex, out colIdx);
                                        cell = FindGridCell(myDataGrid, rowIndex, colIdx) ??
                                               GetCellPreviousRow(myDataGrid, ref rowIndex, columnIndex);
                                    }
                                    e.Handled = true;
                                    break;
                                // Insert opens the current cell for editing with all text
                                // selected, beeping for a read-only cell when the controller asks
                                // for it; rows with invalid items are left alone.
                                case Key.Insert:
                                    if (Controller.IsValid(dgr.Item))
                                    {
                                        BeginEditCurrentCell(myDataGrid, dgcCurrent, BeginEditCurrentCellBehavior.SelectAll, Controller.BeepOnReadOnly);
                                        e.Handled = true;
                                    }
                                    break;
                            }
                            // SetCurrentCell receives the row and display index where the
                            // navigation ended, so it applies the cell only when the cell found
                            // still matches them.
                            if (cell != null)
                            {
                                SetCurrentCell(myDataGrid, cell, rowIndex, columnIndex);
                            }
                            if (ignoreGotKeyBoardFocus)
                            {
                                SubscribeToGotKeyboardFocus();
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Entry point for every key press in the grid. Scroll-to-end hints from the previous key
        /// are cleared, then the key goes to the editing or non-editing handler, depending on
        /// whether the current cell is in edit mode. Without a valid current cell every key is
        /// swallowed. The controller reports errors after each key.
        /// </summary>
        private void DataGridPreviewKeyDown(object sender, KeyEventArgs e)
        {
            _checkForScrollToRightEnd = false;
            _checkForScrollToBottom = false;
            bool editing = false;
            var myDataGrid = sender as DataGrid;
            if (myDataGrid != null && myDataGrid.CurrentCell.IsValid)
            {
                var dgc = FindGridCell(myDataGrid, myDataGrid.CurrentCell);
                if (dgc != null)
                {
                    editing = dgc.IsEditing;
                }
                if (editing)
                    DataGridPreviewKeyDownWhenEditing(myDataGrid, dgc, e);
                else
                    DataGridPreviewKeyDownWhenNotEditing(myDataGrid, e);
            }
            else
            {
                e.Handled = true;
            }

            if (Controller != null)
            {
                Controller.ReportErrors(true);
            }
        }

        /// <summary>
        /// Moves down one row in the same display column, wrapping from the last row to row 0, then
        /// takes the controller's GetNextRow answer for that row; a negative answer keeps the plain
        /// next row. rowIndex is updated to the row used. With 10 rows, row 9 wraps to 0.
        /// </summary>
        private DataGridCell GetCellNextRow(DataGrid grid, ref int rowIndex, int columnIndex)
        {
            var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(grid);
            int extentHeight = (int)sv.ExtentHeight;
            if (rowIndex + 1 >= extentHeight)
            {
                rowIndex = 0;
            }
            else
            {
                rowIndex = rowIndex + 1;
            }

            int index;
            GetColumnAtDisplayIndex(grid.Columns, columnIndex, out index);
            int id = Controller.GetNextRow(rowIndex, true);
            if (id < 0)
            {
                id = rowIndex;
            }
            rowIndex = id;
            return FindGridCell(grid, id, index);
        }

        /// <summary>
        /// Mirror of GetCellNextRow: moves up one row, wrapping from row 0 to the last row, and
        /// takes the controller's GetPreviousRow answer when it is not negative.
        /// </summary>
        private DataGridCell GetCellPreviousRow(DataGrid grid, ref int rowIndex, int columnIndex)
        {
            var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(grid);
            int extentHeight = (int)sv.ExtentHeight;
            if (rowIndex - 1 < 0)
            {
                rowIndex = extentHeight - 1;
            }
            else
            {
                rowIndex = rowIndex - 1;
            }

            int index;
            GetColumnAtDisplayIndex(grid.Columns, columnIndex, out index);
            int id = Controller.GetPreviousRow(rowIndex, true);
            if (id < 0)
            {
                id = rowIndex;
            }
            rowIndex = id;
            return FindGridCell(grid, id, index);
        }

        /// <summary>
        /// Steps right through display columns, wrapping to column 0 of the next row and from the
        /// last row to row 0, until a cell is found. Only visible columns are counted. If the walk
        /// comes back to the starting position without a cell, null is returned. With 3 visible
        /// columns and 5 rows, position (4, 2) goes to (0, 0).
        /// </summary>
        private DataGridCell GetNextCell(DataGrid grid, ref int rowIndex, ref int columnIndex)
        {
            DataGridCell cell;
            int originalRowIndex = rowIndex;
            int originalColIndex = columnIndex;
            do
            {
                int count = grid.Columns.Count(col => (col.Visibility == Visibility.Visible));
                var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(grid);
                int extentHeight = (int)sv.ExtentHeight;
                if (columnIndex + 1 >= count)
                {
                    columnIndex = 0;
                    if (rowIndex + 1 >= extentHeight)
                    {
                        rowIndex = 0;
                    }
                    else
                    {
                        rowIndex = rowIndex + 1;
                    }
                }
                else
                {
                    columnIndex = columnIndex + 1;
                }

                int ignoredColIndex;
                GetColumnAtDisplayIndex(grid.Columns, columnIndex, out ignoredColIndex);
                cell = FindGridCell(grid, rowIndex, ignoredColIndex);
                if (cell == null && rowIndex == originalRowIndex && columnIndex == originalColIndex)
                {
                    break;
                }
            } while (cell == null);
            return cell;
        }

        /// <summary>
        /// Repeats GetNextCell until it finds a cell that is not read-only; coming back to the
        /// starting cell gives null, so when the current cell is the only editable one the result
        /// is null.
        /// </summary>
        private DataGridCell GetNextEditableCell(DataGrid grid, int rowIndex, int columnIndex)
        {
            DataGridCell cell;
            int originalRowIndex = rowIndex;
            int originalColIndex = columnIndex;
            do
            {
                cell = GetNextCell(grid, ref rowIndex, ref columnIndex);
                if (rowIndex == originalRowIndex && columnIndex == originalColIndex)
                {
                    cell = null;
                    break;
                }
            } while (cell == null || cell.IsReadOnly);
            return cell;
        }

        /// <summary>
        /// Mirror of GetNextCell moving left, wrapping to the last visible column of the previous
        /// row, and from row 0 to the last row.
        /// </summary>
        private DataGridCell GetPreviousCell(DataGrid grid, ref int rowIndex, ref int columnIndex)
        {
            DataGridCell cell;
            int originalRowIndex = rowIndex;
            int originalColIndex = columnIndex;
            do
            {
                int count = grid.Columns.Count(col => (col.Visibility == Visibility.Visible));
                var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(grid);
                int extentHeight = (int)sv.ExtentHeight;
                if (columnIndex - 1 < 0)
                {
                    columnIndex = count - 1;
                    if (rowIndex - 1 < 0)
                    {
                        rowIndex = extentHeight - 1;
                    }
                    else
                    {
                        rowIndex = rowIndex - 1;
                    }
                }
                else
                {
                    columnIndex = columnIndex - 1;
                }

                int ignoredColIndex;
                GetColumnAtDisplayIndex(grid.Columns, columnIndex, out ignoredColIndex);
                cell = FindGridCell(grid, rowIndex, ignoredColIndex);
                if (cell == null && rowIndex == originalRowIndex && columnIndex == originalColIndex)
                {
                    break;
                }
            } while (cell == null);
            return cell;
        }

        /// <summary>
        /// Mirror of GetNextEditableCell built on GetPreviousCell.
        /// </summary>
        private DataGridCell GetPreviousEditableCell(DataGrid grid, int rowIndex, int columnIndex)
        {
            DataGridCell cell;
            int originalRowIndex = rowIndex;
            int originalColIndex = columnIndex;
            do
            {
                cell = GetPreviousCell(grid, ref rowIndex, ref columnIndex);
                if (rowIndex == originalRowIndex && columnIndex == originalColIndex)
                {
                    cell = null;
                    break;
                }
            } while (cell == null || cell.IsReadOnly);
            return cell;
        }

        /// <summary>
        /// Rescales or re-evaluates column widths, for example after a font change. Columns are
        /// visited by display index, but their width kinds are looked up by collection index. With
        /// bIgnoreUserModifiedColumns true, user-set columns keep a fixed width scaled by dScale:
        /// 80 px at a scale of 1.5 becomes 120, never below MinWidth. When shrinking, auto columns
        /// wider than their minimum are pinned to the scaled width for one layout pass and marked
        /// ResizeNeeded; every other column goes back to Auto. The second pass returns the pinned
        /// ones to Auto.
        /// </summary>
        public void ResizeColumns(bool bIgnoreUserModifiedColumns, double dScale)
        {
            // The layout handler is detached during the resize so DataGridLayoutUpdated does not
            // pin widths halfway through, and _updatingColumnWidth stops these width changes from
            // being recorded as user edits.
            bool bRestoreLayoutSubscription = UnsubscribeFromLayoutUpdated();
            dataGrid.UpdateLayout();
            UpdateLayout();

            int colDisplayIndex = ColumnDisplayIndex;
            var columns = dataGrid.Columns;

            _updatingColumnWidth = true;
            for (int i = 0; i < columns.Count; i++)
            {
                int actualIndex;
                var dgc = GetColumnAtDisplayIndex(columns, i, out actualIndex);

                var newActualWidth = Math.Max(dgc.MinWidth,
                                              Math.Ceiling(dgc.ActualWidth * dScale));
                if (bIgnoreUserModifiedColumns && _columnWidth[actualIndex] == TeltaTroColumnWidthType.UserSet)
                {
                    dgc.Width = newActualWidth;
                    continue;
                }

                // was not explicitly set by user. go ahead and re-evaluate
                if (dScale < 1.0)
                {
                    if (dgc.Width.DisplayValue > dgc.MinWidth)
                    {
                        if (dgc.Width.IsAuto)
                        {
                            dgc.Width = newActualWidth;
                            _columnWidth[actualIndex] = TeltaTroColumnWidthType.ResizeNeeded;
                            continue;
                        }
                    }
                }
                dgc.Width = DataGridLength.Auto;
                _columnWidth[actualIndex] = TeltaTroColumnWidthType.Auto;
            }
            UpdateGridLayout(dataGrid);

            for (int i = 0; i < columns.Count; i++)
            {
                int actualIndex;
                var dgc = GetColumnAtDisplayIndex(columns, i, out actualIndex);
                if (_columnWidth[actualIndex] == TeltaTroColumnWidthType.ResizeNeeded)
                {
                    dgc.Width = DataGridLength.Auto;
                    _columnWidth[actualIndex] = TeltaTroColumnWidthType.Auto;
                }
            }

            _updatingColumnWidth = false;
            if (bRestoreLayoutSubscription)
            {
                SubscribeToLayoutUpdated();
            }
            UpdateGridLayout(dataGrid);
            // Resizing can move the horizontal scroll, so the first visible column from before is
            // restored.
            var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(dataGrid);
            if (sv != null && colDisplayIndex != ColumnDisplayIndex)
            {
                LeftmostColumn = colDisplayIndex;
            }
        }

        /// <summary>
        /// Ends an edit at two levels: the DataGrid's cell edit and, if one is open, the collection
        /// view's item edit. The cell is committed or cancelled first, then the item.
        /// </summary>
        public void CloseEdit(bool bCommit)
        {
            if (bCommit)
            {
                // commit changes to the data set
                dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
                if (CollectionView.IsEditingItem)
                {
                    CollectionView.CommitEdit();
                }
            }
            else
            {
                dataGrid.CancelEdit(DataGridEditingUnit.Cell);
                if (CollectionView.IsEditingItem)
                {
                    CollectionView.CancelEdit();
                }
            }
        }

        /// <summary>
        /// Cancels any edit, then sets each column's IsReadOnly from the controller, asking by
        /// collection index for the column at each display position.
        /// </summary>
        public void ResetReadOnly()
        {
            CloseEdit(false);

            // get the actual column order, and IsReadOnly value for the column
            int i = 0;
            foreach (DataGridColumn dgc in dataGrid.Columns)
            {
                int actualColumn;
                var col = GetColumnAtDisplayIndex(dataGrid.Columns, i++, out actualColumn);
                col.IsReadOnly = Controller.IsReadOnlyColumn(actualColumn);
            }
        }

        /// <summary>
        /// Applies font settings to the inner grid and tracks whether any setting that affects
        /// layout changed. Before load only the properties are set. Once loaded, a change rescales
        /// columns by the ratio of new to old size, 12 to 18 giving 1.5, restores the vertical
        /// offset if rescaling moved it, and raises change notifications for the header icon sizes,
        /// which depend on font size. Once loaded, rows are refreshed and the controller is
        /// notified whether or not anything changed.
        /// </summary>
        public void SetFontInfo(string fontFamily, double size, bool bItalic, bool bBold, Color fgColor)
        {
            double oldSize = dataGrid.FontSize;
            bool bReformat = false;
            var fam = new FontFamily(fontFamily);
            if (!Equals(dataGrid.FontFamily, fam))
            {
                dataGrid.FontFamily = fam;
                bReformat = true;
            }
            if (!DataGridHelper.WPFPixelsEqual(oldSize, size))
            {
                dataGrid.FontSize = size;
                bReformat = true;
            }
            FontStyle fs = bItalic ? FontStyles.Italic : FontStyles.Normal;
            if (!Equals(dataGrid.FontStyle, fs))
            {
                dataGrid.FontStyle = fs;
                bReformat = true;
            }
            FontWeight fw = bBold ? FontWeights.Bold : FontWeights.Normal;
            if (!Equals(dataGrid.FontWeight, fw))
            {
                dataGrid.FontWeight = fw;
                bReformat = true;
            }
            dataGrid.Foreground = new SolidColorBrush(fgColor);

            if (!IsLoaded)
            {
                return;
            }

            if (bReformat)
            {
                double vOff = 0;

                var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(dataGrid);
                if (sv != null)
                {
                    vOff = (int)sv.VerticalOffset;
                }

                // An old size of zero or less is treated as 1, so the ratio never divides by zero.
                oldSize = oldSize <= 0 ? 1.0 : oldSize;
                double dScale = size / oldSize;
                ResizeColumns(true, dScale);

                if (sv != null)
                {
                    if (vOff != (int)sv.VerticalOffset)
                    {
                        sv.ScrollToVerticalOffset(vOff);
                    }
                }

                OnPropertyChanged("HeaderIconHeight");
                OnPropertyChanged("HeaderIconWidth");
            }
            Controller.RefreshAllRows();
            NotifyWinContentsChanged();
        }

        /// <summary>
        /// Reports the grid's font. Only the first family name of a fallback list is returned, so
        /// "First, Second" gives "First". A brush that is not a solid colour reports black. Returns
        /// false while initializing.
        /// </summary>
        public bool GetFontInfo(out string fontFamily, out double size, out bool bItalic, out bool bBold, out Color fgColor)
        {
            int familyEnd = dataGrid.FontFamily.Source.IndexOf(',');
            fontFamily = familyEnd != -1 ? dataGrid.FontFamily.Source.Substring(0, familyEnd) : string.Copy(dataGrid.FontFamily.Source);
            size = dataGrid.FontSize;
            bItalic = dataGrid.FontStyle == FontStyles.Italic;
            bBold = dataGrid.FontWeight == FontWeights.Bold;
            var brush = dataGrid.Foreground as SolidColorBrush;
            fgColor = (brush != null) ? brush.Color : Colors.Black;
            return !_isInitializing;
        }

        /// <summary>
        /// Stores the brush in the grid's resources under AlternatingRowColor, the same key that
        /// Clone copies.
        /// </summary>
        public void SetAlternatingRowColor(Color color)
        {
            dataGrid.Resources["AlternatingRowColor"] = new SolidColorBrush(color);
            NotifyWinContentsChanged();
        }

        /// <summary>
        /// Resets every column's sort icon by passing direction 0 for each display index.
        /// </summary>
        public void ClearSortIcons()
        {
            for (int i = 0; i < dataGrid.Columns.Count; i++)
            {
                SetSortIcon(i, 0);
            }
        }

        /// <summary>
        /// colIdx is a display index. The loop casts every column to DataGridTemplateColumn, which
        /// matches the columns AddGridColumn builds, and only headers of type ColumnIconsHeader are
        /// updated.
        /// </summary>
        public void SetSortIcon(int colIdx, int direction)
        {
            if (colIdx >= 0 && colIdx < dataGrid.Columns.Count)
            {
                foreach (DataGridTemplateColumn dgc in dataGrid.Columns)
                {
                    if (dgc.DisplayIndex == colIdx)
                    {
                        var header = dgc.Header as ColumnIconsHeader;
                        if (header != null)
                        {
                            header.SetSortDirection(direction);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Resizes the control; if the view was scrolled fully right beforehand, the flag makes the
        /// next scroll change keep it there. Columns are re-evaluated with a scale of 1, so
        /// user-set widths stay and auto columns are measured again.
        /// </summary>
        public void SetGridSize(double w, double h)
        {
            Width = w;
            Height = h;
            var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(dataGrid);
            if (sv != null)
            {
                if (DataGridHelper.WPFPixelsEqual(sv.ScrollableWidth, sv.HorizontalOffset))
                {
                    _forceScrollToRight = true;
                }
            }
            ResizeColumns(true, 1);
        }

        /// <summary>
        /// DataContext becomes the default view of CollectionView, the same view object that other
        /// bindings to that collection share.
        /// </summary>
        private static void SetDefaultViewForDataContext(DataGridControl dataGridControl)
        {
            var view = CollectionViewSource.GetDefaultView(dataGridControl.CollectionView);
            dataGridControl.DataContext = view;
        }

        /// <summary>
        /// Rebuilds this grid's columns on another control in display order, so column i of the
        /// copy is display position i of this grid. Formatting, binding path and read-only state
        /// come from the source column's collection index. Template column layout, that is
        /// alignment, padding, flow direction and the hot-link underline, is read back from the
        /// values AddGridColumn stored on the column.
        /// </summary>
        private static void CopyGridColumns(DataGridControl datagridSource, DataGridControl datagridDest)
        {
            // We need to access the columns in the visual DataGrid, since the actual column order could be different.
            for (int i = 0; i < datagridSource.dataGrid.Columns.Count; i++)
            {
                int actualIndex;
                var dataGridColumn = GetColumnAtDisplayIndex(datagridSource.dataGrid.Columns, i, out actualIndex);
                if (dataGridColumn != null)
                {
                    var attributeName = dataGridColumn.Header as string;
                    if (attributeName == null)
                    {
                        attributeName = dataGridColumn.Header.ToString();
                    }
                    var formatting = datagridSource.ColumnFormattings[actualIndex];
                    var bindingPath = datagridSource.ColumnBindings[actualIndex];
                    var displayBinding = new Binding(bindingPath)
                    {
                        Mode = BindingMode.TwoWay,
                        Converter = datagridSource._displayConverter
                    };
                    var templateColumn = dataGridColumn as DataGridTemplateColumn;
                    if (templateColumn != null)
                    {
                        var horzAlign = (HorizontalAlignment)templateColumn.GetValue(FrameworkElement.HorizontalAlignmentProperty);
                        bool rightJustified = horzAlign == HorizontalAlignment.Right;
                        var padding = (Thickness)templateColumn.GetValue(PaddingProperty);
                        var flowDirection = (FlowDirection)templateColumn.GetValue(FlowDirectionProperty);
                        bool bRightToleft = flowDirection == FlowDirection.RightToLeft;
                        if (TextDecorations.Underline == templateColumn.GetValue(TextBlock.TextDecorationsProperty))
                        {
                            formatting = ColumnFormatting.HotLink;
                        }

                        datagridDest.AddGridColumn(attributeName, formatting, rightJustified,
                                                   padding, bRightToleft, displayBinding, displayBinding, datagridSource.Controller.IsReadOnlyColumn(actualIndex));
                    }                    
                    // CopyColumnSettings then overwrites the new column's properties, including
                    // its header object, which ends up shared with the source column; width is
                    // copied only for user-set columns.
                    CopyColumnSettings(dataGridColumn, // source
                                       datagridDest.dataGrid.Columns[i], // dest
                                       datagridSource._columnWidth[actualIndex]);
                }
            }
        }


        /// <summary>
        /// Adds a column from a column description; the display binding's converter is kept for
        /// cloning, and the default padding and the control's RightToLeft are applied.
        /// </summary>
        public void AddGridColumn(TeltaTroColumn column, 
            Binding displayBinding, 
            Binding editBinding, 
            bool readyOnly)
        {
            string attributeName = column.Name;
            ColumnFormatting formatting = column.Formatting;
            bool rightJustified = column.RightJustified;
            _displayConverter = displayBinding.Converter;
            AddGridColumn(attributeName, formatting, rightJustified,
                          _paddingThickness, RightToLeft, displayBinding, editBinding, readyOnly);
        }

        /// <summary>
        /// Builds one template column: a TextBlock for display and a multi-line TextBox for
        /// editing, each with its own binding. Formatting and binding path are appended to the
        /// parallel lists, and a width slot set to Auto is reserved, all at the index the new
        /// column takes in dataGrid.Columns. Alignment, padding, flow direction and the underline
        /// are also stored on the column itself so CopyGridColumns can read them back.
        /// </summary>
        private void AddGridColumn(string attributeName, ColumnFormatting formatting, 
                                   bool rightJustified, Thickness padding, bool rightToLeft,
                                   BindingBase displayBinding, BindingBase editBinding,
                                   bool readyOnly)
        {
            ColumnFormattings.Add(formatting);

            string path = string.Empty;
            var bindingForAttribute = displayBinding as Binding;
            if (bindingForAttribute != null)
            {
                // When the display binding is not a plain Binding, no path is recorded and
                // SortMemberPath stays empty.
                ColumnBindings.Add(bindingForAttribute.Path.Path);
                path = bindingForAttribute.Path.Path;
            }

            var cellDataTemplate = new DataTemplate();
            var factory = new FrameworkElementFactory(typeof(TextBlock));
            factory.SetBinding(TextBlock.TextProperty, displayBinding);
            HorizontalAlignment horzAlign = HorizontalAlignment.Left;
            if (rightJustified)
                horzAlign = HorizontalAlignment.Right;
            factory.SetValue(FrameworkElement.HorizontalAlignmentProperty, horzAlign);
            factory.SetValue(TextBlock.PaddingProperty, padding);
            var flowDirection = rightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            factory.SetValue(FrameworkElement.FlowDirectionProperty, flowDirection);

            // Hot-link columns show underlined blue text in display mode only; the editing TextBox
            // is plain.
            if (formatting == ColumnFormatting.HotLink)
            {
                factory.SetValue(TextBlock.TextDecorationsProperty, TextDecorations.Underline);
                factory.SetValue(TextBlock.ForegroundProperty, Brushes.Blue);
            }
            cellDataTemplate.VisualTree = factory;

            var cellEditingTemplate = new DataTemplate();
            factory = new FrameworkElementFactory(typeof(TextBox));
            factory.SetBinding(TextBox.TextProperty, editBinding);
            factory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            TextAlignment textAlign = rightJustified ? TextAlignment.Right : TextAlignment.Left;
            factory.SetValue(TextBox.TextAlignmentProperty, textAlign);
            // AcceptsReturn lets the TextBox hold several lines; Ctrl+Enter inserts them through
            // DataGridPreviewKeyDownInTextBox, while plain Enter goes to the navigation code,
            // which moves to another row.
            factory.SetValue(TextBoxBase.AcceptsReturnProperty, true);
            factory.SetValue(BorderBrushProperty, _editBorderBrush);
            factory.SetValue(BorderThicknessProperty, _editBorder);
            factory.SetValue(PaddingProperty, _noThickness);
            factory.SetValue(MarginProperty, _editMargin);

            cellEditingTemplate.VisualTree = factory;

            var dataGridTemplateColumn = new DataGridTemplateColumn
            {
                Header = new ColumnIconsHeader(attributeName, 0),
                CellTemplate = cellDataTemplate,
                CellEditingTemplate = cellEditingTemplate,
                IsReadOnly = readyOnly
            };
            dataGridTemplateColumn.SetValue(FrameworkElement.HorizontalAlignmentProperty, horzAlign);
            dataGridTemplateColumn.SetValue(PaddingProperty, padding);
            dataGridTemplateColumn.SetValue(FrameworkElement.FlowDirectionProperty, flowDirection);
            if (formatting == ColumnFormatting.HotLink)
            {
                dataGridTemplateColumn.SetValue(TextBlock.TextDecorationsProperty, TextDecorations.Underline);
            }

            // A click on the header raises Sorting, which DataGridSorted intercepts and passes to
            // the controller.
            dataGridTemplateColumn.CanUserSort = true;
            dataGridTemplateColumn.SortMemberPath = path;

            dataGrid.Columns.Add(dataGridTemplateColumn);

            // reserve more columns as necessary
            if (_columnWidthCount + 1 > _columnWidthSize)
            {
                _columnWidthSize += _columnWidthIncrement;
                Array.Resize(ref _columnWidth, _columnWidthSize);
            }
            _columnWidth[_columnWidthCount] = TeltaTroColumnWidthType.Auto;
            _columnWidthCount++;
        }

        /// <summary>
        /// Display index of the column shown first at the left edge; DataGridScrollChanged keeps it
        /// up to date as the view scrolls horizontally.
        /// </summary>
        public int ColumnDisplayIndex { get; private set; }

        /// <summary>
        /// Filled from the controller on first read; Clone copies the values, so the copy does not
        /// ask again.
        /// </summary>
        public double HorizontalScaleFactor
        {
            get
            {
                if (_hScaleFactor < 0)
                {
                    CalculateDPIScaleFactors();
                }
                return _hScaleFactor;
            }
        }

        public double VerticalScaleFactor
        {
            get
            {
                if (_vScaleFactor < 0)
                {
                    CalculateDPIScaleFactors();
                }
                return _vScaleFactor;
            }
        }

        /// <summary>
        /// Turning grid lines on or off changes row layout, so rows are refreshed and a
        /// right-scrolled view is kept at its right end.
        /// </summary>
        public bool ShowGridLines
        {
            get
            {
                return dataGrid.GridLinesVisibility != DataGridGridLinesVisibility.None;
            }
            set
            {
                if (ShowGridLines != value)
                {
                    dataGrid.GridLinesVisibility = value ?
                        DataGridGridLinesVisibility.All :
                        DataGridGridLinesVisibility.None;
                    Controller.RefreshAllRows();
                    MaintainScrollToRightEnd();
                }
            }
        }

        public bool ShowToolBar
        {
            get { return toolBar.Visibility == Visibility.Visible; }
            set { toolBar.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// The getter reads only the vertical bar; the setter switches both bars between Auto and
        /// Hidden.
        /// </summary>
        public bool ShowScrollBars
        {
            get
            {
                return dataGrid.VerticalScrollBarVisibility != ScrollBarVisibility.Hidden;
            }
            set
            {
                dataGrid.HorizontalScrollBarVisibility = value ? ScrollBarVisibility.Auto : ScrollBarVisibility.Hidden;
                dataGrid.VerticalScrollBarVisibility = value ? ScrollBarVisibility.Auto : ScrollBarVisibility.Hidden;
            }
        }

        /// <summary>
        /// Row headers are shown or hidden by switching between All headers and column headers
        /// only.
        /// </summary>
        public bool ShowRowHeaders
        {
            get { return (dataGrid.HeadersVisibility & DataGridHeadersVisibility.Row) != 0; }
            set { dataGrid.HeadersVisibility = value ? DataGridHeadersVisibility.All : DataGridHeadersVisibility.Column; }
        }

        public bool IsNewRowEnabled
        {
            get { return newRowButton.IsEnabled; }
            set { newRowButton.IsEnabled = value; }
        }

        /// <summary>
        /// A read-only grid takes no edits; ResetReadOnly sets the columns again.
        /// </summary>
        public void SetReadOnly(bool readOnly)
        {
            dataGrid.IsReadOnly = readOnly;
        }

        /// <summary>
        /// If the horizontal scroll sits at its maximum, scrolls to the right end again and sets
        /// the flag so later scroll changes keep it there; does nothing before load, during
        /// initialization, or after Deinitialize has cleared dataGrid.
        /// </summary>
        private void MaintainScrollToRightEnd()
        {
            if (IsLoaded && !_isInitializing && dataGrid != null)
            {
                ScrollViewer sv = MIVisualTreeHelper.FindChild<ScrollViewer>(dataGrid);
                if (sv != null && DataGridHelper.WPFPixelsEqual(sv.ScrollableWidth, sv.HorizontalOffset))
                {
                    _forceScrollToRight = true;
                    sv.ScrollToRightEnd();
                }
            }
        }

        /// <summary>
        /// Leftmost column as a display index. Setting it clamps to the column range, so 9 with 5
        /// columns becomes 4, scrolls so that column starts at the left edge, and moves the current
        /// cell to that column in the same row. With no columns the clamp gives -1, no column
        /// matches, and ArgumentOutOfRangeException is thrown.
        /// </summary>
        public int LeftmostColumn
        {
            get
            {
                return ColumnDisplayIndex;
            }
            set
            {
                var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(dataGrid);
                _checkForScrollToRightEnd = true;
                _forceScrollToRight = false;
                if (value < 0)
                {
                    value = 0;
                }
                if (value >= dataGrid.Columns.Count - 1)
                {
                    value = dataGrid.Columns.Count - 1;
                }
                int index;
                var dgc = GetColumnAtDisplayIndex(dataGrid.Columns, value, out index);
                if (dgc == null)
                {
                    throw new ArgumentOutOfRangeException();
                }
                dataGrid.UpdateLayout();
                if (sv != null)
                {
                    bool bRestoreLayoutSubscription = UnsubscribeFromLayoutUpdated();
                    // The target offset is measured from the header of the requested column, after
                    // the row now at the top is scrolled into view with it.
                    double dNewOffset = CalculateHorizontalScrollOffset((int)sv.ContentVerticalOffset, value);
                    if (dNewOffset != sv.ContentHorizontalOffset)
                    {
                        // In the past there was a problem with the DataGrid returning
                        // a larger dNewOffset than sv.ScrollableWidth. This block
                        // protects against the problem in case it should return.
                        double origSV = -1;
                        int numTries = 0;
                        while (dNewOffset > sv.ScrollableWidth && origSV != sv.ScrollableWidth && numTries < 20)
                        {
                            // This happens when the data grid requests a column
                            // width wider than the viewport.
                            // multiple tries are required
                            origSV = sv.ScrollableWidth;
                            numTries++;
                            sv.ScrollToHorizontalOffset(dNewOffset);
                            UpdateGridLayout(dataGrid);                            
                        }
                        // The layout handler is reattached before the final scroll, so that
                        // scroll's forced layout runs DataGridLayoutUpdated.
                        if (bRestoreLayoutSubscription)
                        {
                            SubscribeToLayoutUpdated();
                            bRestoreLayoutSubscription = false;
                        }
                        sv.ScrollToHorizontalOffset(dNewOffset);
                        UpdateGridLayout(dataGrid);
                    }
                    if (bRestoreLayoutSubscription)
                    {
                        SubscribeToLayoutUpdated();
                    }

                    // since we are in selection mode, scrolling should change
                    // the current cell
                    var ci = dataGrid.CurrentCell;
                    // After scrolling, the current cell moves to the new leftmost column in its
                    // row; with no current cell only the saved column is updated, for
                    // GetValidCurrentCell to use later.
                    if (ci.IsValid)
                    {
                        var rowNumber = _currentRow;
                        var row = dataGrid.ItemContainerGenerator.ContainerFromItem(dataGrid.CurrentCell.Item) as DataGridRow;
                        if (row != null)
                        {
                            rowNumber = row.GetIndex();
                        }
                        var dgcThis = FindGridCell(dataGrid, rowNumber, index);
                        if (dgcThis != null)
                        {
                            SetCurrentCell(dataGrid, dgcThis, rowNumber, value);
                        }
                    }
                    else
                    {
                        _currentColumn = value;
                    }
                }
            }
        }

        /// <summary>
        /// One-based top row; the getter adds 1 to the vertical offset, which this code treats as a
        /// row count. The setter clamps: for 50 with 40 rows and a scrollable height of 30, the
        /// view scrolls to offset 30, arms the bottom check, and the current cell goes to row 39 in
        /// its column. A value of 0 or less scrolls to the top.
        /// </summary>
        public int TopmostRow
        {
            get
            {
                int topRow = 1;
                var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(dataGrid);
                if (sv != null)
                {
                    topRow = (int)sv.VerticalOffset;
                }
                return topRow + 1;
            }
            set
            {
                _checkForScrollToBottom = false;
                _forceScrollToRight = false;
                // force a layout before trying to get the extent height so that the last row of data will come in sync with the top
                dataGrid.UpdateLayout();
                var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(dataGrid);
                int rowIndexTemp = value - 1;
                if (sv != null)
                {
                    if (value <= 0)
                    {
                        rowIndexTemp = 0;
                        value = 1;
                    }
                    if (value >= sv.ExtentHeight)
                    {
                        rowIndexTemp = (int)sv.ExtentHeight - 1;
                    }
                    if (value >= sv.ScrollableHeight + 1)
                    {
                        value = (int)(sv.ScrollableHeight + 1);
                        _checkForScrollToBottom = true;
                    }
                    value = value - 1;
                    if (value != sv.ContentVerticalOffset)
                    {
                        // check here. row height will change the second time through if not in fixed sizes mode.
                        dataGrid.UpdateLayout();
                        sv.ScrollToVerticalOffset(value);
                        // If the vertical scroll leaves the view fully right, later scroll changes
                        // keep it there.
                        if (DataGridHelper.WPFPixelsEqual(sv.ScrollableWidth, sv.HorizontalOffset))
                        {
                            _forceScrollToRight = true;
                        }
                        dataGrid.UpdateLayout();
                    }

                    int actualIndex;
                    DataGridCell cell;
                    var ci = dataGrid.CurrentCell;
                    int currentColumn = ci.IsValid ? dataGrid.CurrentCell.Column.DisplayIndex : _currentColumn;
                    GetColumnAtDisplayIndex(dataGrid.Columns, currentColumn, out actualIndex);
                    int originalRowIndex = rowIndexTemp;
                    // If the target row has no usable cell the next row is tried, and if that
                    // search wrapped to a row above the target, the row above the target is used
                    // instead.
                    cell = FindGridCell(dataGrid, rowIndexTemp, actualIndex) ??
                           GetCellNextRow(dataGrid, ref rowIndexTemp, currentColumn);
                    if (rowIndexTemp < originalRowIndex)
                    {
                        rowIndexTemp = originalRowIndex;
                        cell = GetCellPreviousRow(dataGrid, ref rowIndexTemp, currentColumn);
                    }
                    if (cell != null)
                    {
                        SetCurrentCell(dataGrid, cell, rowIndexTemp, currentColumn);
                    }
                }
            }
        }

        /// <summary>
        /// When true, realized rows copy the controller's selection as they load, and lose their
        /// grid selection when they unload.
        /// </summary>
        public bool ShowSelectionHighlighting { get; set; }

        /// <summary>
        /// Scrolls the destination control to show the same first column and top row as the source.
        /// Each pass works out the destination offset for the source's leftmost column, scrolls
        /// both axes, forces layout and checks again; it stops when both axes match, where reaching
        /// the scrollable maximum also counts horizontally, or after 10 passes. Returns true with
        /// the source's vertical offset when both scroll viewers exist, and false otherwise.
        /// </summary>
        internal bool ScrollToSameView(DataGridControl destDataGridControl, DataGridControl srcDataGridControl, out double contentVerticalOffset)
        {
            bool bRet = false;
            contentVerticalOffset = 0;
            var destSV = MIVisualTreeHelper.FindChild<ScrollViewer>(destDataGridControl.dataGrid);
            if (destSV != null)
            {
                var sourceSV = MIVisualTreeHelper.FindChild<ScrollViewer>(srcDataGridControl.dataGrid);
                bool scrolled = false;
                if (sourceSV != null)
                {
                    bool cont = false;
                    int retryCount = 0;
                    while (!cont)
                    {

                        double horzOffset = destDataGridControl.CalculateHorizontalScrollOffset((int)sourceSV.ContentVerticalOffset,
                                                                                                srcDataGridControl.ColumnDisplayIndex);
                        if (horzOffset != destSV.ContentHorizontalOffset)
                        {
                            destSV.ScrollToHorizontalOffset(horzOffset);
                            scrolled = true;
                        }
                        if (destSV.ContentVerticalOffset != sourceSV.ContentVerticalOffset)
                        {
                            destSV.ScrollToVerticalOffset(sourceSV.ContentVerticalOffset);
                            scrolled = true;
                        }

                        if (scrolled)
                        {
                            destDataGridControl.dataGrid.UpdateLayout();
                            destDataGridControl.dataGrid.InvalidateArrange();
                            destDataGridControl.dataGrid.Arrange(new Rect(0, 0, destDataGridControl.dataGrid.Width, destDataGridControl.dataGrid.Height));
                            destDataGridControl.UpdateLayout();
                        }
                        retryCount++;

                        bool scrollChanged = horzOffset == destSV.ContentHorizontalOffset || destSV.ContentHorizontalOffset >= destSV.ScrollableWidth;
                        bool vertChanged = (destSV.ContentVerticalOffset == sourceSV.ContentVerticalOffset);
                        if ((scrollChanged && vertChanged) || retryCount == 10)
                        {
                            cont = true;
                        }
                    }
                    contentVerticalOffset = sourceSV.ContentVerticalOffset;
                    bRet = true;
                }
            }
            return bRet;
        }

        /// <summary>
        /// The controller fills both factors through ref; until it does, they stay negative and the
        /// properties keep asking.
        /// </summary>
        private void CalculateDPIScaleFactors()
        {
            Controller.GetDpiScaleFactors(this, ref _hScaleFactor, ref _vScaleFactor);
        }

        private void DataGridColumnReordering(object sender, DataGridColumnReorderingEventArgs e)
        {
            _oldDisplayIndex = e.Column.DisplayIndex;
        }

        /// <summary>
        /// After a column is dropped: if the drag ended left of the header area, the column takes
        /// the leftmost visible position; if past the right edge, the position just before the
        /// right insert index from drag start; the top row is then scrolled into view together with
        /// the column. The controller then receives the old and new display index and refreshes
        /// rows.
        /// </summary>
        private void DataGridColumnReordered(object sender, DataGridColumnEventArgs e)
        {
            if (_dragPosition < 0 || _dragPosition > _dragPositionMax)
            {
                if (_dragPosition < 0)
                {
                    e.Column.DisplayIndex = _leftInsertIndex;
                }
                else if (_dragPosition > _dragPositionMax)
                {
                    e.Column.DisplayIndex = _rightInsertIndex - 1;
                }

                if (dataGrid.Items.Count > 0)
                {
                    var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(dataGrid);
                    if (sv != null)
                    {
                        dataGrid.ScrollIntoView(dataGrid.Items[(int)sv.VerticalOffset], e.Column);
                    }
                }
            }

            if (Controller != null)
            {
                Controller.UserMovedColumn(_oldDisplayIndex, e.Column.DisplayIndex);
                Controller.RefreshAllRows();
                NotifyWinContentsChanged();
            }
        }

        /// <summary>
        /// Adds up horizontal drag movement, so DataGridColumnReordered knows where the drop
        /// happened relative to the header area.
        /// </summary>
        private void DataGridColumnHeaderDragDelta(object sender, DragDeltaEventArgs e)
        {
            _dragPosition = _dragPosition + e.HorizontalChange;
        }

        /// <summary>
        /// At the start of a header drag, commits any edit and records the drop limits. Headers are
        /// checked from one before the first visible column rightwards: the last one whose left
        /// edge is at or left of the presenter's origin gives the left insert index, and the first
        /// one whose left edge is at or past the presenter's right edge gives the right insert
        /// index. Without a header presenter, the grid's render width and its item count are used.
        /// </summary>
        private void DataGridColumnHeaderDragStarted(object sender, DragStartedEventArgs e)
        {
            _dragPosition = e.HorizontalOffset;
            _dragPositionMax = dataGrid.RenderSize.Width;
            _leftInsertIndex = ColumnDisplayIndex;
            _rightInsertIndex = dataGrid.Items.Count;
            if (IsEditingItem)
            {
                CloseEdit(true);
            }
            var dgchp = MIVisualTreeHelper.FindChild<DataGridColumnHeadersPresenter>(dataGrid);

            if (dgchp != null)
            {
                _dragPositionMax = dgchp.RenderSize.Width;
                _rightInsertIndex = dgchp.Items.Count;
                int index = (ColumnDisplayIndex - 1) > 0 ? ColumnDisplayIndex - 1 : ColumnDisplayIndex;
                bool bRightWard = false;
                for (; bRightWard == false && index < dgchp.Items.Count; index++)
                {
                    int actualIndex;
                    var dgch = GetHeaderAtDisplayIndex(dgchp, index, out actualIndex);
                    if (dgch != null)
                    {
                        var generalTransform = dgch.TransformToVisual(dgchp);
                        Point curPoint = generalTransform.Transform(new Point(0, 0));
                        if (curPoint.X <= 0)
                        {
                            _leftInsertIndex = dgch.DisplayIndex;
                        }
                        bRightWard = curPoint.X >= dgchp.RenderSize.Width;
                        if (bRightWard)
                        {
                            _rightInsertIndex = dgch.DisplayIndex;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the realized header with the given DisplayIndex by scanning the presenter's
        /// containers in order; actualIndex is that container's position, or the display index
        /// itself when nothing matches or the index is out of range.
        /// </summary>
        private static DataGridColumnHeader GetHeaderAtDisplayIndex(ItemsControl dgchp, int displayIndex, out int actualIndex)
        {
            actualIndex = displayIndex;
            if (dgchp == null || displayIndex < 0 || displayIndex >= dgchp.Items.Count)
            {
                return null;
            }
            for (int ii = 0; ii < dgchp.Items.Count; ii++)
            {
                var dgch = dgchp.ItemContainerGenerator.ContainerFromIndex(ii) as DataGridColumnHeader;
                if (dgch != null && dgch.DisplayIndex == displayIndex)
                {
                    actualIndex = ii;
                    return dgch;
                }
            }
            return null;
        }

        /// <summary>
        /// Scrolls until the given row and column are realized and returns the cell, or null.
        /// columnIndex is a position in grid.Columns, clamped to the last column. The row is
        /// realized with up to 10 ScrollIntoView attempts, then row and column are scrolled
        /// together up to 11 times until the column's header container exists. Rows the controller
        /// reports as invalid give null.
        /// </summary>
        private DataGridCell ScrollCellIntoView(DataGrid grid, int rowIndex, int columnIndex)
        {
            DataGridCell cell = null;
            var row = grid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            if (row == null && grid.Items.Count > rowIndex)
            {
                // row not rendered yet, try ScrollIntoView
                // this returns a row not fully rendered
                int nTries = 0; // keep from getting in tight loop
                do
                {
                    grid.ScrollIntoView(grid.Items[rowIndex]);
                    UpdateGridLayout(grid);
                    row = grid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;                            
                } while (++nTries < 10 && row == null);                        
            }

            if (row != null && Controller.IsValid(row.Item))
            {
                // in case a count scroll affected rows/columns
                if (columnIndex >= grid.Columns.Count)
                {
                    columnIndex = grid.Columns.Count - 1;
                }

                var col = grid.Columns[columnIndex];
                // now try with column
                int nTries = 0;
                var cch = MIVisualTreeHelper.FindChild<DataGridColumnHeadersPresenter>(grid);
                DataGridColumnHeader dgch = null;
                do
                {
                    grid.ScrollIntoView(grid.Items[rowIndex], col);
                    UpdateGridLayout(grid);
                    row = grid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
                    if (row != null)
                    {
                        var cp = MIVisualTreeHelper.FindChild<DataGridCellsPresenter>(row);
                        cell = cp.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
                        dgch = cch.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridColumnHeader;
                    }
                } while (++nTries <= 10 && dgch == null);
            }
            return cell;
        }

        /// <summary>
        /// Returns the horizontal content offset where the given display column starts. The cell in
        /// rowIndex is scrolled into view first so the header is realized; the header's X relative
        /// to the scroll viewer, less the row header width once loaded, plus the current offset,
        /// gives the absolute position. When the header container or the scroll viewer is absent,
        /// the widths of all earlier display columns are added up, so widths 50 and 70 give 120 for
        /// display index 2.
        /// </summary>
        private double CalculateHorizontalScrollOffset(int rowIndex, int colDisplayIndex)
        {
            var columnHeadersPresenter = MIVisualTreeHelper.FindChild<DataGridColumnHeadersPresenter>(dataGrid);
            if (columnHeadersPresenter == null)
            {
                return 0;
            }
            int actualIndex;
            var col = GetColumnAtDisplayIndex(dataGrid.Columns, colDisplayIndex, out actualIndex);
            if (col == null)
            {
                return 0;
            }
            ScrollCellIntoView(dataGrid, rowIndex, actualIndex);
            double desiredX = 0;
            var dgch = (DataGridColumnHeader)columnHeadersPresenter.ItemContainerGenerator.ContainerFromIndex(actualIndex);
            var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(dataGrid);
            if (sv != null && dgch != null)
            {
                var relToAncestor = dgch.TransformToAncestor(sv);
                var relPnt = relToAncestor.Transform(new Point(0, 0));
                if (relPnt.X >= 0)
                {
                    desiredX = relPnt.X;
                }
                else
                {
                    // relPnt on the column header is the right hand corner of bitmap images in the header.
                    // use offset from origin instead
                    var offsetX = VisualTreeHelper.GetOffset(dgch);
                    desiredX = offsetX.X;
                }
                if (IsLoaded)
                {
                    desiredX = desiredX - dataGrid.RowHeaderActualWidth;
                }
                if (sv.ContentHorizontalOffset > 0)
                {
                    desiredX = desiredX + sv.ContentHorizontalOffset;
                }
            }
            else
            {
                // ok, so the DataGrid isn't fully initialized. That's really bad, but
                // to at least try to cope, calculate the desired point
                var columns = dataGrid.Columns;
                for (int i = 0; i < colDisplayIndex; i++)
                {                    
                    var col2 = GetColumnAtDisplayIndex(columns, i, out actualIndex);
                    if (col2 != null)
                    {
                        desiredX = desiredX + col2.Width.DisplayValue;
                    }
                }
            }
            return desiredX;
        }

        /// <summary>
        /// Copies the user-facing column settings; the width is copied only when the user set it on
        /// the source, and otherwise the copy starts as Auto.
        /// </summary>
        private static void CopyColumnSettings(DataGridColumn sourceColumn, DataGridColumn destColumn, TeltaTroColumnWidthType columnType)
        {
            destColumn.CanUserReorder = sourceColumn.CanUserReorder;
            destColumn.CanUserResize = sourceColumn.CanUserResize;
            destColumn.CanUserSort = sourceColumn.CanUserSort;
            destColumn.CellStyle = sourceColumn.CellStyle;
            destColumn.ClipboardContentBinding = sourceColumn.ClipboardContentBinding;
            destColumn.DragIndicatorStyle = sourceColumn.DragIndicatorStyle;
            destColumn.Header = sourceColumn.Header;
            destColumn.HeaderStringFormat = sourceColumn.HeaderStringFormat;
            destColumn.HeaderStyle = sourceColumn.HeaderStyle;
            destColumn.HeaderTemplate = sourceColumn.HeaderTemplate;
            destColumn.HeaderTemplateSelector = sourceColumn.HeaderTemplateSelector;
            destColumn.IsReadOnly = sourceColumn.IsReadOnly;
            destColumn.MaxWidth = sourceColumn.MaxWidth;
            destColumn.SortDirection = sourceColumn.SortDirection;
            destColumn.SortMemberPath = sourceColumn.SortMemberPath;
            destColumn.Visibility = sourceColumn.Visibility;
            destColumn.Width = (columnType == TeltaTroColumnWidthType.UserSet)
                                   ? sourceColumn.Width
                                   : DataGridLength.Auto;
        }

        /// <summary>
        /// Copies font and foreground from one grid to another, for Clone.
        /// </summary>
        private static void CopyDataGridFontSettings(Control sourceDataGrid, Control destDataGrid)
        {
            destDataGrid.FontFamily = sourceDataGrid.FontFamily;
            destDataGrid.FontSize = sourceDataGrid.FontSize;
            destDataGrid.FontStyle = sourceDataGrid.FontStyle;
            destDataGrid.FontWeight = sourceDataGrid.FontWeight;
            destDataGrid.Foreground = sourceDataGrid.Foreground;
        }

        private static void CopyDataGridAlternatingRowColorSetting(FrameworkElement sourceDataGrid, FrameworkElement destDataGrid)
        {
            destDataGrid.Resources["AlternatingRowColor"] = sourceDataGrid.Resources["AlternatingRowColor"];
        }

        /// <summary>
        /// Copies control-level properties of the source onto a clone, including the same Resources
        /// dictionary object and the DPI factors, which are fetched on the source first if needed.
        /// The copy's inner grid has adding, deleting, reordering, resizing and sorting turned off;
        /// Initialize, which Clone calls afterwards, turns adding and deleting back on.
        /// </summary>
        private static void CopyDataGridControlSettings(DataGridControl sourceDataGridControl, DataGridControl destDataGridControl)
        {

            destDataGridControl.AllowDrop = sourceDataGridControl.AllowDrop;
            destDataGridControl.Background = sourceDataGridControl.Background;
            destDataGridControl.BindingGroup = sourceDataGridControl.BindingGroup;
            destDataGridControl.BorderBrush = sourceDataGridControl.BorderBrush;
            destDataGridControl.BorderThickness = sourceDataGridControl.BorderThickness;
            destDataGridControl.CacheMode = sourceDataGridControl.CacheMode;
            destDataGridControl.Clip = sourceDataGridControl.Clip;
            destDataGridControl.ClipToBounds = sourceDataGridControl.ClipToBounds;
            destDataGridControl.ContentStringFormat = sourceDataGridControl.ContentStringFormat;
            destDataGridControl.ContentTemplate = sourceDataGridControl.ContentTemplate;
            destDataGridControl.ContentTemplateSelector = sourceDataGridControl.ContentTemplateSelector;
            destDataGridControl.ContextMenu = sourceDataGridControl.ContextMenu;
            destDataGridControl.Cursor = sourceDataGridControl.Cursor;
            destDataGridControl.DefaultStyleKey = sourceDataGridControl.DefaultStyleKey;
            destDataGridControl.Effect = sourceDataGridControl.Effect;
            destDataGridControl.FlowDirection = sourceDataGridControl.FlowDirection;
            destDataGridControl.Focusable = sourceDataGridControl.Focusable;
            destDataGridControl.FocusVisualStyle = sourceDataGridControl.FocusVisualStyle;
            destDataGridControl.FontFamily = sourceDataGridControl.FontFamily;
            destDataGridControl.FontSize = sourceDataGridControl.FontSize;
            destDataGridControl.FontStretch = sourceDataGridControl.FontStretch;
            destDataGridControl.FontStyle = sourceDataGridControl.FontStyle;
            destDataGridControl.FontWeight = sourceDataGridControl.FontWeight;
            destDataGridControl.ForceCursor = sourceDataGridControl.ForceCursor;

            destDataGridControl.Foreground = sourceDataGridControl.Foreground;
            destDataGridControl.HorizontalAlignment = sourceDataGridControl.HorizontalAlignment;
            destDataGridControl.HorizontalContentAlignment = sourceDataGridControl.HorizontalContentAlignment;
            destDataGridControl.InputScope = sourceDataGridControl.InputScope;
            destDataGridControl.IsEnabled = sourceDataGridControl.IsEnabled;
            destDataGridControl.IsHitTestVisible = sourceDataGridControl.IsHitTestVisible;
            destDataGridControl.IsManipulationEnabled = sourceDataGridControl.IsManipulationEnabled;
            destDataGridControl.IsTabStop = sourceDataGridControl.IsTabStop;
            destDataGridControl.Language = sourceDataGridControl.Language;
            destDataGridControl.LayoutTransform = sourceDataGridControl.LayoutTransform;
            destDataGridControl._hScaleFactor = sourceDataGridControl.HorizontalScaleFactor;
            destDataGridControl._vScaleFactor = sourceDataGridControl.VerticalScaleFactor;
            destDataGridControl.Margin = sourceDataGridControl.Margin;

            destDataGridControl.MaxHeight = sourceDataGridControl.MaxHeight;
            destDataGridControl.MaxWidth = sourceDataGridControl.MaxWidth;
            destDataGridControl.MinHeight = sourceDataGridControl.MinHeight;
            destDataGridControl.MinWidth = sourceDataGridControl.MinWidth;
            destDataGridControl.Name = sourceDataGridControl.Name;
            destDataGridControl.Opacity = sourceDataGridControl.Opacity;
            destDataGridControl.OpacityMask = sourceDataGridControl.OpacityMask;
            destDataGridControl.OverridesDefaultStyle = sourceDataGridControl.OverridesDefaultStyle;
            destDataGridControl.Padding = sourceDataGridControl.Padding;
            destDataGridControl.RenderTransform = sourceDataGridControl.RenderTransform;
            destDataGridControl.RenderTransformOrigin = sourceDataGridControl.RenderTransformOrigin;
            destDataGridControl.Resources = sourceDataGridControl.Resources;
            destDataGridControl.ShowGridLines = sourceDataGridControl.ShowGridLines;
            destDataGridControl.SnapsToDevicePixels = sourceDataGridControl.SnapsToDevicePixels;
            destDataGridControl.Style = sourceDataGridControl.Style;
            destDataGridControl.TabIndex = sourceDataGridControl.TabIndex;
            destDataGridControl.Tag = sourceDataGridControl.Tag;
            destDataGridControl.Template = sourceDataGridControl.Template;
            destDataGridControl.ToolTip = sourceDataGridControl.ToolTip;
            destDataGridControl.Uid = sourceDataGridControl.Uid;
            destDataGridControl.UseLayoutRounding = sourceDataGridControl.UseLayoutRounding;
            destDataGridControl.VerticalAlignment = sourceDataGridControl.VerticalAlignment;
            destDataGridControl.VerticalContentAlignment = sourceDataGridControl.VerticalContentAlignment;
            destDataGridControl.Visibility = sourceDataGridControl.Visibility;

            destDataGridControl.dataGrid.CanUserAddRows = false;
            destDataGridControl.dataGrid.CanUserDeleteRows = false;
            destDataGridControl.dataGrid.CanUserReorderColumns = false;
            destDataGridControl.dataGrid.CanUserResizeColumns = false;
            destDataGridControl.dataGrid.CanUserResizeRows = false;
            destDataGridControl.dataGrid.CanUserSortColumns = false;
        }

        /// <summary>
        /// Keeps an ActualWidth listener on every column added to the grid and removes it from
        /// removed columns; a Reset from Columns.Clear carries no old items, which is why
        /// ClearColumns detaches the listeners itself.
        /// </summary>
        private void dataGrid_ColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (DataGridColumn o in e.NewItems)
                {
                    _dpdActualWidthProperty.AddValueChanged(o, dataGrid_ColumnWidthChanged);
                }
            }
            if (e.OldItems != null)
            {
                foreach (DataGridColumn o in e.OldItems)
                {
                    _dpdActualWidthProperty.RemoveValueChanged(o, dataGrid_ColumnWidthChanged);
                }                
            }
        }

        private void ClearColumnSubscriptions()
        {
            foreach (DataGridColumn o in dataGrid.Columns)
            {
                _dpdActualWidthProperty.RemoveValueChanged(o, dataGrid_ColumnWidthChanged);                
            }            
        }

        /// <summary>
        /// Records user width changes: an absolute width marks the column UserSet, and a return to
        /// Auto from UserSet marks it Auto; either one starts the 500 ms notification timer.
        /// Changes made while _updatingColumnWidth is set, and columns that are not template
        /// columns, are ignored. Changes to columns in other auto states do not start the timer.
        /// </summary>
        private void dataGrid_ColumnWidthChanged(object sender, EventArgs e)
        {
            var dgtc = sender as DataGridTemplateColumn;
            if (dgtc != null && !_updatingColumnWidth) // ignore some
            {
                bool bRestartTimer = false;
                // get the AttributeName of the column ... with this we can determine
                // which columns the user has modified, and which are floating.
                int realIndex;
                var columns = dataGrid.Columns;
                // Width kinds are stored by collection index, so the column's display index is
                // converted first.
                GetColumnAtDisplayIndex(columns, dgtc.DisplayIndex, out realIndex);
                var width = dgtc.Width;
                if (width.IsAbsolute)
                {
                    _columnWidth[realIndex] = TeltaTroColumnWidthType.UserSet;
                    bRestartTimer = true;
                }
                else if (dgtc.Width.IsAuto && _columnWidth[realIndex] == TeltaTroColumnWidthType.UserSet)
                {
                    _columnWidth[realIndex] = TeltaTroColumnWidthType.Auto;
                    bRestartTimer = true;
                }
                if (bRestartTimer)
                {
                    _columnWidthChangedTimer.Start();
                }
            }
        }

        /// <summary>
        /// When a cell switches to its editing template, keyboard focus goes straight to the
        /// TextBox inside it.
        /// </summary>
        private static void DataGridPreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            var dg = sender as DataGrid;
            if (dg != null)
            {
                var dgc = e.EditingElement.Parent as DataGridCell;

                if (dgc != null)
                {
                    var tb = MIVisualTreeHelper.FindChild<TextBox>(dgc);
                    if (tb != null)
                    {
                        tb.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Runs after every layout pass of the inner grid. When the extent width or horizontal
        /// offset changed, columns that start at or after the offset, while the visible width is
        /// not yet filled, are pinned to a fixed width: their current display width, capped at the
        /// viewport width minus the row header. With a 500 px viewport and a 20 px row header, a
        /// 600 px auto column is pinned at 480. Pinned columns are marked FixedOnContent. Pending
        /// controller updates are then flushed, and a current-cell check runs once when requested.
        /// </summary>
        private void DataGridLayoutUpdated(object sender, EventArgs e)
        {
            // only if data window is visible to user,
            if (IsLoaded)
            {
                _checkForVerticalScrollBar = false;
            }
            var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(dataGrid);
            if (sv != null && sv.ViewportHeight > 0)
            {
                if (_lastExtentWidth != sv.ExtentWidth || _lastHorizontalOffset != sv.HorizontalOffset)
                {
                    double leftSiderWidth = sv.ViewportWidth - dataGrid.RowHeaderActualWidth;
                    var dgchp = MIVisualTreeHelper.FindChild<DataGridColumnHeadersPresenter>(dataGrid);
                    var columns = dataGrid.Columns;
                    double startX = 0;
                    double endX = 0;

                    // get the column implementation
                    _updatingColumnWidth = true;
                    for (int i = 0; i < columns.Count; i++)
                    {
                        int realIndex;
                        var dgc = GetColumnAtDisplayIndex(columns, i, out realIndex);
                        var adjColWidth = dgc.Width.DisplayValue <= leftSiderWidth ? dgc.Width.DisplayValue : leftSiderWidth;

                        if (startX >= sv.HorizontalOffset && endX < leftSiderWidth)
                        {
                            DataGridColumnHeader column = null;
                            if (dgchp != null)
                            {
                                column = (DataGridColumnHeader)dgchp.ItemContainerGenerator.ContainerFromIndex(realIndex);
                            }
                            if (column != null)
                            {
                                if (!dgc.Width.IsAbsolute)
                                {
                                    dgc.Width = adjColWidth;
                                    _columnWidth[realIndex] = TeltaTroColumnWidthType.FixedOnContent;
                                }
                            }
                        }
                        else if (endX > leftSiderWidth)
                        {
                            break;
                        }
                        if (startX >= sv.HorizontalOffset)
                        {
                            if (endX == 0)
                            {
                                endX = startX + adjColWidth - sv.HorizontalOffset;
                            }
                            else
                            {
                                endX += adjColWidth;
                            }
                        }
                        startX = startX + adjColWidth;
                    }
                    _updatingColumnWidth = false;
                    _lastExtentWidth = sv.ExtentWidth;
                    _lastHorizontalOffset = sv.HorizontalOffset;
                }
            }

            bool bOldInitializing = _isInitializing;
            _isInitializing = true;
            // The flush runs with _isInitializing raised, so handlers that check it ignore events
            // caused by the flushed updates.
            Controller.FlushPendingUpdates();
            _isInitializing = bOldInitializing;

            if (IsLoaded && !_isInitializing && !IsEditingItem)
            {
                if (_forceCurrentCell)
                {
                    _forceCurrentCell = false;
                    GetValidCurrentCell(dataGrid, false);
                }
            }
        }

        /// <summary>
        /// Central scroll handler. It makes sure the bottom is fully reached when asked, keeps a
        /// right-scrolled view at its right end during vertical scrolling and resizing, snaps
        /// horizontal scrolling to whole columns while updating ColumnDisplayIndex, and restarts
        /// the row-list and content timers. Whenever it scrolls the viewer itself, it detaches from
        /// ScrollChanged so its own scrolls do not call it again.
        /// </summary>
        private void DataGridScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var myDataGrid = sender as DataGrid;

            ScrollViewer sv;
            if (myDataGrid != null)
            {
                sv = MIVisualTreeHelper.FindChild<ScrollViewer>(myDataGrid);
            }
            else
            {
                // The handler is attached to the ScrollViewer, so sender is normally that viewer,
                // and the grid is found as its parent.
                sv = e.Source as ScrollViewer;
                if (sv != null)
                {
                    myDataGrid = MIVisualTreeHelper.FindParent<DataGrid>(sv);
                }
            }
            if (sv != null && myDataGrid != null)
            {
                // Recorded so that PositionCaret, SelectWord and BeginEditCurrentCell select all
                // text instead of placing the caret after a horizontal scroll.
                if (myDataGrid.CurrentCell.IsValid && e.HorizontalChange != 0)
                {
                    var dgc = FindGridCell(myDataGrid, myDataGrid.CurrentCell);
                    if (dgc != null)
                    {
                        _scrollWhileEditing = true;
                    }
                }

                var sb = MIVisualTreeHelper.FindVisualChildByName<ScrollBar>(this, "PART_VerticalScrollBar");
                if (sb != null)
                {
                    // At or past the last scrollable offset, ScrollToBottom is called again with
                    // this handler detached, so the view rests exactly at the bottom.
                    if (e.VerticalOffset >= sv.ScrollableHeight)
                    {
                        // bottom, ensure we are scrolled down all the way
                        sv.ScrollChanged -= DataGridScrollChanged;
                        try
                        {
                            sv.ScrollToBottom();
                            e.Handled = true;
                        }
                        finally
                        {
                            sv.ScrollChanged += DataGridScrollChanged;
                        }
                    }
                    else if (e.VerticalChange > 0 && _checkForScrollToBottom
                        && Math.Abs(sb.Maximum - e.VerticalOffset) < 2 + _visibleDeletedRowCount
                        && sb.Maximum - e.VerticalOffset != 0 /* ignore frozen columns */)
                    {
                        // virtualization problem in dataGrid: We deleted a page of contents, scrolled to the
                        // bottom, and found that there is no way to view the last page of contents except
                        // by using the keyboard. DisplayX wants the last record at the bottom of the view.
                        // in this case, ensure we are scrolled down all the way
                        sv.ScrollChanged -= DataGridScrollChanged;
                        try
                        {
                            sv.ScrollToBottom();
                            e.Handled = true;
                        }
                        finally
                        {
                            sv.ScrollChanged += DataGridScrollChanged;
                        }
                    }
                }

                bool bForcedToRight = false;
                if (e.VerticalChange != 0 || e.ViewportWidthChange > 0 ||
                    (e.ViewportHeightChange != 0 && e.ViewportWidthChange == 0))
                {
                    // vertical scrolling or resizing, take the opportunity to keep the
                    // rightmost columns on the right
                    if (_forceScrollToRight)
                    {
                        sv.ScrollToRightEnd();
                        e.Handled = true;
                        bForcedToRight = true;
                    }
                }

                // Column snapping, tried in order: an offset of 0 makes the first column leftmost;
                // an extent change with no horizontal movement lines up to the current first
                // column; a jump to the left of exactly the scrollbar's width after load is
                // undone; any other horizontal change snaps to a column edge.
                if (!bForcedToRight)
                {
                    if (e.HorizontalOffset == 0)
                    {
                        ColumnDisplayIndex = 0;
                    }
                    else if (e.HorizontalChange == 0 && e.ExtentWidthChange != 0)
                    {
                        // Here we know that a new set of columns has been scrolled into view
                        // because they are wider than another set of columns. the HorizontalChange
                        // is zero, and _currentColumn has not yet been updated.
                        //
                        // ensure that when the DataGrid reorganizes itself to match, the
                        // scroll offset will stay the same, i.e. the first column displayed
                        // will be the first full column after the offset. (because it is
                        // partially scrolled off the left hand side)
                        sv.ScrollChanged -= DataGridScrollChanged;
                        try
                        {
                            int actualIndex;
                            var columns = myDataGrid.Columns;
                            double horizOffset = 0.0;
                            for (int i = 0; i < ColumnDisplayIndex; i++)
                            {
                                var dgc = GetColumnAtDisplayIndex(columns, i, out actualIndex);
                                if (dgc != null && dgc.Visibility == Visibility.Visible)
                                {
                                    horizOffset += dgc.Width.DisplayValue;
                                }
                            }
                            if (horizOffset != sv.HorizontalOffset)
                            {
                                sv.ScrollToHorizontalOffset(horizOffset);
                                e.Handled = true;
                            }
                        }
                        finally
                        {
                            sv.ScrollChanged += DataGridScrollChanged;
                        }
                    }
                    else if (_checkForVerticalScrollBar
                             && e.HorizontalChange < 0
                             && sb != null
                             && DataGridHelper.WPFPixelsEqual(Math.Abs(e.HorizontalChange),
                                             sb.ActualWidth))
                    {
                        // Undoes a shift to the left equal to the vertical scrollbar's width, as
                        // armed by DataGridLoaded.
                        sv.ScrollToHorizontalOffset(sv.HorizontalOffset +
                                                    Math.Abs(e.HorizontalChange));
                        e.Handled = true;
                    }
                    else if (e.HorizontalChange != 0)
                    {
                        // Only case where we actually move to a new column.
                        sv.ScrollChanged -= DataGridScrollChanged;
                        try
                        {
                            // Walks visible columns in display order, adding up widths. With
                            // widths of 100 each and a new offset of 150, column 1 straddles the
                            // offset: scrolling right snaps to 200 and makes column 2 leftmost,
                            // scrolling left snaps to 100 with column 1 leftmost. An offset
                            // exactly on a column edge is accepted as it is.
                            var columns = myDataGrid.Columns;
                            double horizOffset = 0.0;
                            for (int i = 0; i < columns.Count; i++)
                            {
                                int actualIndex;
                                var dgc = GetColumnAtDisplayIndex(columns, i, out actualIndex);
                                if (dgc != null && dgc.Visibility == Visibility.Visible)
                                {
                                    if (DataGridHelper.WPFPixelsEqual(horizOffset, e.HorizontalOffset))
                                    {
                                        // handles basic case where scrolled to point 
                                        // for columns
                                        // col width   0 /  6 /  12 ...
                                        // hOffset     6 / 12 /  12 ...            
                                        ColumnDisplayIndex = i;
                                        e.Handled = false; // let the DataGrid know scroll was OK                                    
                                        break;
                                    }
                                    if (horizOffset + dgc.Width.DisplayValue > e.HorizontalOffset)
                                    {
                                        if (_checkForScrollToRightEnd &&
                                            DataGridHelper.WPFPixelsEqual(e.HorizontalOffset, sv.ScrollableWidth))
                                        {
                                            sv.ScrollToRightEnd();
                                            ColumnDisplayIndex = i + 1;
                                        }
                                        else if (e.HorizontalChange > 0)
                                        {
                                            sv.ScrollToHorizontalOffset(horizOffset + dgc.Width.DisplayValue);
                                            ColumnDisplayIndex = i + 1;
                                        }
                                        else if (e.HorizontalChange < 0)
                                        {
                                            sv.ScrollToHorizontalOffset(horizOffset);
                                            ColumnDisplayIndex = i;
                                        }
                                        else
                                        {
                                            sv.ScrollToHorizontalOffset(horizOffset + dgc.Width.DisplayValue);
                                            ColumnDisplayIndex = i + 1;
                                        }
                                        e.Handled = true;
                                        break;
                                    }
                                    horizOffset += dgc.Width.DisplayValue;
                                }
                            }
                        }
                        finally
                        {
                            sv.ScrollChanged += DataGridScrollChanged;
                        }
                    }
                }
                // The row-list timer starts only when idle, so continuous scrolling gets one
                // update per 0.1 s.
                if (!_rowListChangedTimer.IsEnabled)
                {
                    // start fresh on each scroll.
                    _rowListChangedTimer.Interval = TimeSpan.FromSeconds(0.1);
                    _rowListChangedTimer.Start();
                }

                if (0 != e.HorizontalChange || 0 != e.VerticalChange)
                {
                    // set the timer to 1 second after ending: if user scrolls in the meantime, timer stops.
                    _contentChangedTimer.Interval = TimeSpan.FromSeconds(1);
                    _contentChangedTimer.Start();
                }
                if (0 != e.HorizontalChange || 0 != e.VerticalChange ||
                    0 != e.ViewportHeightChange || 0 != e.ViewportWidthChange)
                {
                    // Any scroll or viewport change asks the next layout pass to check the current
                    // cell again.
                    _forceCurrentCell = true;
                }
            }
        }

        /// <summary>
        /// Converts a display index to the column at that position and its index in the collection.
        /// It first checks the column at the same collection index, the usual case when nothing was
        /// reordered, then scans all columns. Out-of-range or unmatched display indices return null
        /// with actualIndex equal to the display index, so callers that use actualIndex without
        /// checking the result get the display index back.
        /// </summary>
        private static DataGridColumn GetColumnAtDisplayIndex(IList<DataGridColumn> columns, int displayIndex, out int actualIndex)
        {
            actualIndex = displayIndex;
            if (columns == null || displayIndex < 0 || displayIndex >= columns.Count)
            {
                return null;
            }
            if (columns[displayIndex].DisplayIndex == displayIndex)
            {
                return columns[displayIndex];
            }
            for (int i = 0; i < columns.Count; i++)
            {
                if (columns[i].DisplayIndex == displayIndex)
                {
                    actualIndex = i;
                    return columns[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Passes user selection changes to the controller, which owns the selection. Before load
        /// or during initialization the controller is not told, and in multi-row selection modes
        /// the item at position 0 of SelectedItems is removed with the handler detached. A change
        /// counts as adding when Ctrl is held or items were only added. During a row-header drag
        /// the current cell follows the last row that changed, in the first visible column.
        /// </summary>
        private void DataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsLoaded || _isInitializing)
            {
                if (DataGridSelectionMode.Single != dataGrid.SelectionMode)
                {
                    if (dataGrid.SelectedItems.Count > 0)
                    {
                        bool needToSubscribe = UnsubscribeFromSelectionChanged();
                        try
                        {
                            dataGrid.SelectedItems.RemoveAt(0);
                            e.Handled = true;
                        }
                        finally
                        {
                            if (needToSubscribe)
                            {
                                SubscribeToSelectionChanged();
                            }
                        }
                    }
                }
                return;
            }

            bool bCtrl = (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
            bool addingRowsToSelection = bCtrl || (e.AddedItems.Count > 0 && e.RemovedItems.Count == 0);
            
            Controller.NotifySelectionChanged(e.AddedItems, e.RemovedItems, addingRowsToSelection);            

            if (e.AddedItems.Count > 0 || e.RemovedItems.Count > 0)
            {
                if (_bDragging)
                {
                    DataGridCell dgc = null;
                    int colID;
                    GetColumnAtDisplayIndex(dataGrid.Columns, ColumnDisplayIndex, out colID);
                    object last_row = e.AddedItems.Count > 0 ? e.AddedItems[e.AddedItems.Count - 1] : e.RemovedItems[e.RemovedItems.Count - 1];
                    var dgr = dataGrid.ItemContainerGenerator.ContainerFromItem(last_row) as DataGridRow;

                    if (dgr != null)
                    {
                        DataGridCellsPresenter dgcp = MIVisualTreeHelper.FindChild<DataGridCellsPresenter>(dgr);
                        if (dgcp != null)
                        {
                            dgc = dgcp.ItemContainerGenerator.ContainerFromIndex(colID) as DataGridCell;
                        }
                        if (dgc != null)
                        {
                            SetCurrentCell(dataGrid, dgc, dgr.GetIndex(), ColumnDisplayIndex);
                            
                        }
                        GetValidCurrentCell(dataGrid, false);
                    }
                }
            }
            // Marked handled in every case, so the routed selection event goes no further.
            e.Handled = true;
        }

        /// <summary>
        /// Starts editing a new row: finds the first column, by display order, that the controller
        /// does not report as read-only, commits any open edit, and opens that column's cell on the
        /// last item, which is the new-item row when adding rows is allowed. Without an editable
        /// column it only scrolls that last row's first column into view.
        /// </summary>
        public void NewRow()
        {
            // find a column that can be edited
            int iColID = -1;
            for (int ii = 0; iColID < 0 && ii < dataGrid.Columns.Count; ii++)
            {
                int actualIndex;
                GetColumnAtDisplayIndex(dataGrid.Columns, ii, out actualIndex);
                if (!Controller.IsReadOnlyColumn(actualIndex))
                {
                    iColID = actualIndex;
                }
            }
            if (iColID >= 0)
            {
                CloseEdit(true);
                DataGridCell dgc = FindGridCell(dataGrid, dataGrid.Items.Count - 1, iColID);
                if (dgc != null)
                {
                    BeginEditCurrentCell(dataGrid, dgc, BeginEditCurrentCellBehavior.DoNothing, false);
                }
            }
            else
            {
                //couldn't find a good editable column
                FindGridCell(dataGrid, dataGrid.Items.Count - 1, 0);
            }
        }

        /// <summary>
        /// Runs an editing command on the focused TextBox and returns whether it ran. An
        /// InvalidOperationException from the command counts as not handled. When Delete cannot run
        /// as a command, a Delete key-down event is raised on the TextBox instead.
        /// </summary>
        public bool OnDataGridCommand(RoutedCommand command)
        {
            bool handled = false;
            var tb = Keyboard.FocusedElement as TextBox;
            if (tb != null && command != null)
            {
                if (command.CanExecute(null, tb))
                {
                    try
                    {
                        command.Execute(tb, null);
                        handled = true;
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
                else if (ApplicationCommands.Delete == command)
                {
                    var presSource = PresentationSource.FromVisual(tb);
                    if (presSource != null)
                    {
                        tb.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, presSource, 0, Key.Delete)
                        { RoutedEvent = Keyboard.KeyDownEvent });
                        handled = true;
                    }
                }
            }
            return handled;
        }

        /// <summary>
        /// Every mouse button release over the grid lets the controller report errors.
        /// </summary>
        private void DataGridMouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            Controller.ReportErrors(true);
        }

        /// <summary>
        /// Right-click opens the controller's context menu unless the parent visual of the click is
        /// a scrollbar Thumb or RepeatButton; during a row-header drag the click is swallowed.
        /// </summary>
        private void DataGridPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_bDragging)
            {
                e.Handled = true;
                return;
            }
            var v = e.OriginalSource as Visual;
            if (v != null)
            {
                v = MIVisualTreeHelper.FindParent<Visual>(v);
                if (v != null && v.GetType() != typeof(Thumb) && v.GetType() != typeof(RepeatButton))
                {
                    Controller.OnContextMenuRequested();
                    e.Handled = true;
                }
            }
            if (e.Handled)
            {
                Controller.ReportErrors(true);
            }
        }

        /// <summary>
        /// Classifies a clicked visual: colIndex is the cell's display index, -1 for a row header,
        /// the header column's display index when no row contains the visual, and int.MinValue when
        /// none of these match; dgr is null outside rows.
        /// </summary>
        private static void GetRowAndColumnClicked(Visual v, out DataGridRow dgr, out int colIndex)
        {
            dgr = MIVisualTreeHelper.FindParent<DataGridRow>(v);
            colIndex = int.MinValue;
            if (dgr != null)
            {
                var dgc = MIVisualTreeHelper.FindParent<DataGridCell>(v);
                if (dgc != null)
                {
                    colIndex = dgc.Column.DisplayIndex;
                }
                else
                {
                    var dgrh = MIVisualTreeHelper.FindParent<DataGridRowHeader>(v);
                    if (dgrh != null)
                    {
                        colIndex = -1;
                    }
                }
            }
            else
            {
                var dgchp = MIVisualTreeHelper.FindParent<DataGridColumnHeader>(v);
                if (dgchp != null)
                {
                    colIndex = dgchp.Column.DisplayIndex;
                }
            }
        }

        /// <summary>
        /// Lets the controller handle a double-click; _isInitializing is raised for the call, so
        /// handlers that check it ignore events fired by the controller's reaction, and it is
        /// restored afterwards.
        /// </summary>
        private void NotifyRowDoubleClick(RoutedEventArgs e, Visual v)
        {
            DataGridRow dgr;
            int colIndex;
            GetRowAndColumnClicked(v, out dgr, out colIndex);
            if (int.MinValue != colIndex)
            {
                bool valueSave = _isInitializing;
                _isInitializing = true;
                e.Handled = Controller.NotifyRecordDoubleClick(dgr, colIndex);
                _isInitializing = valueSave;
            }
        }

        /// <summary>
        /// Offers a click to the controller first; when the controller handles it, the caller skips
        /// the grid's own row handling. Clicks outside rows, cells, row headers and column headers
        /// are not offered.
        /// </summary>
        private bool NotifyRowChosen(RoutedEventArgs e, Visual v)
        {
            DataGridRow dgr;
            int colIndex;
            GetRowAndColumnClicked(v, out dgr, out colIndex);
            if (int.MinValue != colIndex)
            {
                bool valueSave = _isInitializing;
                _isInitializing = true;
                e.Handled = Controller.NotifyRecordChosen(dgr, colIndex);
                _isInitializing = valueSave;
            }
            return e.Handled;
        }

        /// <summary>
        /// Sets scroll hints when a scrollbar is pressed, after clearing all three. Pressing a
        /// vertical thumb arms the bottom check and counts visible invalid rows as extra tolerance;
        /// a horizontal thumb arms the right-end check. Pressing any part of a vertical scrollbar
        /// while fully scrolled right keeps the view at the right end. A RepeatButton press marks
        /// incremental scrolling until release.
        /// </summary>
        private void DataGridPreviewMouseLeftButtonDownForScroll(RoutedEventArgs e, Visual v)
        {

            _checkForScrollToRightEnd = false;
            _checkForScrollToBottom = false;
            _forceScrollToRight = false;

            var dg = MIVisualTreeHelper.FindParent<DataGrid>(v);
            var sb = MIVisualTreeHelper.FindParent<ScrollBar>(v);
            var th = MIVisualTreeHelper.FindParent<Thumb>(v);
            var rb = MIVisualTreeHelper.FindParent<RepeatButton>(v);
            IncrementallyScrolling = rb != null;

            if (th != null && sb != null)
            {
                if (sb.Orientation == Orientation.Vertical)
                {
                    _checkForScrollToBottom = true;
                    _visibleDeletedRowCount = 0;
                    DataGridRowsPresenter rowsPresenter = MIVisualTreeHelper.FindChild<DataGridRowsPresenter>(dataGrid);
                    if (rowsPresenter != null)
                    {
                        foreach (DataGridRow dgr in rowsPresenter.Children)
                        {
                            if (dgr != null && dgr.Visibility == Visibility.Visible && !Controller.IsValid(dgr.Item))
                            {
                                _visibleDeletedRowCount++;
                            }
                        }
                    }
                }
                else
                {
                    // DisplayX's wants the last record/column at the bottom right of the view
                    _checkForScrollToRightEnd = true;
                }
            }

            if (dg != null && sb != null && sb.Orientation == Orientation.Vertical)
            {
                // user about to scroll to the right, store state
                var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(dg);
                if (sv != null)
                {
                    if (DataGridHelper.WPFPixelsEqual(sv.ScrollableWidth, sv.HorizontalOffset))
                    {
                        _forceScrollToRight = true;
                    }
                }
            }
        }

        /// <summary>
        /// Left press inside a row. On a row header: Shift is swallowed, a double-click goes to the
        /// controller, and otherwise a drag selection starts, clearing the controller's selection
        /// unless Ctrl is held and refusing bring-into-view scrolls to the left until release. Rows
        /// with invalid items swallow the press. In an editing TextBox the click count and Shift
        /// choose between selecting all, selecting a word, extending the selection and placing the
        /// caret. Elsewhere in a cell, editing begins.
        /// </summary>
        private void DataGridPreviewMouseLeftButtonDownForRow(MouseButtonEventArgs e, Visual v)
        {
            if (MIVisualTreeHelper.FindParent<DataGridRowHeader>(v) != null)
            {
                // On a row header
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    // Shift does nothing here.
                    e.Handled = true;
                    return;
                }

                if (e.ClickCount == 2)
                {
                    NotifyRowDoubleClick(e, v);
                    return;
                }

                _bDragging = true;
                if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    Controller.OnSelectionCleared();
                }
                Controller.NotifyDragBegin();
                IncrementallyScrolling = true;
                var scp = MIVisualTreeHelper.FindParent<ScrollContentPresenter>(v);
                if (scp != null)
                {
                    scp.RequestBringIntoView += DataGridRequestBringIntoView;
                }
                return;
            }
            var dgr = MIVisualTreeHelper.FindParent<DataGridRow>(v);
            if (dgr != null && !Controller.IsValid(dgr.Item))
            {
                e.Handled = true;
                return;
            }
            var tb = MIVisualTreeHelper.FindParent<TextBox>(v);
            if (tb != null)
            {
                if (e.ClickCount > 1)
                {
                    if (e.ClickCount == 3)
                    {
                        SelectAllText(tb);
                    }
                    else if (e.ClickCount == 2 && !_scrollWhileEditing)
                    {
                        SelectWord(tb);
                    }
                }
                else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    SelectCharacters(tb);
                }
                else
                {
                    PositionCaret(tb);
                }
                e.Handled = true;
                return;
            }
            var dgc = MIVisualTreeHelper.FindParent<DataGridCell>(v);
            if (dgc != null)
            {
                DataGridPreviewMouseLeftButtonDownForCell(e, v);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Chooses the caret index on either side of a character by how close the point is to its
        /// leading edge. With leading X 10, trailing X 20 and a click at 13 the ratio is 0.7, so
        /// the caret goes before the character; at 18 it is 0.2 and the caret goes after it.
        /// </summary>
        private static int PositionCaretAtIndex(TextBox textBox, int index, Point screenPosition)
        {
            int result = -1;
            Rect leadingRect = textBox.GetRectFromCharacterIndex(index, false /* leading edge */);
            Rect trailingRect = textBox.GetRectFromCharacterIndex(index, true /* trailing edge */);
            double cloneness = (trailingRect.X - screenPosition.X) / (trailingRect.X - leadingRect.X);
            if (cloneness >= 0.5)
            {
                result = index;
            }
            else
            {
                result = index + 1;
            }
            return result;
        }

        /// <summary>
        /// Maps a point in a TextBox to a caret index. For right-aligned text a click left of the
        /// text gives 0, and any other click goes after the nearest character. A point over a
        /// character is resolved by PositionCaretAtIndex. For a point off the text, the nearest
        /// character decides: at the end of its line the same edge rule applies, at the start of
        /// the line the caret goes to the line start, and otherwise after the nearest character.
        /// </summary>
        private static int GetTextPosition(TextBox textBox, Point screenPosition)
        {
            int result = -1;
            int index = textBox.GetCharacterIndexFromPoint(screenPosition, true /* return nearest */);
            int currLine = textBox.GetLineIndexFromCharacterIndex(index);
            if (textBox.TextAlignment == TextAlignment.Right)
            {
                double actualWidth = textBox.ActualWidth;
                double extentWidth = textBox.ExtentWidth;
                // this is a special case because characters are right aligned instead of left                
                if (screenPosition.X < (actualWidth - extentWidth))
                {
                    result = 0;
                }
                else
                {
                    result = index + 1;
                }
            }
            else if (textBox.GetCharacterIndexFromPoint(screenPosition, false) >= 0)
            {
                result = PositionCaretAtIndex(textBox, index, screenPosition);
            }
            else
            {
                // GetCharacterIndexFromPoint could not find a character near the probe,
                // so we clicked below the last line, or at the end of the last line, or below
                int outOfLineDefault = textBox.GetCharacterIndexFromLineIndex(currLine)
                                       +
                                       textBox.GetLineLength(currLine);
                // On lines other than the last, the line length includes the line break, so one or
                // two positions are taken off to reach the last visible character.
                if (currLine < textBox.LineCount - 1)
                {
                    // if WPF's line too big for what IDs says it should be,
                    // this is the last line truncated into two parts.
                    outOfLineDefault--;
                    if (textBox.GetLineLength(currLine) > 1)
                    {
                        if (textBox.Text[outOfLineDefault - 1] == '\n' || textBox.Text[outOfLineDefault - 1] == '\r')
                        {
                            outOfLineDefault--;
                        }
                    }
                }
                if (index == (outOfLineDefault - 1))
                {
                    // clicked off the end of the line
                    result = PositionCaretAtIndex(textBox, index, screenPosition);
                }
                else if (index == textBox.GetCharacterIndexFromLineIndex(currLine))
                {
                    // clicked off the beginning of the line
                    result = textBox.GetCharacterIndexFromLineIndex(currLine);
                }
                else
                {
                    // clicked outside text line width
                    result = index + 1;
                }
            }
            return result;
        }

        /// <summary>
        /// Puts the caret where the mouse is and makes that the selection anchor. The TextBox
        /// captures the mouse, so drag selection keeps tracking outside it. If the layout update
        /// scrolls the grid horizontally, all text is selected instead.
        /// </summary>
        private void PositionCaret(TextBox textBox)
        {
            if (textBox != null)
            {
                _scrollWhileEditing = false;
                // subscribing when the PreviewMouseLeftButtonDown event has occurred and the current cell is in edit mode - 
                //causes the current cell also to scroll up or down when we try to drag 
                // and select the text in the current cell.
                dataGrid.PreviewMouseMove -= DataGridPreviewMouseMove;
                textBox.CaptureMouse();
                dataGrid.PreviewMouseMove += DataGridPreviewMouseMove;
                var pt = Mouse.GetPosition(textBox);
                textBox.CaretIndex = GetTextPosition(textBox, pt);
                SelectAnchorPosition = textBox.CaretIndex;
                textBox.SelectionStart = textBox.CaretIndex;
                textBox.SelectionLength = 0;
                UpdateGridLayout(dataGrid);
                if (_scrollWhileEditing)
                {
                    SelectAllText(textBox);
                }
                _isWordSelected = false;
            }
        }

        /// <summary>
        /// Fixed end of a mouse or Shift selection; SelectCharacters extends from it, and key-up,
        /// caret placement, word selection and select-all move it.
        /// </summary>
        private int SelectAnchorPosition { get; set; }

        private void SelectCharacters(TextBox textBox)
        {
            var pt = Mouse.GetPosition(textBox);
            int current = GetTextPosition(textBox, pt);
            SelectCharacters(textBox, current);
        }

        /// <summary>
        /// Selects between the anchor and current, in whichever order they come: anchor 7 and
        /// current 3 select 4 characters from 3. A negative position, as a failed lookup returns,
        /// leaves the selection unchanged.
        /// </summary>
        private void SelectCharacters(TextBox textBox, int current)
        {
            if (textBox == null)
            {
                return;
            }
            var anchor = SelectAnchorPosition;
            int start, end;
            if (anchor < current)
            {
                start = anchor;
                end = current;
            }
            else
            {
                start = current;
                end = anchor;
            }

            if (start < 0 || end < 0 || start > end)
            {
                return;
            }

            textBox.SelectionStart = start;
            textBox.SelectionLength = (end - start);
            UpdateGridLayout(dataGrid);
        }

        /// <summary>
        /// Selects the word around the caret; the end from GetWordAt is inclusive, hence the + 1.
        /// Unless the grid scrolled, the word bounds are saved and the anchor moves to the word's
        /// start, so DataGridPreviewMouseMove can extend the selection by words.
        /// </summary>
        private void SelectWord(TextBox textBox)
        {
            if (textBox != null)
            {
                int start, end;
                GetWordAt(textBox, textBox.CaretIndex, out start, out end);
                textBox.SelectionStart = start;
                textBox.SelectionLength = (end - start) + 1;
                UpdateGridLayout(dataGrid);
                if (_scrollWhileEditing)
                {
                    SelectAllText(textBox);
                }
                else
                {
                    _isWordSelected = true;
                    _wordStart = start;
                    _wordEnd = end;
                    SelectAnchorPosition = _wordStart;
                }
            }
        }

        /// <summary>
        /// Finds the inclusive bounds of the word around caretIndex, splitting at space, comma,
        /// period, slash, colon, hyphen and line breaks. start is one past the last separator
        /// before the caret, and end is one before the first separator at or after it. For "ab cd",
        /// caret 4 gives 3 to 4 and caret 1 gives 0 to 1. When caretIndex is the last index, end
        /// stays at the last character.
        /// </summary>
        private static void GetWordAt(TextBox textBox, int caretIndex, out int start, out int end)
        {
            start = 0;
            end = textBox != null ? textBox.Text.Length - 1 : 0;
            if (textBox != null)
            {
                int iRet = 0;
                char[] chars = new[] { ' ', ',', '.', '/', ':', '-', '\n', '\r' };
                if (caretIndex != 0)
                {
                    while (iRet != -1)
                    {
                        int cnt = caretIndex - start;
                        // must only search the beginning of the text to the caret position
                        // rather than the full text, or the IndexOfAny would find characters
                        // near the end of the text that weren't near the caret.
                        iRet = textBox.Text.IndexOfAny(chars, start, cnt);
                        if (iRet != -1)
                        {
                            start = iRet + 1;
                        }
                    }
                }
                if (caretIndex != end)
                {
                    iRet = textBox.Text.IndexOfAny(chars, caretIndex);
                    if (iRet != -1)
                    {
                        end = iRet - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Selects the whole text, leaves word-drag mode and resets the anchor to 0.
        /// </summary>
        private void SelectAllText(TextBoxBase textBox)
        {
            textBox.SelectAll();
            _isWordSelected = false;
            SelectAnchorPosition = 0;
        }

        /// <summary>
        /// Checks that a cell may enter edit mode and records it as the saved position; its row
        /// must hold a valid item. The controller is told that editing starts, with _isInitializing
        /// raised, and this may scroll, so the cell is fetched again through ScrollCellIntoView and
        /// its row checked again. dgCell is replaced through ref; false means do not edit.
        /// </summary>
        private bool IsCellValidForEdit(DataGrid grid, ref DataGridCell dgCell)
        {
            bool bRet = false;
            var dgr = MIVisualTreeHelper.FindParent<DataGridRow>(dgCell);
            if (dgr != null && Controller != null)
            {
                // we double clicked on a row
                if (Controller.IsValid(dgr.Item))
                {
                    // the row is good
                    int rowId = _currentRow = dgr.GetIndex();
                    int actualIndex;
                    GetColumnAtDisplayIndex(grid.Columns, dgCell.Column.DisplayIndex, out actualIndex);
                    _currentColumn = actualIndex;
                    bool valueSave = _isInitializing;
                    _isInitializing = true;
                    Controller.NotifyStartedEditing(dgr);
                    _isInitializing = valueSave;
                    // get the cell again, the datagrid may have scrolled
                    dgCell = ScrollCellIntoView(grid, rowId, actualIndex);
                    // get the row again, the datagrid may have scrolled
                    if (dgCell != null)
                    {
                        dgr = MIVisualTreeHelper.FindParent<DataGridRow>(dgCell);
                        if (dgr != null)
                        {
                            // the datagrid may have scrolled and this may not be a valid row - check whether or not we
                            // are in a deleted grid
                            if (Controller.IsValid(dgr.Item))
                            {
                                bRet = true;
                            }
                        }
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Puts a cell into edit mode. A read-only cell only becomes current, with a beep if asked.
        /// For an editable cell, it is validated and made current, BeginEdit is tried twice, and
        /// the editing TextBox is prepared as requested, with caret placement turned into
        /// select-all after a horizontal scroll. If any step fails, the finally block sets up a
        /// valid current cell again. The keyboard-focus handler stays detached throughout, so focus
        /// changes during the switch are not acted on.
        /// </summary>
        private void BeginEditCurrentCell(DataGrid grid, DataGridCell dgCell, BeginEditCurrentCellBehavior beginEditCurrentCellBehavior, bool beepOnReadOnly)
        {
            bool ignoreGotKeyBoardFocus = false;
            bool bValid = false;
            try
            {
                if (dgCell != null)
                {
                    if (!dgCell.IsReadOnly)
                    {
                        _scrollWhileEditing = false;
                        ignoreGotKeyBoardFocus = UnsubscribeFromGotKeyboardFocus();
                        if (!IsCellValidForEdit(grid, ref dgCell))
                        {
                            return;
                        }
                        SetCurrentCell(grid, dgCell, -1, -1);
                        if (!grid.BeginEdit())
                        {
                            if (!grid.BeginEdit())
                            {
                                return;
                            }
                        }

                        var tb = MIVisualTreeHelper.FindChild<TextBox>(dgCell);
                        if (tb == null)
                        {
                            return;
                        }

                        bValid = true;
                        _currentLinePosition = -1;

                        if (_scrollWhileEditing && beginEditCurrentCellBehavior == BeginEditCurrentCellBehavior.PositionCaret)
                        {
                            beginEditCurrentCellBehavior = BeginEditCurrentCellBehavior.SelectAll;
                        }

                        switch (beginEditCurrentCellBehavior)
                        {
                            case BeginEditCurrentCellBehavior.PositionCaret:
                                PositionCaret(tb);
                                break;
                            case BeginEditCurrentCellBehavior.SelectAll:
                                SelectAllText(tb);
                                break;
                        }
                    }
                    else
                    {
                        if (beepOnReadOnly)
                        {
                            SystemSounds.Beep.Play();
                        }
                        SetCurrentCell(grid, dgCell, -1, -1);
                    }
                }
            }
            finally
            {
                if (!bValid)
                {
                    GetValidCurrentCell(dataGrid, false);
                }
                _scrollWhileEditing = false;
                if (ignoreGotKeyBoardFocus)
                {
                    SubscribeToGotKeyboardFocus();
                }
            }
        }

        /// <summary>
        /// A single click in a cell commits any open edit and starts editing the clicked cell with
        /// the caret at the click point. Double and triple clicks inside an editing TextBox select
        /// a word or everything and do not restart editing.
        /// </summary>
        private void DataGridPreviewMouseLeftButtonDownForCell(MouseButtonEventArgs e, Visual v)
        {
            var dgc = MIVisualTreeHelper.FindParent<DataGridCell>(v);
            if (dgc != null)
            {
                if (e.ClickCount > 1)
                {
                    var textBox = MIVisualTreeHelper.FindParent<TextBox>(v);
                    if (textBox != null)
                    {
                        if (e.ClickCount == 3)
                        {
                            textBox.SelectAll();
                        }
                        else if (e.ClickCount == 2 && !_scrollWhileEditing)
                        {
                            SelectWord(textBox);
                        }
                    }

                    e.Handled = true;
                    return;
                }
                CloseEdit(true);
                BeginEditCurrentCell(dataGrid, dgc, BeginEditCurrentCellBehavior.PositionCaret, false);
                e.Handled = true;
            }
        }

        /// <summary>
        /// While the left button is held after a double-click selection, extends the selection to
        /// cover both the first word and the word under the pointer. With the first word at 4 to 6
        /// and the pointer's word at 10 to 12, the selection starts at 4 with length 9. Errors are
        /// reported on every move.
        /// </summary>
        private void DataGridPreviewMouseMove(object sender, MouseEventArgs e)
        {
            var v = e.OriginalSource as Visual;
            if (v != null)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    var textBox = MIVisualTreeHelper.FindParent<TextBox>(v) ?? v as TextBox;
                    if (textBox != null && _isWordSelected)
                    {
                        var pt = Mouse.GetPosition(textBox);
                        int current = GetTextPosition(textBox, pt);
                        int start, end;
                        GetWordAt(textBox, current, out start, out end);
                        textBox.SelectionStart = start < _wordStart ? start : _wordStart;
                        textBox.SelectionLength = end > _wordEnd ? end - textBox.SelectionStart + 1 : _wordEnd - textBox.SelectionStart + 1;
                        e.Handled = true;
                    }
                }
            }

            Controller.ReportErrors(true);
        }


        /// <summary>
        /// Returns the realized cell for a cell info, or null when the info is invalid, its row is
        /// not realized, or its column is not in Columns. Nothing is scrolled here.
        /// </summary>
        private static DataGridCell FindGridCell(DataGrid grid, DataGridCellInfo cellInfo)
        {
            DataGridCell dgc = null;
            if (cellInfo.IsValid)
            {
                var dgr = (DataGridRow)grid.ItemContainerGenerator.ContainerFromItem(cellInfo.Item);
                if (dgr != null)
                {
                    int colIndex = grid.Columns.IndexOf(cellInfo.Column);
                    if (colIndex > -1)
                    {
                        var dgcp = MIVisualTreeHelper.FindChild<DataGridCellsPresenter>(dgr);
                        if (dgcp != null)
                        {
                            dgc = dgcp.ItemContainerGenerator.ContainerFromIndex(colIndex) as DataGridCell;
                        }
                    }
                }
            }
            return dgc;
        }

        // col is the column id, not the AttributeID
        private DataGridCell FindGridCell(DataGrid grid, int rowIndex, int columnIndex)
        {
            // This lookup scrolls the cell into view before returning it, so calling it can move
            // the view; rows outside Items and negative columns return null without scrolling.
            DataGridCell dgc = null;
            if (rowIndex < 0 || rowIndex >= grid.Items.Count || columnIndex < 0)
            {
                return dgc;
            }
            dgc = ScrollCellIntoView(grid, rowIndex, columnIndex);
            return dgc;
        }

        /// <summary>
        /// A change in the collection view asks the next layout pass for a current-cell check and
        /// keeps a right-scrolled view at its right end.
        /// </summary>
        private void DataGridCollectionChanged(object sender, EventArgs e)
        {
            if (IsLoaded && !_isInitializing)
            {
                _forceCurrentCell = true;
                MaintainScrollToRightEnd();
            }
        }

        /// <summary>
        /// Keeps a valid current cell. Nothing happens while the controller defers updates or while
        /// there are no rows. The current-cell, layout and focus handlers are detached so moving
        /// the cell does not call this again, and every exit reattaches those that were attached. A
        /// current cell whose item is not bound is forced back to the saved position, reused while
        /// that position is on screen, or left alone. Otherwise the grid's cell is kept, or
        /// replaced by the saved position, then the next row, then the previous row if that search
        /// wrapped.
        /// </summary>
        private void GetValidCurrentCell(DataGrid grid, bool force)
        {
            if (Controller.UpdatesDeferred())
            {
                return;
            }

            var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(grid);
            if (sv == null || (sv.ExtentHeight == 0))
            {
                return;
            }

            bool bUpdateKeyBoardFocusForCell = false;
            DataGridCell dgc = null;
            DataGridRow dgr = null;
            int rowId = _currentRow;

            int columnId = _currentColumn;
            int desiredActualIndex;
            GetColumnAtDisplayIndex(grid.Columns, columnId, out desiredActualIndex);

            // We are setting grid.CurrentCell = ... later in this function.
            // Don't cause recursion
            grid.CurrentCellChanged -= DataGridCurrentCellChanged;
            bool bWasSubscribedToLayoutUpdated = UnsubscribeFromLayoutUpdated();
            bool bWasSubscribedToGotKeyboardFocus = UnsubscribeFromGotKeyboardFocus();

            if (grid.CurrentCell.IsValid && !Controller.IsBound(grid.CurrentCell.Item))
            {
                // if the grid has reorganized itself, still try to go with the saved cell.
                if (force)
                {
                    ScrollCellIntoView(grid, _currentRow, _currentColumn);
                    SetCurrentCell(grid, dgc, rowId, columnId);
                }
                else if ((int)sv.VerticalOffset <= _currentRow &&
                         _currentRow <= (int)(sv.VerticalOffset + sv.ViewportHeight))
                {
                    dgr = grid.ItemContainerGenerator.ContainerFromIndex(_currentRow) as DataGridRow;
                    if (dgr != null)
                    {
                        // check horizontal as well.
                        var ss = new Size(sv.ViewportWidth, sv.ViewportHeight);
                        int colEnd = DataGridHelper.CalculateSize(grid, // horizontal
                                                                 sv.ViewportWidth,
                                                                 sv.ViewportHeight,
                                                                 ColumnDisplayIndex, (int)sv.VerticalOffset,
                                                                 ref ss);
                        if (ColumnDisplayIndex <= _currentColumn && _currentColumn < colEnd)
                        {
                            var cp = MIVisualTreeHelper.FindChild<DataGridCellsPresenter>(dgr);
                            dgc = cp.ItemContainerGenerator.ContainerFromIndex(_currentColumn) as DataGridCell;
                            var chp = MIVisualTreeHelper.FindChild<DataGridColumnHeadersPresenter>(grid);
                            var hdr = chp.ItemContainerGenerator.ContainerFromIndex(_currentColumn) as DataGridColumnHeader;
                            if (hdr != null)
                            {
                                // we can use this cell.
                                dgc = cp.ItemContainerGenerator.ContainerFromIndex(_currentColumn) as DataGridCell;
                                SetCurrentCell(grid, dgc, rowId, columnId);
                            }
                        }
                        else
                        {
                            // don't get screwed up selecting other cells, force a new cell.
                            if (bWasSubscribedToGotKeyboardFocus)
                            {
                                SubscribeToGotKeyboardFocus();
                            }
                            if (bWasSubscribedToLayoutUpdated)
                            {
                                SubscribeToLayoutUpdated();
                            }
                            grid.CurrentCellChanged += DataGridCurrentCellChanged;
                            return;
                        }
                    }
                }
                else
                {
                    // don't get screwed up selecting other cells, force a new cell.
                    if (bWasSubscribedToGotKeyboardFocus)
                    {
                        SubscribeToGotKeyboardFocus();
                    }
                    if (bWasSubscribedToLayoutUpdated)
                    {
                        SubscribeToLayoutUpdated();
                    }
                    grid.CurrentCellChanged += DataGridCurrentCellChanged;
                    return;
                }
            }
            bool bCellFound = false;
            if (grid.CurrentCell.IsValid)
            {
                if (Controller.IsValid(grid.CurrentCell.Item))
                {
                    dgc = FindGridCell(grid, grid.CurrentCell);
                    dgr = grid.ItemContainerGenerator.ContainerFromItem(grid.CurrentCell.Item) as DataGridRow;
                    if (dgr != null && dgc != null)
                    {
                        rowId = dgr.GetIndex();
                        // During a row-header drag the current cell stays in the first visible
                        // column of its row, so it remains on screen.
                        if (_bDragging)
                        {
                            // make sure current cell is on the screen when dragging.
                            columnId = ColumnDisplayIndex;
                            int colID;
                            GetColumnAtDisplayIndex(grid.Columns, columnId, out colID);
                            dgc = FindGridCell(grid, rowId, colID);
                        }
                        else
                        {
                            columnId = grid.CurrentCell.Column.DisplayIndex;
                            bUpdateKeyBoardFocusForCell = true;
                        }
                    }
                    else
                    {
                        // row is currently invisible, try to find another cell.
                        dgc = FindGridCell(grid, rowId, desiredActualIndex);
                    }
                    bCellFound = true;
                }
            }
            if (!bCellFound && !_bDragging)
            {
                // possible that cell was deleted, can't have a null current cell by default
                // find a valid grid cell
                dgc = FindGridCell(grid, rowId, desiredActualIndex);
            }
            int rowIndex = rowId;
            int columnIndex = columnId;

            if (dgc == null && !_bDragging)
            {
                // DisplayX does not allow us to have no current cell.
                dgc = GetCellNextRow(grid, ref rowIndex, columnIndex);
                // A next-row search that wrapped to a row above the start means the start was at
                // the bottom, so the previous row is used instead.
                if (rowIndex < rowId)
                {
                    rowIndex = rowId;
                    columnIndex = columnId;
                    dgc = GetCellPreviousRow(grid, ref rowIndex, columnIndex);
                }
            }
            if (dgc != null)
            {
                if (!bUpdateKeyBoardFocusForCell)
                {
                    SetCurrentCell(grid, dgc, -1, -1);
                }
                // Keyboard focus moves to the new cell only if the grid already had focus, and
                // never during a drag.
                if (grid.IsKeyboardFocused || grid.IsKeyboardFocusWithin)
                {
                    if (!_bDragging && Keyboard.FocusedElement != dgc)
                    {
                        dgc.Focus();
                    }
                }
                UpdateGridLayout(grid);
                _currentRow = rowIndex;
                _currentColumn = columnIndex;
            }
            if (bWasSubscribedToGotKeyboardFocus)
            {
                SubscribeToGotKeyboardFocus();
            }
            if (bWasSubscribedToLayoutUpdated)
            {
                SubscribeToLayoutUpdated();
            }
            grid.CurrentCellChanged += DataGridCurrentCellChanged;
        }

        /// <summary>
        /// Makes a cell current and records it as the saved position. A rowId or columnDisplayIndex
        /// of -1 means take it from the cell. The cell is used only if its row index and display
        /// column match the ones requested, so a container that now shows a different item after a
        /// scroll is ignored.
        /// </summary>
        private void SetCurrentCell(DataGrid grid, DataGridCell dgc, int rowId, int columnDisplayIndex)
        {
            if (dgc != null)
            {
                var dgr = MIVisualTreeHelper.FindParent<DataGridRow>(dgc);
                if (rowId < 0)
                {
                    rowId = dgr.GetIndex();
                }
                if (columnDisplayIndex < 0)
                {
                    columnDisplayIndex = dgc.Column.DisplayIndex;
                }
                if (dgc.Column.DisplayIndex == columnDisplayIndex && (dgr.GetIndex() == rowId))
                {
                    _currentColumn = columnDisplayIndex;
                    _currentRow = rowId;
                    grid.CurrentCell = new DataGridCellInfo(dgc);
                    // If the DataGrid is not keyboard focused, SetCurrentCell( .. , false )
                    // will clear the current cell when we return to the data grid. we must
                    // somehow get the cell back into the keyboard focus.
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(grid), dgc);
                }
            }
        }

        /// <summary>
        /// Each time the grid changes its current cell, GetValidCurrentCell checks it; that method
        /// detaches this handler while it sets the cell itself.
        /// </summary>
        private void DataGridCurrentCellChanged(object sender, EventArgs e)
        {
            var dg = sender as DataGrid;
            if (dg != null)
            {
                GetValidCurrentCell(dg, false);
            }
        }

        /// <summary>
        /// Routes a left press by what was hit: scrollbars set scroll hints; rows are offered to
        /// the controller and otherwise go to the row logic; column headers are offered to the
        /// controller; a press anywhere else commits the open edit. The controller reports errors
        /// when the press was handled.
        /// </summary>
        private void DataGridPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _currentLinePosition = -1;

            var v = e.OriginalSource as Visual;
            if (v != null)
            {
                if (MIVisualTreeHelper.FindParent<ScrollBar>(v) != null)
                {
                    // clicking on a scrollbar
                    DataGridPreviewMouseLeftButtonDownForScroll(e, v);
                }
                else if (MIVisualTreeHelper.FindParent<DataGridRow>(v) != null)
                {
                    // clicking on a row (including row header)
                    if (!NotifyRowChosen(e, v))
                    {
                        DataGridPreviewMouseLeftButtonDownForRow(e, v);
                    }
                }
                else if (MIVisualTreeHelper.FindParent<DataGridColumnHeader>(v) != null)
                {
                    NotifyRowChosen(e, v);
                }
                else
                {
                    // clicking outside a row, about to move, so close, or dblclk to the right of the last col.
                    CloseEdit(true);
                }
            }
            if (e.Handled)
            {
                Controller.ReportErrors(true);
            }
        }

        // I need to be informed when some code causes the DataGrid to scroll right to bring the selected cell into
        // view (using JumpTo, or by scrolling down after deleting a page of rows). This is triggered when the 
        // grid is double clicked, for example, and the double click opens a window. Here, we catch this, and
        // rescroll the cell into view.
        private static void DataGridRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            var scp = sender as ScrollContentPresenter;
            if (scp == null)
            {
                return;
            }
            var cell = e.TargetObject as DataGridCell;
            if (cell == null)
            {
                return;
            }
            // The cell's position relative to the scroll presenter decides: a negative X means
            // that honouring the request would scroll left, so the request is marked handled.
            var generalTransform = cell.TransformToAncestor(scp);
            Point curPoint = generalTransform.Transform(new Point(0, 0));
            if (curPoint.X < 0)
            {
                // cell is to the left, ignore the request
                e.Handled = true;
            }
        }

        /// <summary>
        /// Ends incremental scrolling and any row-header drag. The bring-into-view hook added when
        /// the drag started is removed from the nearest scroll presenter. After a drag that left
        /// more than 100 rows selected in the grid, the grid selection is cleared and realized rows
        /// are marked again from the controller, which keeps the full selection.
        /// </summary>
        private void DataGridPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IncrementallyScrolling = false;
            var v = e.OriginalSource as Visual;
            if (v == null)
            {
                return;
            }

            ScrollContentPresenter scp;
            if (v is DataGrid)
            {
                scp = MIVisualTreeHelper.FindChild<ScrollContentPresenter>(v);
            }
            else
            {
                scp = MIVisualTreeHelper.FindParent<ScrollContentPresenter>(v);
            }

            if (scp != null)
            {
                scp.RequestBringIntoView -= DataGridRequestBringIntoView;
            }
            if (_bDragging)
            {
                Controller.NotifyDragEnd();
                _bDragging = false;
                if (dataGrid.SelectedItems.Count > 100)
                {
                    bool needToSubscribe = UnsubscribeFromSelectionChanged();
                    dataGrid.SelectedItems.Clear();
                    if (needToSubscribe)
                    {
                        SubscribeToSelectionChanged();
                    }
                    DataGridRowsPresenter rowsPresenter = MIVisualTreeHelper.FindChild<DataGridRowsPresenter>(dataGrid);
                    if (rowsPresenter != null)
                    {
                        foreach (DataGridRow dgRow in rowsPresenter.Children)
                        {
                            RefreshRowSelection(dgRow);
                        }
                    }
                }
            }
            if (e.Handled)
            {
                // continue to report errors
                Controller.ReportErrors(true);
            }
        }

        /// <summary>
        /// Hides the select-all button in the grid's corner, and arms the scrollbar-width check
        /// when the grid loads already scrolled horizontally with a vertical scrollbar showing.
        /// </summary>
        private void DataGridLoaded(object sender, RoutedEventArgs e)
        {
            var datagrid = sender as DependencyObject;
            if (datagrid != null)
            {
                var selAllButton = MIVisualTreeHelper.FindButtonByCommand(datagrid, "SelectAll");
                if (selAllButton != null)
                {
                    selAllButton.Visibility = Visibility.Hidden;
                    e.Handled = true;
                }                
            }
            var sv = MIVisualTreeHelper.FindChild<ScrollViewer>(dataGrid);
            if (sv != null &&
                sv.HorizontalOffset > 0 &&
                sv.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                _checkForVerticalScrollBar = true;
            }
        }

        private void NotifyWinContentsChanged()
        {
            if (Controller != null)
            {
                Controller.NotifyWinContentsChanged();
            }
        }

        /// <summary>
        /// Notifies the controller once the user's width changes have settled, and stops the timer
        /// so it fires once per burst.
        /// </summary>
        private void ColumnWidthChangedTimerElapsed(object sender, ElapsedEventArgs e)
        {
            NotifyWinContentsChanged();
            System.Timers.Timer timer = sender as System.Timers.Timer;
            if (timer != null)
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// Reports the current cell, starting from the saved position and refreshing it from the
        /// grid when the grid's current item is valid and bound. The column is a display index, or
        /// with bDisplayIndex false the collection index of that column; if no column has that
        /// display index, the value comes back unchanged.
        /// </summary>
        public void GetCurrentCellInfo(out int rowID, out int columnID, bool bDisplayIndex)
        {
            UpdateGridLayout(dataGrid);
            rowID = _currentRow;
            columnID = _currentColumn;
            var ci = dataGrid.CurrentCell;
            if (ci.IsValid)
            {
                if (Controller.IsValid(dataGrid.CurrentCell.Item))
                {
                    if (Controller.IsBound(dataGrid.CurrentCell.Item))
                    {
                        var dgr = dataGrid.ItemContainerGenerator.ContainerFromItem(dataGrid.CurrentCell.Item) as DataGridRow;
                        if (dgr != null)
                        {
                            rowID = dgr.GetIndex();
                        }
                        columnID = dataGrid.CurrentCell.Column.DisplayIndex;
                    }
                }
            }
            if (!bDisplayIndex)
            {
                GetColumnAtDisplayIndex(dataGrid.Columns, columnID, out columnID);
            }
        }

        /// <summary>
        /// Forces layout of the given element and then of this control, so positions read
        /// afterwards reflect scrolls just made.
        /// </summary>
        private void UpdateGridLayout(UIElement grid)
        {
            if (grid != null)
            {
                grid.UpdateLayout();
                UpdateLayout();
            }
        }

        /// <summary>
        /// Public way to force the same layout pass.
        /// </summary>
        public void ForceUpdate()
        {
            UpdateGridLayout(dataGrid);
        }

        /// <summary>
        /// A tool change commits any open cell edit.
        /// </summary>
        public void OnCurrentToolChanged()
        {
            CloseEdit(true);
        }

        #region " INotifyPropertyChanged Interface "

        /// <summary>
        /// Header icon height grows with the font: 9 px up to font size 10, then 0.3 px more per
        /// unit, so size 20 gives 12. SetFontInfo raises PropertyChanged for it.
        /// </summary>
        public double HeaderIconHeight
        {
            get
            {
                double fRet = 9;
                if (dataGrid.FontSize > 10)
                {
                    // about 30% at large font sizes
                    fRet += (dataGrid.FontSize - 10) * 0.3;
                }
                return fRet;
            }
        }

        /// <summary>
        /// Header icon width: 8 px up to font size 10, then 0.2 px more per unit, so size 20 gives
        /// 10.
        /// </summary>
        public double HeaderIconWidth
        {
            get
            {
                double fRet = 8;
                if (dataGrid.FontSize > 10)
                {
                    // about 20 % at large font sizes
                    fRet += (dataGrid.FontSize - 10) * 0.2;
                }
                return fRet;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for a property name; here only the header icon properties use it.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
