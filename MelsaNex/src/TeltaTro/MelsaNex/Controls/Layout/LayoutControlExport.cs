using System;
using System.Drawing;

namespace TeltaTro.MelsaNex.Controls.Layout
{
    /// <summary>
    /// Draws the page of a layout into the host's export window (an image file being written).
    /// </summary>
    public static class LayoutControlExport
    {
        /// <summary>
        /// Draws the frames that lie in the update rectangle (pixels) at the export's resolution
        /// (dots per inch); false without a layout, or when a frame could not be drawn.
        /// </summary>
        public static bool Export(ILayoutView view, IntPtr exportWin, Rectangle update, int hRes, int vRes)
        {
            return LayoutControlPrint.PrintFrames(view, exportWin.ToInt32(), update, hRes, vRes, null);
        }
    }
}
