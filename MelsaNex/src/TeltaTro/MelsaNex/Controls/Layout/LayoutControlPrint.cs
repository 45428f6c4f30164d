using System;
using System.Drawing;
using System.Printing;
using System.Windows;

namespace TeltaTro.MelsaNex.Controls.Layout
{
    /// <summary>
    /// Prints the page of a layout into the host's print window.
    /// </summary>
    public static class LayoutControlPrint
    {
        /// <summary>
        /// Prints the frames that lie in the update rectangle (printer pixels) at the printer's
        /// resolution (scaleX, scaleY dots per inch), in grey when the default printer prints grey.
        /// False without a layout, or when a frame could not be printed.
        /// </summary>
        public static bool Print(ILayoutView view, IntPtr printWin, Rectangle update, int scaleX, int scaleY)
        {
            PrintTicket ticket = null;
            try
            {
                ticket = LocalPrintServer.GetDefaultPrintQueue().UserPrintTicket;
            }
            catch (PrintSystemException)
            {
            }
            return PrintFrames(view, printWin.ToInt32(), update, scaleX, scaleY, ticket);
        }

        /// <summary>
        /// Draws the frames that lie in the update rectangle (device pixels at resX, resY dots per
        /// inch) into the output window, from the back: a host window's frame by the host, the
        /// others as pictures, each with its border.
        /// </summary>
        internal static unsafe bool PrintFrames(ILayoutView view, int outputWin, Rectangle update, double resX, double resY, PrintTicket ticket)
        {
            if (view == null || resX <= 0 || resY <= 0)
            {
                return false;
            }
            bool printed = true;
            foreach (DesignerItem frame in view.Frames)
            {
                LayoutItem item = frame.Item;
                Rectangle bounds = new Rectangle((int)(item.X * resX), (int)(item.Y * resY), (int)Math.Ceiling(item.Width * resX), (int)Math.Ceiling(item.Height * resY));
                if (!bounds.IntersectsWith(update))
                {
                    continue;
                }
                double x = item.X * 96, y = item.Y * 96;
                if (item.Type == LayoutItemType.Window && item.Window != IntPtr.Zero)
                {
                    s_rct rect = new s_rct { left = bounds.Left, top = bounds.Top, right = bounds.Right, bottom = bounds.Bottom };
                    printed &= Module1.PrintWindowIntoRect(item.Window.ToInt32(), outputWin, &rect) != 0;
                }
                else if (frame.Content is UIElement)
                {
                    printed &= Module1.PrintElement((UIElement)frame.Content, outputWin, resX, resY, x, y, false, false, ticket, frame.RotationAngle);
                }
                Module1.PrintDesignerItemBorder(frame, outputWin, resX, resY, x, y, ticket);
            }
            return printed;
        }
    }
}
