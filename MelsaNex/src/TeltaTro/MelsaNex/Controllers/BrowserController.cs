/*
 * Connects a browser-style data grid to its data provider and keeps the grid's selection display
 * in step with selection events from a shared event broker. Selection changes that the grid
 * reports during a drag are gathered into two sorted sets of row ids, one to add and one to
 * remove. When the drag ends, each set is merged into contiguous ranges and sent to the provider,
 * removals first. Row inserts and updates run with grid selection disabled, and when
 * IsHiddenBrowserTable reports nonzero, Toggle(false) is called first. Construction subscribes to
 * the broker, and CleanUpSubscriptions detaches that handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeltaTro.MelsaNex.Controls;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controllers
{
    public class BrowserController : DataGridController
    {
        /// <summary>
        /// Last bAddToSelection flag seen from the grid; when false, EndDelayedSelection asks the
        /// provider to unselect the previous selection with the first added range.
        /// </summary>
        private bool _bAddToSelection;
        /// <summary>
        /// Row ids waiting to be selected, kept sorted so FireSelectionChanged can merge
        /// consecutive ids into ranges.
        /// </summary>
        private SortedSet<int> _addToSelectionList;
        /// <summary>
        /// Row ids waiting to be unselected; an id that is still pending in the add set is
        /// cancelled there instead of being placed here.
        /// </summary>
        private SortedSet<int> _removeFromSelectionList;
        private EventBroker _eventBroker;

        /// <summary>
        /// The fields are set before FinishConstruction subscribes to the broker, so the selection
        /// handler is attached only once the controller is fully initialized.
        /// </summary>
        public BrowserController(int win, IDataGridView dataGridView, IDataGridProvider<TeltaTroRow> dataProvider)
            : base(win, dataGridView, dataProvider)
        {
            _bAddToSelection = false;
            _addToSelectionList = new SortedSet<int>();
            _removeFromSelectionList = new SortedSet<int>();
            _eventBroker = EventBroker.GetEventBroker();
            FinishConstruction();
        }

        /// <summary>
        /// Same initialization as the window-handle constructor, for a grid hosted through an
        /// HwndSource.
        /// </summary>
        public BrowserController(System.Windows.Interop.HwndSource hwndSource, IDataGridView dataGridView, IDataGridProvider<TeltaTroRow> dataProvider)
            : base(hwndSource, dataGridView, dataProvider)
        {
            _bAddToSelection = false;
            _addToSelectionList = new SortedSet<int>();
            _removeFromSelectionList = new SortedSet<int>();
            _eventBroker = EventBroker.GetEventBroker();
            FinishConstruction();
        }

        #region IDataGridController Methods and Properties

        public override void OnContextMenuRequested()
        {
            // Brings this window to the front before the context menu is displayed.
            MakeFront();
            InteropUtility.DisplayContextMenu(18);
        }

        /// <summary>
        /// Only records the change in the pending sets; nothing reaches the provider until
        /// EndDelayedSelection runs at drag end.
        /// </summary>
        public override void NotifySelectionChanged(IList added, IList removed, bool bAddToSelection)
        {
            AddTeltaTroRowsToSelectionList(added);
            RemoveTeltaTroRowsFromSelectionList(removed);
            _bAddToSelection = bAddToSelection;
        }

        public override void Reset(bool preserveColumnPosition)
        {
            // With preserveColumnPosition the leftmost column is captured before SetUpView and
            // then restored. Without it, the value 0 is applied, so a non-empty grid scrolls back
            // to its first column. An empty grid keeps whatever SetUpView left.
            int left = 0;
            if (preserveColumnPosition)
            {
                left = LeftmostColumn;
            }

            SetUpView();

            if (IsEmpty == false)
            {
                LeftmostColumn = left;
            }
        }

        public override bool IsSelected(object row)
        {
            if (row == null)
                return false;
            TeltaTroRow mirow = row as TeltaTroRow;
            if (mirow == null)
                return false;
            // The none-selected and all-selected states are checked before the per-row query to
            // the provider.
            if (NoneSelected())
                return false;
            if (AllSelected())
                return true;
            return _dataProvider.IsSelected(mirow.RowId);
        }

        public override bool IsValid(object row)
        {
            if (row == null)
                return false;
            TeltaTroRow mirow = row as TeltaTroRow;
            if (mirow == null)
                return false;
            return mirow.IsValid;
        }

        public override bool IsBound(object row)
        {
            if (row == null)
                return false;
            TeltaTroRow mirow = row as TeltaTroRow;
            if (mirow == null)
                return false;
            return mirow.IsBound;
        }

        public override void OnSelectionCleared()
        {
            // sends a wait cursor to the foreground window which for us is the map.
            Module1.wait_cursor2();

            Module1.sel_select_gid(0, 0, -1, 0);
        }

        public override void CleanUpSubscriptions()
        {
            _eventBroker.SelectionChanged -= EventBroker_SelectionChanged;
        }

        public override void UpdateRows(int id, bool bInsert, bool bUnsort)
        {
            try
            {
                // Any insert or update marks the grid as edited since its last sort or filter.
                _isEditedSinceLastSortFilter = true;
                // we keep all selection update processing on the map
                _dataGridView.DisableSelection();
                // An insert always unsorts or unfilters first; an update does so only when bUnsort
                // is set.
                if (bInsert)
                {
                    UnsortUnfilterIfSortedFiltered();
                    _dataProvider.InsertRow();
                    // once data is inserted we know all the rows are no longer sorted
                    _allSelected = false;
                }
                else
                {
                    if (bUnsort)
                        UnsortUnfilterIfSortedFiltered();
                    _dataProvider.UpdateRow(id);
                }
            }
            finally
            {
                // Runs in finally, so selection is re-enabled even if the provider throws.
                _dataGridView.EnableSelection();
            }
        }

        public override bool NewRecord()
        {
            unsafe
            {
                // if a browser is sorted, the best bet for a new record is to insert it
                // after the last record in the file.  To avoid needing to maintain that
                // index, we'll just unsort the table.  That causes the browser to flip
                // back to natural order.
                TeltaTroDataGridTable * pTable = (TeltaTroDataGridTable *)_dataProvider.GetDataGridDocHandle();
                if (Module1.IsHiddenBrowserTable(pTable->table) != 0)
                    Toggle(false);
            }

            // The provider row is created before the view row, and the provider's result is
            // returned no matter what the view does.
            bool success = _dataProvider.NewRow();

            _dataGridView.NewRow();

            return success;
        }

        public override void Deinitialize()
        {
            // Once the sets are null, the add and remove helpers do nothing, because each one
            // checks the sets for null before using them.
            if (_addToSelectionList != null)
            {
                _addToSelectionList.Clear();
                if (_addToSelectionList is IDisposable)
                    (_addToSelectionList as IDisposable).Dispose();
                _addToSelectionList = null;
            }
            if (_removeFromSelectionList != null)
            {
                _removeFromSelectionList.Clear();
                if (_removeFromSelectionList is IDisposable)
                    (_removeFromSelectionList as IDisposable).Dispose();
                _removeFromSelectionList = null;
            }
            _eventBroker = null;
            base.Deinitialize();               
        }

        public override void NotifyDragBegin()
        {
            base.NotifyDragBegin();
            // The pending sets are cleared after the base handling, so each drag starts with no
            // leftover ids.
            BeginDelayedSelection();
        }

        public override void NotifyDragEnd()
        {
            // Pending changes are flushed before the base drag-end handling runs.
            EndDelayedSelection();
            base.NotifyDragEnd();
        }

        #endregion

        // we cannot do full row selection in legacy
        // we only do contiguos ranges because of shortcomings in legacy
        private void FireSelectionChanged(SortedSet<int> sortedKeyList, bool bSelecting, bool bUnselectPrev)
        {
            // Example: {3,4,5,9,10} produces provider calls for (3,5) and (9,10). A single id {7}
            // skips the loop and produces (7,7). A null or empty set sends nothing.
            if (sortedKeyList != null && sortedKeyList.Count > 0)
            {
                var sortedListEnumerator = sortedKeyList.GetEnumerator();

                sortedListEnumerator.MoveNext();

                int firstFrom = sortedListEnumerator.Current;
                int prevFrom = firstFrom;
                if (sortedListEnumerator.MoveNext())
                {
                    do
                    {
                        int from = sortedListEnumerator.Current;
                        if (from == (prevFrom + 1))
                            prevFrom = from;
                        else
                        {
                            _dataProvider.FireSelectionChanged(firstFrom, prevFrom, bSelecting, bUnselectPrev);
                            // Only the first range carries the caller's unselect-previous request;
                            // later ranges must not clear the ranges that were just sent.
                            bUnselectPrev = false;
                            firstFrom = from;
                            prevFrom = from;
                        }

                    } while (sortedListEnumerator.MoveNext());
                }
                
                // Sends the last open range, which the loop never sends on its own.
                _dataProvider.FireSelectionChanged(firstFrom, prevFrom, bSelecting, bUnselectPrev);
            }
        }

        private void FinishConstruction()
        {
            UpdateSelectionStatus();
           _eventBroker.SelectionChanged += EventBroker_SelectionChanged;
        }

        private void EventBroker_SelectionChanged(object sender, EventArgs e)
        {
            // The selection status is updated before the grid redraws its selection, so the redraw
            // uses the fresh state.
            UpdateSelectionStatus();
            _dataGridView.RefreshSelection();
        }

        private void BeginDelayedSelection()
        {
            _addToSelectionList.Clear();
            _removeFromSelectionList.Clear();
        }

        private void EndDelayedSelection()
        {
            // Removals go first with bUnselectPrev false. Additions follow and ask to unselect the
            // previous selection only when the grid did not report an add-to-selection gesture.
            FireSelectionChanged(_removeFromSelectionList, false, false);
            FireSelectionChanged(_addToSelectionList, true, !_bAddToSelection);

            // Cleared so ids from this drag are not sent again on the next one.
            _addToSelectionList.Clear();
            _removeFromSelectionList.Clear();
         }

       private void UpdateDelayedSelection(IList added, IList removed, bool bAddToSelection)
        {
            AddTeltaTroRowsToSelectionList(added);
            RemoveTeltaTroRowsFromSelectionList(removed);
            _bAddToSelection = bAddToSelection;
        }

        private void AddTeltaTroRowsToSelectionList(IList rowList)
        {
            // Only the first element's type is checked; the whole list is assumed to hold
            // TeltaTroRow items once it passes.
            if (_addToSelectionList != null && rowList != null && rowList.Count > 0 && rowList[0].GetType() == typeof(TeltaTroRow))
            {
                for (int i = 0; i < rowList.Count; i++)
                {
                    int key = ((TeltaTroRow)rowList[i]).RowId;
                    if (_addToSelectionList.Contains(key) == false)
                        _addToSelectionList.Add(key);
                }
            }
        }

        private void RemoveTeltaTroRowsFromSelectionList(IList rowList)
        {
            // Both sets must exist, because a removal may cancel a pending addition. Example: if
            // id 5 is added and then removed during the same drag, it leaves the add set and is
            // never sent in either direction.
            if (_addToSelectionList != null && _removeFromSelectionList != null && rowList != null && rowList.Count > 0 && rowList[0].GetType() == typeof(TeltaTroRow))
            {
                for (int i = 0; i < rowList.Count; i++)
                {
                    int key = ((TeltaTroRow)rowList[i]).RowId;
                    //check if it was just added or has moved on to the next event
                    if (_addToSelectionList.Contains(key))
                        _addToSelectionList.Remove(key);
                    else if (_removeFromSelectionList.Contains(key) == false)
                        _removeFromSelectionList.Add(key);
                }
            }
        }

        private void UnsortUnfilterIfSortedFiltered()
        {
            unsafe
            {
                // if a browser is sorted, the best bet for a new record is to insert it
                // after the last record in the file.  To avoid needing to maintain that
                // index, we'll just unsort the table.  That causes the browser to flip
                // back to natural order.
                TeltaTroDataGridTable * pTable = (TeltaTroDataGridTable *)_dataProvider.GetDataGridDocHandle();
                // UpdateRows calls this while selection is disabled. Selection is enabled only
                // around Toggle(false) and then disabled again, so the caller's finally block
                // still finds it disabled.
                if (Module1.IsHiddenBrowserTable(pTable->table) != 0)
                {
                    _dataGridView.EnableSelection();
                    Toggle(false);
                    _dataGridView.DisableSelection();
                }
            }
        }
    }
}
