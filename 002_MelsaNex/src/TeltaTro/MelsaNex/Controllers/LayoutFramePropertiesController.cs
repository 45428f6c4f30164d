using System;
using TeltaTro.MelsaNex.Controls;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controllers
{
   public partial class LayoutFramePropertiesController: ModalDialogController, ILayoutFramePropertiesController
   {
      /// <summary>
      /// Show dialog
      /// </summary>
      /// <param name="FrameProperties">A LayoutFrameProperties  object</param>
      /// <param name="Frame">A IFrame object</param>
      /// <returns>True if user presses OK else false</returns>
      public virtual bool ShowDialog( LayoutFrameProperties FrameProperties, IFrame Frame )
      {
         // Starts true, so if the dialog could not be shown the caller would still see success;
         // only a shown dialog closed with anything but OK yields false.
         bool result = true;
         LayoutFramePropertiesDialog dialog = null;
         using (dialog = new LayoutFramePropertiesDialog(this, FrameProperties, Frame))
         {
            if (dialog != null)
            {
               /* get owner */
               IntPtr owner = InteropUtility.ObtainDialogOwner(e_win_type._WIN_MAP_WINDOW);
               // ShowModalDialog returns a nullable bool, so comparing with true turns a null
               // result into false.
               result = dialog.ShowModalDialog(owner, true) == true;
            }
         }
         return result;
      }

      /// <summary>
      /// Opens the dialog associated help
      /// </summary>
      public virtual void ShowDialogHelp()
      {
         /* show help for this dialog */
         InteropUtility.OpenHelpContext( (uint)TeltaTro.MelsaNex.Interop.HelpContext.LayoutFrameProperties );
      }

      /// <summary>
      /// Show region style pick dialog
      /// </summary>
      /// <param name="FrameProperties">A LayoutFrameProperties  object</param>
      /// <returns>True if user presses okay else false</returns>
      public unsafe virtual bool ShowRegionStylePickerDialog( LayoutFrameProperties FrameProperties )
      {
         // Passing zero mixed tools and a null changed-tools pointer means the picker runs for a
         // single frame and writes nothing back through the pointer.
         return ShowRegionStylePickerDialog(FrameProperties, 0, null);
      }

      /// <summary>
      /// Show line style pick dialog
      /// </summary>
      /// <param name="FrameProperties">A LayoutFrameProperties  object</param>
      /// <returns>True if user presses okay else false</returns>
      public unsafe virtual bool ShowLineStylePickerDialog( LayoutFrameProperties FrameProperties)
      {
         return ShowLineStylePickerDialog(FrameProperties, 0, null);
      }

      /// <summary>
      /// Show style picker dialog
      /// </summary>
      /// <param name="FrameProperties">A LayoutFrameProperties  object</param>
      /// <param name="mixedTools">Tools that are used to manipulate multiple objects</param>
      ///  <param name="changedTools">Tools that are used to manipulate multiple objects</param>
      /// <returns>True if user presses okay else false</returns>
      public virtual unsafe bool ShowStylePicker( LayoutFrameProperties FrameProperties, uint mixedTools, uint* changedTools )
      {
         bool retVal = false;

         // ShowLinePicker selects between the line and region pickers; both receive the same mixed
         // and changed tool arguments.
         if (FrameProperties.ShowLinePicker == true)
         {
            retVal = ShowLineStylePickerDialog(FrameProperties, mixedTools, changedTools);
         }
         else
         {
            retVal = ShowRegionStylePickerDialog(FrameProperties, mixedTools, changedTools);
         }
         return retVal;

      }

      /// <summary>
      /// Show style picker dialog
      /// </summary>
      /// <param name="FrameProperties">A LayoutFrameProperties  object</param>
      /// <returns>True if user presses okay else false</returns>
      public virtual unsafe bool ShowStylePicker(LayoutFrameProperties FrameProperties)
      {
         // Convenience overload with no mixed tools and no changed-tools output.
         return ShowStylePicker(FrameProperties, 0, null);
      }
   }
}
