using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace TeltaTro.MelsaNex.Controllers
{
   using TeltaTro.MelsaNex.Controls;
   using TeltaTro.MelsaNex.Interop;

   public class RedistricterController : DataGridController
   {
      public RedistricterController(HwndSource hwndSource, IDataGridView dataGridView, IDataGridProvider<TeltaTroRow> dataProvider)
         : base(hwndSource, dataGridView, dataProvider)
      {
      }

      #region IGridViewController Members

      /// <summary>
      /// Shows the right-click context menu
      /// </summary>
      public override void OnContextMenuRequested()
      {
         /* display context menu */
         InteropUtility.DisplayContextMenu((uint)ButtonPadMenu.BDM_POP_REDISTRICTER_MENU);
      }

      /// <summary>
      /// Notification of selection made by user
      /// </summary>
      public override void NotifySelectionChanged(System.Collections.IList added, System.Collections.IList removed, bool bControlKey)
      {
      }

      /// <summary>
      /// Resets columns in the table listing to their default, the format stored in the workspace.
      /// </summary>
      public override void Reset(bool preserveColumnPosition)
      {
         // The column-position flag is ignored; the view is always rebuilt from its default setup.
         SetUpView();
      }

      /// <summary>
      /// Is the item passed in selected
      /// </summary>
      /// <param name="row">row</param>
      /// <returns>True on selected; false otherwise</returns>
      public override bool IsSelected(object row)
      {
         // Rows never report as selected; selection here is driven by redistricting, not the grid.
         return false;
      }

      /// <summary>
      /// Is the geometry valid
      /// </summary>
      /// <param name="row">row</param>
      /// <returns>True if valid; false otherwise</returns>
      public override bool IsValid(object row)
      {
         if (null == row)
            return false;
         // A cast never yields null from a non-null object; a row of another type throws instead.
         TeltaTroRow item = (TeltaTroRow)row;
         if (null == item)
            return false;
         return item.IsValid;
      }

      /// <summary>
      /// Is the row bound
      /// </summary>
      /// <param name="row">row</param>
      /// <returns>True if bound; false otherwise</returns>
      public override bool IsBound(object row)
      {
         if (null == row)
            return false;
         // Same as IsValid: a non-TeltaTroRow object throws rather than returning false.
         TeltaTroRow item = (TeltaTroRow)row;
         if (null == item)
            return false;
         return item.IsBound;
      }

      /// <summary>
      /// Clears the selection in all the rows
      /// </summary>
      public override void OnSelectionCleared()
      {
      }

      /// <summary>
      /// Returns true if all items are selected in the list
      /// </summary>
      public override bool AllSelected()
      {
         // All of the regions in the layout are selected because they must be at the 
         // front for redistricting to work.
         return true;
      }

      /// <summary>
      /// Returns true if no items are selected in the list
      /// </summary>
      public override bool NoneSelected()
      {
         // In general there is no provision to deselect all rows for a 
         // redistricting island because that should result in the island
         // being deleted.  It should all be under the control of redistricting.
         return false;
      }

      public override void CleanUpSubscriptions()
      {
      }

      #endregion
   }
}
