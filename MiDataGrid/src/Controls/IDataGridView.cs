/*
 * Declares the contract a data grid view offers its controller. It covers setting up and tearing
 * down the view, binding it to a ListCollectionView and an IDataGridController, and toggling
 * visible parts. It also covers scroll position, columns, selection, fonts, sort icons, editing
 * and cursor triggers, and it raises RowListChanged to report row list changes.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Automation.Peers;
using TeltaTro.MelsaNex.DataAccess;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Controls
{
	public interface IDataGridView
	{
		void Initialize(bool rightToLeft);
		void Deinitialize();
		void SetSubscriptions();
		void SetGridSize(double width, double height);

		System.Windows.Data.ListCollectionView CollectionView { get; set; }
		IDataGridController Controller { get; set; }

		double Width { get; set; }
		double Height { get; set; }

		/// <summary>
		/// Read-only here, so callers can observe the view's scaling but only the implementation
		/// can change it.
		/// </summary>
		double HorizontalScaleFactor { get; }
		double VerticalScaleFactor { get; }

		// GridLines
		bool ShowGridLines { get; set; }

		bool ShowToolBar { get; set; }
		bool ShowScrollBars { get; set; }
		bool ShowRowHeaders { get; set; }
		/// <summary>
		/// Enables the toolbar's command for a new row.
		/// </summary>
		bool IsNewRowEnabled { get; set; }

		//Scrolling
		int LeftmostColumn { get; set; }
		int TopmostRow { get; set; }

		/// <summary>
		/// The display and edit bindings are passed separately, so a column may render one binding
		/// and edit through another.
		/// </summary>
		void AddGridColumn(TeltaTroColumn column, Binding displayBinding, Binding editBinding, bool readyOnly);
		void RefreshSelection();
		void DisableSelection();
		void EnableSelection();
		void NewRow();

		void SetFontInfo(string fontFamily, double size, bool bItalic, bool bBold, Color fgColor);
		/// <summary>
		/// Returns a bool alongside the out values, so callers can tell whether the font data it
		/// fills in applies.
		/// </summary>
		bool GetFontInfo(out string fontFamily, out double size, out bool bItalic, out bool bBold, out Color fgColor);

		void SetAlternatingRowColor(Color color);

		void ClearSortIcons();
		/// <summary>
		/// The direction travels as a plain int rather than the enum type, keeping the signature
		/// free of that type.
		/// </summary>
		void SetSortIcon(int columnIndex, int sortDirection /* SortDirection */);
		void ResizeColumns(bool bIgnoreUserModifiedColumns, double dScale);

		void CloseEdit(bool bCommit);
		void ResetReadOnly();

		bool IsEditingItem { get; }
		bool IsInitializing { get; set; }
		bool OnDataGridCommand(RoutedCommand command);

		void AddCursorTrigger(TriggerBase triggerBase, string cursorName);

		//Use non-ref variables since this is used in proxy version also.  Avoid type casting.
		void GetCurrentCellInfo(out int rowID, out int columnID, bool bDisplayIndex);
		void OnCurrentToolChanged();

		void AddHeaderCursorTrigger(TriggerBase triggerBase, string cursorName);

		event RowListChangedEventHandler RowListChanged;
	}

	/// <summary>
	/// The signature every RowListChanged subscriber must match.
	/// </summary>
	public delegate void RowListChangedEventHandler(object sender, RowListChangedEventArgs e);
}
