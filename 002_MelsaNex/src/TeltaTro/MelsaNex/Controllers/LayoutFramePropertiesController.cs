using System;
using System.Windows.Media;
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
      /// Show the host's region style picker on the frame's fill and border
      /// </summary>
      /// <param name="FrameProperties">A LayoutFrameProperties  object; takes the picked style on OK</param>
      /// <param name="mixedTools">Tools that differ between the objects being styled</param>
      /// <param name="changedTools">Receives the tools the user changed (may be null)</param>
      /// <returns>True if user presses okay else false</returns>
      public unsafe virtual bool ShowRegionStylePickerDialog( LayoutFrameProperties FrameProperties, uint mixedTools, uint* changedTools )
      {
         TOOL_SETTINGS tools = ToToolSettings(FrameProperties);
         if (Module1.RegionStyleDialog(&tools, mixedTools, changedTools) == 0)
         {
            return false;
         }
         FrameProperties.BackgroundColor = new SolidColorBrush(InteropUtility.NativeToClrColor(tools.Brush.forecolor));
         FrameProperties.BorderColor = new SolidColorBrush(InteropUtility.NativeToClrColor(tools.Border.color));
         FrameProperties.BorderPenWidth = tools.Border.penwidth;
         return true;
      }

      /// <summary>
      /// Show the host's line style picker on the frame's border
      /// </summary>
      /// <param name="FrameProperties">A LayoutFrameProperties  object; takes the picked style on OK</param>
      /// <param name="mixedTools">Tools that differ between the objects being styled</param>
      /// <param name="changedTools">Receives the tools the user changed (may be null)</param>
      /// <returns>True if user presses okay else false</returns>
      public unsafe virtual bool ShowLineStylePickerDialog( LayoutFrameProperties FrameProperties, uint mixedTools, uint* changedTools )
      {
         TOOL_SETTINGS tools = ToToolSettings(FrameProperties);
         if (Module1.LineStyleDialog(&tools, mixedTools, changedTools) == 0)
         {
            return false;
         }
         FrameProperties.BorderColor = new SolidColorBrush(InteropUtility.NativeToClrColor(tools.Pen.color));
         FrameProperties.BorderPenWidth = tools.Pen.penwidth;
         return true;
      }

      /// <summary>
      /// The frame's style as the host's pickers take it: its fill, and its border as both pen and
      /// border (a colour that is no solid colour counts as white).
      /// </summary>
      private static TOOL_SETTINGS ToToolSettings( LayoutFrameProperties FrameProperties )
      {
         SolidColorBrush fill = FrameProperties.BackgroundColor as SolidColorBrush;
         SolidColorBrush border = FrameProperties.BorderColor as SolidColorBrush;
         TOOL_SETTINGS tools = new TOOL_SETTINGS();
         tools.Brush.forecolor = InteropUtility.ClrToNativeColor(fill != null ? fill.Color : Colors.White);
         tools.Border.color = InteropUtility.ClrToNativeColor(border != null ? border.Color : Colors.White);
         tools.Border.penwidth = (int)FrameProperties.BorderPenWidth;
         tools.Pen = tools.Border;
         return tools;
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
