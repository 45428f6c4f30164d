using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace TeltaTro.MelsaNex.Controls
{
	/// <summary>
	/// Data gathered about the contents of a DataGrid. 
	/// </summary>
	internal sealed class RowListTracker
	{
		/// <summary>
		/// Row and column extents of one DataGrid, counted in items, because TrackRows works only
		/// when the scroll viewer scrolls by item.
		/// </summary>
		private readonly DataGrid _dataGrid;

		/// <summary>
		/// Constructor. Set all properties to 0 or <c>false</c>.
		/// </summary>
		/// <param name="dataGrid">
		/// The DataGrid whose rows are tracked.
		/// </param>
		public RowListTracker(DataGrid dataGrid)
		{
			_dataGrid = dataGrid;
			// Table summary information
			TopRow = 0;
			VisibleRowsCount = 0;
			LeftColumn = 0;
			VisibleColumnsCount = 0;
			TotalRowsCount = 0;
			// Change tracking information
			TopRowChanged = false;
			VisibleRowsCountChanged = false;
			LeftColumnChanged = false;
			VisibleColumnsCountIncreased = false;
			TotalRowsCountChanged = false;
		}

		#region Properties

		/// <summary>
		/// The index of the topmost row of the window.
		/// </summary>
		public int TopRow { get; private set; }

		/// <summary>
		/// The number of rows in the DataGrid which can be displayed in the window.
		/// </summary>
		public int VisibleRowsCount { get; private set; }

		/// <summary>
		/// The index of the leftmost column of the window.
		/// </summary>
		public int LeftColumn { get; private set; }

		/// <summary>
		/// The number of columns in the DataGrid which can be displayed in the window.
		/// </summary>
		public int VisibleColumnsCount { get; private set; }

		/// <summary>
		/// The total number of rows in the DataGrid.
		/// </summary>
		public int TotalRowsCount { get; private set; }

		/// <summary>
		/// <c>true</c> if the TopRow property has changed since the last OnContentChanged event.
		/// </summary>
		public bool TopRowChanged { get; private set; }

		/// <summary>
		/// <c>true</c> if the VisibleRowsCount property has changed since the last OnContentChanged event.
		/// </summary>
		public bool VisibleRowsCountChanged { get; private set; }

		/// <summary>
		/// <c>true</c> if the LeftColumn property has changed since the last OnContentChanged event.
		/// </summary>
		public bool LeftColumnChanged { get; private set; }

		/// <summary>
		/// <c>true</c> if the VisibleColumnsCount property has increased in value since the last OnContentChanged event.
		/// </summary>
		public bool VisibleColumnsCountIncreased { get; private set; }

		/// <summary>
		/// <c>true</c> if the TotalRowsCount property has changed since the last OnContentChanged event.
		/// </summary>
		public bool TotalRowsCountChanged { get; private set; }

		#endregion

		/// <summary>
		/// Tests if a specified row index is currently visible.
		/// </summary>
		/// <param name="idxRow">Test row index</param>
		/// <returns>
		/// <c>true</c> if the specified row index is currently visible.
		/// </returns>
		public bool IsRowVisible(int idxRow)
		{
			// The visible range is TopRow to TopRow + VisibleRowsCount - 1, inclusive. Example:
			// TopRow 20 with 15 visible rows gives 20 to 34. With 0 visible rows, no row is
			// visible.
			return idxRow >= TopRow && !(idxRow > (TopRow + VisibleRowsCount) - 1);
		}

		/// <summary>
		/// Synchronises the properties of this object with the contents of a data grid.
		/// </summary>
		/// <param name="sv">Scroll viewer of the data grid (may be null).</param>
		/// <param name="leftmostColumn">Leftmost visible column index.</param>
		/// <param name="visibleColumnsCount">Number of visible columns.</param>
		/// <returns>
		/// <c>true</c> if the current table extents differ from those recorded before the method is called.
		/// </returns>
		public bool TrackRows(ScrollViewer sv, int leftmostColumn, int visibleColumnsCount)
		{
			// Both early returns leave every property and flag unchanged. Physical scrolling is
			// rejected because VerticalOffset would then be in pixels rather than a row index.
			if (null == _dataGrid || null == sv)
				return false;

			// Can't handle other approach anymore
			if (!sv.CanContentScroll)
				return false;

			//Save the current values 
			int oldTopRow = TopRow;
			int oldLeftColumn = LeftColumn;
			int oldVisibleRowsCount = VisibleRowsCount;
			int oldVisibleColumnsCount = VisibleColumnsCount;
			int oldTotalRowsCount = TotalRowsCount;

			// With item scrolling, VerticalOffset is the top item index and ViewportHeight the
			// number of items shown. The casts drop any fractional part. Example: 20.0 and 14.6
			// give TopRow 20 and 14 rows before the partial-row check.
			TopRow = (int)sv.VerticalOffset;
			LeftColumn = leftmostColumn;
			VisibleRowsCount = (int)sv.ViewportHeight;
			VisibleColumnsCount = visibleColumnsCount;
			// ExtentHeight is the total item count under item scrolling.
			TotalRowsCount = (int)sv.ExtentHeight;

			// To get this right, I have to determine if the last row is completely visible or not.
			// If it's not, then the horizontal scrollbar is taking up its space and at least the current
			// repainting of the data model will determine a different number of row records. Strictly
			// speaking, the row records are wrong. But the row records say which are in the result
			// set, and which aren't. When the scrollbar (typically the horizontal scrollbar) will definitely be present
			// on the next custom scroll operation, then I need to ask for another row.
			DataGridRow dgr = _dataGrid.ItemContainerGenerator.ContainerFromIndex(TopRow + VisibleRowsCount) as DataGridRow;
			// ContainerFromIndex returns null for a row without a generated container, so the
			// count is extended only for a realized row just past the last counted one.
			if (null != dgr)
			{
				// For information on the relative layout of these two controls, when they look proper
				// (no missing row), the partial row is about 5 pixels short of the scrollbar.
				// When they look wrong (a missing row), the scrollbar is exactly on top of the
				// partial row record.
				GeneralTransform gt1 = dgr.TransformToVisual(sv);
				// Origin of the row in scroll viewer coordinates, so it can be compared with the
				// scrollbar origin in the same space.
				Point dgrOrigin = gt1.Transform(new Point(0, 0));

				// PART_HorizontalScrollBar is the part name in the standard ScrollViewer template.
				// A template without it falls back to the viewer's own height.
				ScrollBar hsbCtl = MIVisualTreeHelper.FindVisualChildByName<ScrollBar>(sv, "PART_HorizontalScrollBar");
				if (null != hsbCtl)
				{
					GeneralTransform hsbCtlTransformToRoot = hsbCtl.TransformToAncestor(sv);
					Point hsbtOrigin = hsbCtlTransformToRoot.Transform(new Point(0, 0));
					// If the partial row record starts above the top of the scrollbar,
					// it's partly visible and counts as a visible row.
					if (dgrOrigin.Y < hsbtOrigin.Y)		// These are 0-based we're comparing the Y values
					{
						// Example: with 14 rows, a partial row starting at Y 280 and a scrollbar
						// top at 290, the row shows above the bar and the count becomes 15.
						VisibleRowsCount = VisibleRowsCount + 1;
					}
				}
				else
				{
					// If the partial row record starts within the scrollviewer space,
					// it counts as a visible row.
					if (dgrOrigin.Y < sv.ActualHeight)
					{
						VisibleRowsCount = VisibleRowsCount + 1;
					}
				}
			}

			//Test for changes (after having updated the properties)
			TopRowChanged = oldTopRow != TopRow;
			LeftColumnChanged = oldLeftColumn != LeftColumn;
			VisibleRowsCountChanged = oldVisibleRowsCount != VisibleRowsCount;
			// Only growth in visible columns is reported, so narrowing the view does not by itself
			// count as a change.
			VisibleColumnsCountIncreased = oldVisibleColumnsCount < VisibleColumnsCount;
			TotalRowsCountChanged = oldTotalRowsCount != TotalRowsCount;
			// Any change is reported as true, and the individual flags remain readable until the
			// next call.
			return TopRowChanged
					|| VisibleRowsCountChanged
					|| TotalRowsCountChanged
					|| LeftColumnChanged
					|| VisibleColumnsCountIncreased;
		}
	}
}
