using System;

namespace TeltaTro.MelsaNex.Controls
{
	/// <summary>
	/// Summary information passed in a RowListChanged event.
	/// </summary>
	/// <remarks>
	/// All delegates of the RowListChanged event in the DataGrid plugin receive this in the 
	/// "e" argument.
	/// </remarks>
	public class RowListChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor: initialise all properties from the RowListTracker
		/// </summary>
		internal RowListChangedEventArgs(RowListTracker rowTracker)
		{
			// Copies a snapshot of the tracker, so handlers see the values from when the event was
			// created even if TrackRows runs again.
			TopRow = rowTracker.TopRow;
			// May include one partly visible bottom row that TrackRows added.
			VisibleRowsCount = rowTracker.VisibleRowsCount;
			LeftColumn = rowTracker.LeftColumn;
			VisibleColumnsCount = rowTracker.VisibleColumnsCount;
			TotalRowsCount = rowTracker.TotalRowsCount;
			TopRowChanged = rowTracker.TopRowChanged;
			LeftColumnChanged = rowTracker.LeftColumnChanged;
			VisibleRowsCountChanged = rowTracker.VisibleRowsCountChanged;
			// Only an increase in visible columns is reported. A decrease sets no flag.
			VisibleColumnsCountIncreased = rowTracker.VisibleColumnsCountIncreased;
			// Each flag is recomputed on every TrackRows call that gets past its early returns. A
			// call that finds no change clears the flags.
			TotalRowsCountChanged = rowTracker.TotalRowsCountChanged;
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
	}
}
