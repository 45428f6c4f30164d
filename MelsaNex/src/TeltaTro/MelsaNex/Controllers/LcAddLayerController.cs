using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controllers
{
	/// <summary>
	/// Controller for the open tables dialog.
	/// </summary>
	[ComVisible(false)]
	public class LcAddLayerController : ILcAddLayerController
	{
		private List<TableDefinition> _mappableTables;
		private List<TableDefinition> _selectedTables;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="openTables"></param>
		public LcAddLayerController(List<TableDefinition> openTables)
		{
			// The caller's list is kept by reference, so changes the caller makes later show up in
			// GetMappableTables.
			_mappableTables = openTables;
			_selectedTables = new List<TableDefinition>();
		}

		/// <summary>
		/// Invokes the view.
		/// </summary>
		/// <param name="hWndParent">The parent window handle for the dialog.</param>
		/// <returns>True if the dialog result is DialogResult.OK.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool InvokeView(IntPtr hWndParent)
		{
			LcAddLayerView lcView = new LcAddLayerView(this);
			WindowWrapper parent = new WindowWrapper(hWndParent);
            // The wrapper gives the native parent handle to ShowDialog so the dialog stays modal
            // over that window.
            lcView.ShowDialog(parent);
            return lcView.DialogResult == DialogResult.OK;
		}

		/// <summary>
		/// Gets the open layer control tables that can be added to the map.
		/// </summary>
		/// <returns></returns>
		public virtual List<TableDefinition> GetMappableTables()
		{
			return _mappableTables;
		}

		/// <summary>
		/// Adds to the Selected Tables list.
		/// </summary>
		/// <param name="tableDef"></param>
		public virtual void AddToSelectedTables(TableDefinition tableDef)
		{
			// Stores a copy holding only the name and default-theme flag, so later edits to the
			// caller's definition do not change the selection; duplicates are not filtered.
			_selectedTables.Add(new TableDefinition(tableDef.Name, tableDef.HasDefaultTheme));
		}

		/// <summary>
		/// Gets the selected list of tables to add to the map.
		/// </summary>
		/// <returns></returns>
		public virtual List<TableDefinition> GetSelectedTables()
		{
			// Returns the live list, so callers can modify the selection directly.
			return _selectedTables;
		}

        /// <summary>
        /// Tells the Help system to open the context sensitive help.
        /// </summary>
        public virtual void ShowHelp()
        {
            InteropUtility.OpenHelpContext(1850u);
        }



	}

}
