using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TeltaTro.MelsaNex.Controls;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Interop;
using mmp = TeltaTro.MelsaNex.Preferences;

namespace TeltaTro.MelsaNex.Controllers
{
   public partial class LegendFramePropertiesController : ModalDialogController, ILegendFramePropertiesController
   {
      private MapLegendProvider _legendProvider;
      private UInt32 _hThematic;

      //------------------------------------------------------
      //  Show relevant dialogue
      //------------------------------------------------------
      public virtual unsafe bool ShowDialog(LegendFrameProperties legendFrameProperties, UIntPtr fHandleThemeProperties)
      {               
         bool result = true;

         // A null properties object or a zero theme handle fails before any dialog opens.
         if (legendFrameProperties == null) return false;

         if (fHandleThemeProperties == UIntPtr.Zero) return false;
         
            // The handle is kept in a field only while the dialog is open so that other members
            // can reach the theme; it is cleared to zero before returning.
            _hThematic = (UInt32)fHandleThemeProperties;       

         LegendFramePropertiesDialog dialog = null;
         using (dialog = new LegendFramePropertiesDialog( this, legendFrameProperties, true ))
         {
            if (dialog != null)
            {
               /* get owner */
               IntPtr owner = InteropUtility.ObtainDialogOwner( e_win_type._WIN_MAP_WINDOW );
               result = dialog.ShowModalDialog( owner, true ) == true;
            }
         }

         //if the dialog was closed with OK, sync the UI data through the thematic handle
         if (result)
         {
            // The thematic handle is synced only after OK, and a failed sync turns the result to
            // false even though the user pressed OK.
            result = UpdateThematicHandle(legendFrameProperties);                       
         }

         // Reset on every path after the dialog closes so a stale handle cannot be used by a later
         // call.
         _hThematic = 0;

         return result;
      }

      /// <summary>
      /// Overload with no theme handle; the dialog is created with its theme flag false and no
      /// thematic sync follows.
      /// </summary>
      public virtual bool ShowDialog(LegendFrameProperties legendFrameProperties)
      {
         bool result = true;

         if (legendFrameProperties == null) return false;

         LegendFramePropertiesDialog dialog = null;
         using (dialog = new LegendFramePropertiesDialog(this, legendFrameProperties, false))
         {
            if (dialog != null)
            {
               /* get owner */
               IntPtr owner = InteropUtility.ObtainDialogOwner(e_win_type._WIN_MAP_WINDOW);
               result = dialog.ShowModalDialog(owner, true) == true;
            }
         }

         return result;
      }

      /// <summary>
      /// Gets the list of paper units
      /// </summary>
      public virtual IEnumerable<string> GetPaperUnitsList()
      {
         // The list holds five resource strings in a fixed order; GetPaperUnitIndex and
         // GetPaperUnits rely on positions in this order.
         List<string> units = new List<string>(6);
         units.Add( TeltaTro.MelsaNex.Interop.InteropUtility.GetResString(5111) );
         units.Add( TeltaTro.MelsaNex.Interop.InteropUtility.GetResString(5112) );
         units.Add( TeltaTro.MelsaNex.Interop.InteropUtility.GetResString(5102) );
         units.Add( TeltaTro.MelsaNex.Interop.InteropUtility.GetResString(5105) );
         units.Add( TeltaTro.MelsaNex.Interop.InteropUtility.GetResString(5106) );
         return units;
      }

      /// <summary>
      /// Gets page unit index in the Paper units list for the specified page unit
      /// </summary>
      /// <param name="curUnit">Page Unit</param>
      /// <returns>Current index (Can be greater than the list returned by GetPaperUnitsList() because the current value is not in the list</returns>
      public virtual int GetPaperUnitIndex(int curUnit)
      {
         // The returned index can be past the end of the list when the current unit is not one of
         // the listed ones.
         return Module1.GetCurrentPaperUnitIndex(curUnit);
      }

      /// <summary>
      /// Gets page unit as a short for the specified page unit index
      /// </summary>
      /// <param name="index">Index of page unit in list</param>
      /// <returns>Page Unit</returns>
      public virtual short GetPaperUnits(int index)
      {
         return Module1.GetPaperUnitsByID(index);
      }

      /// <summary>
      /// Opens the dialog associated help
      /// </summary>
      public virtual void ShowDialogHelp()
      {
         /* show help for this dialog */           
         InteropUtility.OpenHelpContext((uint)TeltaTro.MelsaNex.Interop.HelpContext.LegendFrameProperties);
      }

      /// <summary>
      /// Writes the legend's title, subtitle and row order into the theme (_hThematic); true when
      /// the theme took them.
      /// </summary>
      private unsafe bool UpdateThematicHandle(LegendFrameProperties legendFrameProperties)
      {
         LegendOrder order = LegendOrder.Individual;
         LegendDesignerInterop.ConvertLDOrderToLegendOrder(legendFrameProperties.Order, &order);
         IntPtr title = Marshal.StringToHGlobalAnsi(legendFrameProperties.Title);
         IntPtr subtitle = Marshal.StringToHGlobalAnsi(legendFrameProperties.Subtitle);
         try
         {
            return Module1.Theme_SetLegendProperties(_hThematic, (sbyte*)title, (sbyte*)subtitle, order) != 0;
         }
         finally
         {
            Marshal.FreeHGlobal(title);
            Marshal.FreeHGlobal(subtitle);
         }
      }
   }
}
