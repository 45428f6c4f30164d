using System.Collections.Generic;
using TeltaTro.MelsaNex.DataAccess;
using System.Windows.Media;

namespace TeltaTro.MelsaNex.Interop
{
	/// <summary>
	/// Support binding a C# object to a C++ object.
	/// A provider of data structures to be consumed by DataGrid.
	/// For the non-initial release, assume the object is always a row.
	/// However, the initial type might differ from later objects,
	/// and we may wish to have differing behavior depending on the object type.
	/// For the first release, assume it will always be a DataRow object.
	/// </summary>
	public interface IDataGridProvider<T> : System.ComponentModel.INotifyPropertyChanged, IBindingStateObserver<T>
	{
		/// <summary>
		/// When providing DataTable rows - a type of  Teltatro.MelsaNex.DataAccess.TeltaTroDocument.DataRow.
		/// </summary>
		T Fetch (int index);

		/// <summary>
		/// Total count of rows in a DataTable.
		/// </summary>
		int Count { get; }

		/// <summary>
		/// Count of columns in the DataTable.
		/// </summary>
		int ColumnsCount { get; }

		/// <summary>
		/// Provides a collection of column definitions from the DataTable.
		/// </summary>
		IList<TeltaTroColumn> Columns { get; }

		/// <summary>
		/// This function returns the index of a row in the data table (if it exists)
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		int IndexOf (T item);

		/// <summary>
		/// Change the order of the columns
		/// </summary>
		/// <param name="oldIndex">Initial index of the column</param>
		/// <param name="newIndex">New index of the column</param>
		void UpdateColumnsOrder (int oldIndex, int newIndex);

		/// <summary>
		/// Tell the provider that either selmin or selmax has changed, or both.  Optimizing to update the
		/// non-cached rows of the currency.  If selection-based, this provides a better way of tracking changes
		/// than simply clearing the caches.
		/// </summary>
		void FireSelectionChanged (int first, int last, bool bSelecting, bool bUnselectPrev);

		/// <summary>
		/// Takes a row id, not a position in the collection view.
		/// </summary>
		bool IsSelected (int rowId);

		/// <summary>
		/// When true, selection changes arrive through FireSelectionChanged rather than by clearing
		/// the caches.
		/// </summary>
		bool IsSelectionBased ();

		void InsertRow ();
		void UpdateRow (int id);
        /// <summary>
        /// Returns whether a row was created, so the view knows whether to go into editing.
        /// </summary>
        bool NewRow();
		bool DeleteSelection();
		void NotifyFontInfo(string fontFamily, double size, bool bItalic, bool bBold, Color fgColor);

		/// <summary>
		/// Returns whether the provider handled the choice; false lets the grid keep its default
		/// behavior.
		/// </summary>
		bool HandleRecordChosen(T row, int columnNumber);
		bool HandleRecordDoubleClick(T row, int columnNumber);

		bool IsHyperlinkColumn(int columnNumber);
		bool IsReadOnlyColumn(int columnNumber);
		/// <summary>
		/// When true, an edit attempt in a read-only column should beep instead of failing
		/// silently.
		/// </summary>
		bool BeepOnReadOnly{ get; }
        void NotifyDoneEditing();


		/// <summary>
		/// Copies the attributes of rowSrc onto rowDest; returns whether anything changed.
		/// </summary>
		bool UpdateRowAttributes(T rowDest, T rowSrc);


        /// <summary>
        /// Walk the rows, asking each one for Selected until the change is found
        /// </summary>
        /// <param name="start">Rowid to start incrementi/decrementing from</param>
        /// <param name="bForward">Forward or Backward search</param>
        /// <param name="bWrap">Wrap</param>
        /// <returns>Pass back -1 if a new index isn't found</returns>
        int FetchNext (int start, bool bForward, bool bWrap);
        bool IsLiveTable { get; }
        /// <summary>
        /// While true, updates are held back instead of refreshing the grid row by row.
        /// </summary>
        bool DeferUpdates { get; set; }
        uint GetDataGridDocHandle ();

        void Reset();
	}

}
