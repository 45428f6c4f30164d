using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TeltaTro.MelsaNex.Controls.MILegendDesigner
{
    /// <summary>
    /// The legend designer's page as a bitmap, whole or in tiles, without what only the designer
    /// shows (selection, guidelines, grid).
    /// </summary>
    public class LegendDesignerMedia
    {
        /// <summary>
        /// The page's top left width x height device pixels at the resolutions given (dots per
        /// inch) on white; null without a page.
        /// </summary>
        public static RenderTargetBitmap RenderAsBitmap(ILegendDesignerView view, double width, double height, double hRes, double vRes)
        {
            if (view == null || width < 1 || height < 1 || hRes <= 0 || vRes <= 0)
            {
                return null;
            }
            view.ShowDesignMarks(false);
            try
            {
                view.FramesVisual.UpdateLayout();
                return Render(view.FramesVisual, 0, 0, width, height, hRes, vRes);
            }
            finally
            {
                view.ShowDesignMarks(true);
            }
        }

        /// <summary>
        /// Starts tiling the page: returns the visual the tiles are drawn from (the designer marks
        /// hidden until EndTiling) and the page's size in device pixels at the resolutions and
        /// zoom given. Null, with both sizes 0, without a page.
        /// </summary>
        public static Visual BeginTiling(ILegendDesignerView view, double hRes, double vRes, double zoom, out double bitmapWidth, out double bitmapHeight)
        {
            bitmapWidth = bitmapHeight = 0;
            if (view == null)
            {
                return null;
            }
            view.ShowDesignMarks(false);
            FrameworkElement page = view.FramesVisual;
            page.UpdateLayout();
            bitmapWidth = page.ActualWidth * hRes / WpfHelper.GetWpfDeviceIndPixel * zoom;
            bitmapHeight = page.ActualHeight * vRes / WpfHelper.GetWpfDeviceIndPixel * zoom;
            return page;
        }

        /// <summary>
        /// A tile of the page whose visual BeginTiling returned: width x height device pixels from
        /// (x, y), at the resolutions and zoom BeginTiling was given, on white.
        /// </summary>
        public static RenderTargetBitmap GetNextTile(Visual visual, double x, double y, double width, double height, double hRes, double vRes, double zoom)
        {
            return Render((FrameworkElement)visual, x, y, width, height, hRes * zoom, vRes * zoom);
        }

        /// <summary>
        /// width x height device pixels of the page from (x, y) at the resolutions given, on white.
        /// </summary>
        private static RenderTargetBitmap Render(FrameworkElement page, double x, double y, double width, double height, double hRes, double vRes)
        {
            // The bitmap's dpi scales WPF units (1/96 inch) to its pixels.
            double hScale = WpfHelper.GetWpfDeviceIndPixel / hRes;
            double vScale = WpfHelper.GetWpfDeviceIndPixel / vRes;
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Ceiling(width), (int)Math.Ceiling(height), hRes, vRes, PixelFormats.Pbgra32);
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, width * hScale, height * vScale));
                dc.DrawRectangle(new VisualBrush(page) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Top }, null,
                    new Rect(-x * hScale, -y * vScale, page.ActualWidth, page.ActualHeight));
            }
            bitmap.Render(visual);
            return bitmap;
        }

        /// <summary>
        /// Ends the tiling BeginTiling started from this visual: the designer's marks show again.
        /// </summary>
        public static void EndTiling(Visual visual)
        {
            DependencyObject element = visual;
            while (element != null && !(element is ILegendDesignerView))
            {
                element = VisualTreeHelper.GetParent(element);
            }
            if (element != null)
            {
                ((ILegendDesignerView)element).ShowDesignMarks(true);
            }
        }
    }
}
