using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// Provides bitmap capture funtionality.
    /// </summary>
    public class DataGridMedia
    {
        /// <summary>
        /// Get the current WPF resolution in dots per inch.
        /// </summary>
        /// <returns>Current WPF resolution.</returns>
        public static double GetWpfResolution(IDataGridController dataGridController)
        {
            // This resolution is the reference for every conversion in this class: device size =
            // WPF size x dpi / this value.
            return dataGridController.GetWpfDeviceIndependentPixels();
        }

        /// <summary>
        /// Renders this data grid to a bitmap.
        /// </summary>
        /// <param name="dgv">Data grid view.</param>
        /// <param name="width">Bitmap width.</param>
        /// <param name="height">Bitmap height.</param>
        /// <param name="hRes">Horizontal resolution.</param>
        /// <param name="vRes">Vertical resolution.</param>
        /// <returns>Bitmap rendering of this data grid.</returns>
        public static RenderTargetBitmap RenderAsBitmap(IDataGridView dgv, double width, double height, double hRes, double vRes)
        {
            // Returns null on any ApplicationException, including when dgv is not a
            // DataGridControl. Other exception types propagate.
            RenderTargetBitmap bitmap = null;

            DataGridControl dataGrid = dgv as DataGridControl;
            try
            {
                if (dataGrid == null)
                    throw new ApplicationException();

                // Scales the requested size by WPF resolution / device resolution. Example: width
                // 1000 at hRes 192 with a WPF resolution of 96 becomes 500.
                ResizeToWPFPixels(dgv.Controller, ref width, ref height, hRes, vRes);

                bitmap = SaveAsBitmap(dataGrid, width, height, hRes, vRes);
            }
            catch (ApplicationException)
            {
            }

            return bitmap;
        }

        /// <summary>
        /// Creates a Bitmap image of the current view of this data grid.
        /// </summary>
        /// <param name="original">Data grid to bitmap.</param>
        /// <param name="width">Requested width</param>
        /// <param name="height">Requested height.</param>
        /// <param name="hRes">Horizontal resolution of bitmap.</param>
        /// <param name="vRes">Vertical resolution of bitmap.</param>
        /// <returns>Bitmap image of current datagrid view.</returns>
        protected static RenderTargetBitmap SaveAsBitmap(DataGridControl original, double width, double height, double hRes, double vRes)
        {
            RenderTargetBitmap bitmap = null;
            DataGridControl clone = null;

            try
            {
                double widthWPF = 1;
                double heightWPF = 1;

                ResizeToWPFPixels(original.Controller, ref widthWPF, ref heightWPF, hRes, vRes);

                Size size;
                clone = DataGridHelper.CreateSizeScrollClone(original, width, height, out size);

                if (clone != null)
                {
                    Point upperLeft = new Point(0, 0);
                    // Captures from the clone's origin at the size CreateSizeScrollClone measured,
                    // so the bitmap holds only whole rows and columns.
                    bitmap = CaptureGrid(original.Controller, clone.dataGrid, upperLeft, size, hRes, vRes);
                }
            }
            catch (ApplicationException)
            {
            }
            finally
            {
                // The clone is deinitialized here on every path, including when the capture
                // throws.
                if (clone != null)
                {
                    clone.Deinitialize();
                }
            }

            return bitmap;
        }

        /// <summary>
        ///  Begin Tiling/Saving as Bitmap Tile
        /// </summary>
        /// <param name="dgv">Data grid view to tile</param>
        /// <param name="width">Width of bitmap (in 'meters')</param>
        /// <param name="height">Height of bitmap (in 'meters')</param>
        /// <param name="hRes">Horizontal Device resolution</param>
        /// <param name="vRes">Vertical Device resolution</param>
        /// <param name="scale">Scale to use when converting from 'meters' to pixels</param>
        /// <param name="bitmapWidth">full width of bitmap to be created in 'meters'</param>
        /// <param name="bitmapHeight">full height of bitmap to be created in 'meters'</param>
        /// <returns>Data grid created to handle printing of exact row and colunms to the bitmap</returns>
        public static DataGridControl BeginTiling(IDataGridView dgv, double width, double height, double hRes, double vRes, double scale, out double bitmapWidth, out double bitmapHeight)
        {
            // Starts a tiling session. Pass the returned clone to GetNextTile for each tile, then
            // to EndTiling. The result is null, with both sizes 0, when dgv is not a
            // DataGridControl or cloning fails.
            DataGridControl dataGrid = null;
            bitmapWidth = bitmapHeight = 0;

            DataGridControl dgc = dgv as DataGridControl;
            try
            {
                if (dgc == null)
                    throw new ApplicationException();

                // Caller units are divided by scale to get layout units, while the resolution is
                // multiplied by scale. Example: width 5 at scale 0.01 is 500 units, then resized
                // by WPF resolution / hRes.
                double widthWPF = width / scale;
                double heightWPF = height / scale;
                double hResDevice = hRes * scale;
                double vResDevice = vRes * scale;

                ResizeToWPFPixels(dgv.Controller, ref widthWPF, ref heightWPF, hRes, vRes);

                dataGrid = InitForSaveAsBitmapTile(dgc, widthWPF, heightWPF, hResDevice, vResDevice, out bitmapWidth, out bitmapHeight);
                // Converts back to caller units by multiplying by scale, the inverse of the
                // division above.
                bitmapWidth = bitmapWidth * scale;
                bitmapHeight = bitmapHeight * scale;
            }
            catch (ApplicationException)
            {
            }

            return dataGrid;
        }

        /// <summary>
        /// Get the next tile
        /// </summary>
        /// <param name="datagridcontrol">DataGridControl from BeginTiling</param>
        /// <param name="x">X offset from upper left corner of full image (in 'meters')</param>
        /// <param name="y">Y offset from upper left corner of full image (in 'meters')</param>
        /// <param name="width">full width of bitmap to be created (in 'meters')</param>
        /// <param name="height">full height of bitmap to be created (in 'meters')</param>
        /// <param name="hRes">Horizontal Device resolution</param>
        /// <param name="vRes">Vertical Device resolution</param>
        /// <param name="scale">Scale to use when converting from 'meters' to pixels</param>
        /// <param name="clipToFullRowCol">True if this is the last tile</param>
        /// <param name="tileWidth">OUTPUT:full width of bitmap created in 'meters'</param>
        /// <param name="tileHeight">OUTPUT:full height of bitmap created in 'meters'</param>
        /// <returns>bitmap</returns>
        public static RenderTargetBitmap GetNextTile(DataGridControl datagridcontrol, double x, double y,
                                                double width, double height, double hRes, double vRes,
                                                double scale, bool clipToFullRowCol,
                                                out double tileWidth, out double tileHeight)
        {
            // Size and offset go through the same conversion as BeginTiling, so each tile lines up
            // with the clone's layout.
            double widthWPF = width / scale;
            double heightWPF = height / scale;
            double hResDevice = hRes * scale;
            double vResDevice = vRes * scale;
            ResizeToWPFPixels(datagridcontrol.Controller, ref widthWPF, ref heightWPF, hRes, vRes);
            double xWPF = x / scale;
            double yWPF = y / scale;
            ResizeToWPFPixels(datagridcontrol.Controller, ref xWPF, ref yWPF, hRes, vRes);

            RenderTargetBitmap bitmap = SaveAsBitmapTile(datagridcontrol,
                                xWPF, yWPF,
                                widthWPF, heightWPF,
                                hResDevice, vResDevice, clipToFullRowCol, out tileWidth, out tileHeight);

            // Converts back to caller units, matching BeginTiling.
            tileWidth = tileWidth * scale;
            tileHeight = tileHeight * scale;

            return bitmap;
        }

        /// <summary>
        /// End Tiling/Saving as Bitmap Tile
        /// </summary>
        /// <param name="datagridcontrol">DataGridControl from BeginTiling</param>
        public static void EndTiling(DataGridControl datagridcontrol)
        {
            // Pass only a non-null result of BeginTiling, since this call dereferences it.
            datagridcontrol.Deinitialize();
        }

        /// <summary>
        /// Clones the datagrid and calculates full width and height of rows and cols
        /// </summary>
        /// <param name="dgc">DataGridControl to clone</param>
        /// <param name="width">width of clone (in WPF logical units)</param>
        /// <param name="height">height of clone(in WPF logical units)</param>
        /// <param name="hRes">horizontal device resolution</param>
        /// <param name="vRes">vertical device resolution</param>
        /// <param name="fullRowColPixelWidth">full width of clone (based on actual rows and cols)</param>
        /// <param name="fullRowColPixelHeight">full height of clone (based on actual rows and cols)</param>
        /// <returns></returns>
        private static DataGridControl InitForSaveAsBitmapTile(DataGridControl dgc, double width, double height,
                                            double hRes, double vRes, out double fullRowColPixelWidth, out double fullRowColPixelHeight)
        {
            Size size;
            DataGridControl clone = DataGridHelper.CreateSizeScrollClone(dgc, width, height, out size);

            if (clone != null)
            {
                // Dividing by the clone's scale factors puts these sizes in the same units as the
                // tile sizes from SaveAsBitmapTile.
                fullRowColPixelWidth = size.Width / clone.HorizontalScaleFactor;
                fullRowColPixelHeight = size.Height / clone.VerticalScaleFactor;
            }
            else
            {
                fullRowColPixelWidth = size.Width;
                fullRowColPixelHeight = size.Height;
            }

            return clone;
        }

        /// <summary>
        /// Get the next tile
        /// </summary>
        /// <param name="datagridcontrol">DataGridControl from BeginTiling</param>
        /// <param name="xWPF">X offset from upper left corner of tile (in WPF logical units)</param>
        /// <param name="yWPF">Y offset from upper left corner of tile (in WPF logical units)</param>
        /// <param name="width">full width of bitmap to be created (in WPF logical units)</param>
        /// <param name="height">full height of bitmap to be created (in WPF logical units)</param>
        /// <param name="hRes">Horizontal Device resolution</param>
        /// <param name="vRes">Vertical Device resolution</param>
        /// <param name="clipToFullRowCol">Clip to full row and column dimensions</param>
        /// <param name="tileWidth">OUTPUT:full width of bitmap created (in WPF logical units)</param>
        /// <param name="tileHeight">OUTPUT:full height of bitmap created (in WPF logical units)</param>
        /// <returns>bitmap</returns>
        protected static RenderTargetBitmap SaveAsBitmapTile(DataGridControl datagridcontrol, double xWPF, double yWPF,
                                double width, double height, double hRes, double vRes,
                                bool clipToFullRowCol, out double tileWidth, out double tileHeight)
        {
            // Renders the clone's region that starts at (xWPF, yWPF) with the given size.
            Size size = new Size(width, height);
            Point upperLeft = new Point(xWPF, yWPF);
            RenderTargetBitmap bitmap = CaptureGrid(datagridcontrol.Controller, datagridcontrol.dataGrid, upperLeft, size, hRes, vRes);

            tileWidth = size.Width / datagridcontrol.HorizontalScaleFactor;
            tileHeight = size.Height / datagridcontrol.VerticalScaleFactor;

            return bitmap;
        }

        #region Utility

        /// <summary>
        /// This method converts the width and height values, which are in device
        /// independent pixel (DIP) units, to values that are specific to this
        /// device. This is done to ensure a pixel perfect image.
        /// </summary>
        /// <param name="dataGridController">Controller providing the WPF resolution.</param>
        /// <param name="width">In device independent pixel (DIP) units.</param>
        /// <param name="height">In device independent pixel (DIP) units.</param>
        /// <param name="hRes">Horizontal resolution of device.</param>
        /// <param name="vRes">Vertical resolution of device.</param>
        private static void ResizeToWPFPixels(IDataGridController dataGridController, ref double width, 
            ref double height, double hRes, double vRes)
        {
            // Multiplies by WPF resolution / device resolution, the inverse of
            // ConvertFromWPFToDevice. Example: 3000 at 300 dpi with a reference of 96 gives 960.
            double hScale = 1;
            double vScale = 1;
            CalculateDPIScaleFactors(dataGridController, ref hScale, hRes, ref vScale, vRes);

            width *= hScale;
            height *= vScale;
        }

        /// <summary>
        /// Returns the horizontal and vertical scale factors for the point to 
        /// pixel transform for creating bitmaps.
        /// 
        /// The purpose of this method is to make sure the bitmap is a pixel 
        /// perfect image of a datagrid in the application.
        /// </summary>
        /// <param name="dataGridController">Controller providing the WPF resolution.</param>
        /// <param name="hScale">Horizontal pixel scale factor.</param>
        /// <param name="hRes">Device horizontal resolution.</param>
        /// <param name="vScale">Vertical pixel scale factor.</param>
        /// <param name="vRes">Device vertical resolution.</param>
        private static void CalculateDPIScaleFactors(IDataGridController dataGridController, 
            ref double hScale, double hRes, ref double vScale, double vRes)
        {
            // A resolution of zero or less leaves the factor at 1, so the value passes through
            // unchanged.
            hScale = 1;
            if (hRes > 0)
            {
                hScale = GetWpfResolution(dataGridController) / hRes;
            }
            
            vScale = 1;
            if (vRes > 0)
            {
                vScale = GetWpfResolution(dataGridController) / vRes;
            }
        }

        /// <summary>
        /// The bitmap is ceil(size x dpi / WPF resolution) pixels on each side. Example: 500 x 300
        /// at 192 dpi with a reference of 96 gives 1000 x 600. The translation moves pntUpperLeft
        /// to the bitmap origin, which makes tiles possible.
        /// </summary>
        private static RenderTargetBitmap CaptureGrid(IDataGridController dataGridController, Visual target,
            Point pntUpperLeft, Size size, double dpiX, double dpiY)
        {
            // Calculate bitmap pixel dimensions from the given size in device 
            // independent pixels.
            Size deviceSize = ConvertFromWPFToDevice(dataGridController, size, dpiX, dpiY);

            // Convert pixel values to integers, rounding up so the data grid
            // is not [partially] cut off.
            int w = (int)Math.Ceiling(deviceSize.Width);
            // Rounds up so the bitmap is never one pixel short of the grid.
            int h = (int)Math.Ceiling(deviceSize.Height);

            // Render the bitmap.
            RenderTargetBitmap bitmap =
                new RenderTargetBitmap(w, h, dpiX, dpiY, PixelFormats.Pbgra32);

            // A Pbgra32 render target starts transparent, so a white rectangle is painted first.
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                // Paint white background.
                dc.DrawRectangle(Brushes.White, null,
                    new Rect(0, 0, bitmap.Width, bitmap.Height));

                // Moves the top left corner of our current view to (0,0).
                dc.PushTransform(new TranslateTransform(
                    -pntUpperLeft.X, -pntUpperLeft.Y));

                VisualBrush visualBrush = new VisualBrush(target);

                // Size the visual brush to the actual size of the data grid.
                Rect innerBounds = VisualTreeHelper.GetDescendantBounds(target);
                // The brush rectangle is the visual's bounds, rounded up to whole device pixels
                // and converted back to WPF units. Example: 100.3 at 192 dpi is 200.6, rounded to
                // 201 px, giving 100.5 units.
                Size visualSize = ConvertFromWPFToDevice(dataGridController, innerBounds.Size, dpiX,
                    dpiY);
                int visualSizeWidth = (int)Math.Ceiling(visualSize.Width);
                int visualSizeHeight = (int)Math.Ceiling(visualSize.Height);
                double hScale = GetWpfResolution(dataGridController) / dpiX;
                double vScale = GetWpfResolution(dataGridController) / dpiY;
                Size visualBounds = new Size((visualSizeWidth * hScale), (visualSizeHeight * vScale));

                dc.DrawRectangle(visualBrush, null, new Rect(new Point(), visualBounds));
                dc.Pop();
                dc.Close();
            }
            // Nothing is drawn into the bitmap until Render, after the drawing context is closed.
            bitmap.Render(dv);
            
            return bitmap;
        }

        private static Size ConvertFromWPFToDevice(IDataGridController dataGridController,
            Size wpfSize, double dpiX, double dpiY)
        {
            // Example: 192 dpi against a reference of 96 gives a factor of 2. Equal resolutions
            // give 1.
            double horizConvFactor = dpiX / GetWpfResolution(dataGridController);
            double vertConvFactor = dpiY / GetWpfResolution(dataGridController);

            double width = wpfSize.Width * horizConvFactor;
            double height = wpfSize.Height * vertConvFactor;

            Size deviceSize = new Size(width, height);
            return deviceSize;
        }
        #endregion
    }
}
