/*
 * Declares the contract between a WPF DataGrid control and its controller. The grid reports user
 * actions such as selection, column moves, key presses, editing, drags and header clicks through
 * the Notify and On methods. It asks the controller about row state, read-only columns, cursors,
 * DPI scaling and sorting.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace TeltaTro.MelsaNex.Controllers
{
	/// <summary>
	/// Four tools in declaration order, so their underlying values run 0 through 3. Any code that
	/// stores or compares them as integers depends on that order.
	/// </summary>
	public enum MelsaNexTool
	{
		selectTool,
		infoTool,
		hyperLinkTool,
		hypoLinkTool
	}

	public interface IDataGridController
	{
		void OnContextMenuRequested();
		void UserMovedColumn(int oldIndex, int newIndex);
		void NotifySelectionChanged(IList added, IList removed, bool bControlKey);
		void Reset(bool preserveColumnPosition);
		bool IsSelected(object row);
		bool IsValid(object row);
		bool IsBound(object row);
		void OnSelectionCleared();
		bool AllSelected();
		bool NoneSelected();
		void NotifyWinContentsChanged();
		void NotifyKeyDown(KeyEventArgs e);
		bool NotifyRecordChosen(DataGridRow row, int columnNumber);
		bool NotifyRecordDoubleClick(DataGridRow row, int columnNumber);
		string CellCursorName(int columnNumber);
		bool IsReadOnlyColumn(int columnNumber);
		bool BeepOnReadOnly { get; }
		void NotifyRowLoading(object row, bool bLoading);
		void NotifyDragBegin();
		void NotifyDragEnd();
		ListCollectionView CreateCollectionView();
		bool MenuHasFocus();
		void NotifyStartedEditing(DataGridRow row);
		void NotifyDoneEditing();
		void OnCurrentTool();
		void OnCellEnter(int columnIndex);
		int GetNextRow(int start, bool bWrap);
		int GetPreviousRow(int start, bool bWrap);
		void ReportErrors(bool bImmediate);
		void ClearEscapeKey();
		void RefreshAllRows();
		/// <summary>
		/// Both scale factors come back through ref parameters, so callers must assign the two
		/// doubles before the call.
		/// </summary>
		void GetDpiScaleFactors(Visual visual, ref double horizontalFactor,
			ref double verticalFactor);
		double GetWpfDeviceIndependentPixels();
		bool IsEmpty { get; }
		void FlushPendingUpdates();
		bool UpdatesDeferred();
		void ColumnHeaderClicked(int columnIndex, int displayIndex);
		void ColumnHeaderSortMenuClicked(int direction);
		string GeneratePublicUnsortCommand();
		bool Sort( List<string> columNames, List<bool> isAscendings, bool useMbCommand);
		void UnSort();
		string GetLastExecutedSort();
	}
}
