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
         FrameProperties.BackgroundColor = LayoutController.ToBrush(PatternColor(tools.Brush.pattern, tools.Brush.forecolor));
         FrameProperties.BorderColor = LayoutController.ToBrush(PatternColor(tools.Border.pattern, tools.Border.color));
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
         FrameProperties.BorderColor = LayoutController.ToBrush(PatternColor(tools.Pen.pattern, tools.Pen.color));
         FrameProperties.BorderPenWidth = tools.Pen.penwidth;
         return true;
      }

      /// <summary>
      /// The frame's style as the host's pickers take it.
      /// </summary>
      private static TOOL_SETTINGS ToToolSettings( LayoutFrameProperties FrameProperties )
      {
         return ToToolSettings(LayoutController.ToNativeColor(FrameProperties.BackgroundColor), LayoutController.ToNativeColor(FrameProperties.BorderColor),
            (int)FrameProperties.BorderPenWidth);
      }

      /// <summary>
      /// A fill and a border (as both pen and border) as the host's pickers take them; no colour
      /// (null) goes as the hollow pattern 1 with white.
      /// </summary>
      internal static TOOL_SETTINGS ToToolSettings( uint? fill, uint? border, int penWidth )
      {
         const uint White = 0xffffff;
         TOOL_SETTINGS tools = new TOOL_SETTINGS();
         tools.Brush.pattern = fill.HasValue ? PatternSolid : PatternNone;
         tools.Brush.forecolor = fill ?? White;
         tools.Border.pattern = border.HasValue ? PatternSolid : PatternNone;
         tools.Border.color = border ?? White;
         tools.Border.penwidth = penWidth;
         tools.Pen = tools.Border;
         return tools;
      }

      /// <summary>
      /// The colour of a fill or line the pickers gave back; null (none) for the hollow pattern 1.
      /// </summary>
      internal static uint? PatternColor( int pattern, uint color )
      {
         return pattern == PatternNone ? null : color;
      }

      private const int PatternNone = 1, PatternSolid = 2;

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
