/*
 * Shows the legend text frame properties dialog modally over the map window for a given
 * LegendTextFrameProperties object. The dialog is built with this controller, so it can call back
 * here for help and for the fixed text length cap.
 */
using System;
using TeltaTro.MelsaNex.Controls;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controllers
{
    public class LegendTextFramePropertiesController : ModalDialogController, ILegendTextFramePropertiesController
    {
        private MapLegendProvider _legendProvider;
        //------------------------------------------------------
        //  Show relevant dialogue
        //------------------------------------------------------
        public virtual bool ShowDialog(LegendTextFrameProperties legendTextFrameProperties)
        {
            bool result = true;

            // A null properties object returns false at once, without showing any dialog.
            if (legendTextFrameProperties == null) return false;

            LegendTextFramePropertiesDialog dialog = null;
            using (dialog = new LegendTextFramePropertiesDialog(this, legendTextFrameProperties))
            {
                if (dialog != null)
                {
                    /* get owner */
                    IntPtr owner = InteropUtility.ObtainDialogOwner(e_win_type._WIN_MAP_WINDOW);
                    // Only a result equal to true counts as accepted, so cancelling the dialog
                    // makes the method return false.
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
            InteropUtility.OpenHelpContext((uint)TeltaTro.MelsaNex.Interop.HelpContext.LegendTextFrameProperties);
        }
        /// <summary>
        /// Returns the Maximum text length that we support for LegendTextFrames
        /// </summary>
        public virtual int GetTextFrameTextMaxLen()
        {
            // Returns the same constant on every call; it is not asked from the host.
            return 2047;
        }

    }
}
