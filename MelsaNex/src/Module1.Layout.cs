using System;
using System.Printing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TeltaTro.MelsaNex.Controllers;

internal partial class Module1
{
    /// <summary>
    /// The window that holds a layout's page: a visible child of the layout window, which sizes it.
    /// </summary>
    internal static HwndSource CreateLayoutHwndSource(int hwndParent)
    {
        return CreateChildHwndSource("Layout", hwndParent);
    }

    /// <summary>
    /// The window that holds a legend designer's page, as CreateLayoutHwndSource's.
    /// </summary>
    internal static HwndSource CreateLegendDesignerHwndSource(int hwndParent)
    {
        return CreateChildHwndSource("LegendDesigner", hwndParent);
    }

    private static HwndSource CreateChildHwndSource(string name, int hwndParent)
    {
        const int WS_VISIBLE = 0x10000000;
        HwndSourceParameters parameters = new HwndSourceParameters(name);
        parameters.ParentWindow = new IntPtr(hwndParent);
        parameters.WindowStyle = WS_CHILD | WS_VISIBLE | WS_CLIPCHILDREN;
        return new HwndSource(parameters);
    }

    /// <summary>
    /// The number of frames of a layout window; 0 for a window that is no layout.
    /// </summary>
    internal static int GetLayoutNumItems(int win)
    {
        LayoutController controller = LayoutController.GetController(win);
        return controller != null ? controller.NumItems : 0;
    }

    /// <summary>
    /// Draws an element into an output window (print or export) at resolution resX, resY (dots
    /// per inch): turned by angle (degrees, counterclockwise) and mirrored as asked about its
    /// centre, its top left at (x, y) (1/96 inch), in grey for a printer that prints grey. False
    /// when it has no size or the host drew nothing.
    /// </summary>
    internal static unsafe bool PrintElement(UIElement element, int outputWin, double resX, double resY, double x, double y,
        bool flipX, bool flipY, PrintTicket printTicket, double angle)
    {
        if (element.RenderSize.Width <= 0 || element.RenderSize.Height <= 0)
        {
            element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            element.Arrange(new Rect(element.DesiredSize));
        }
        Size size = element.RenderSize;
        if (size.Width <= 0 || size.Height <= 0)
        {
            return false;
        }
        TransformGroup transform = new TransformGroup();
        transform.Children.Add(new ScaleTransform(flipX ? -1 : 1, flipY ? -1 : 1, size.Width / 2, size.Height / 2));
        transform.Children.Add(new RotateTransform(-angle, size.Width / 2, size.Height / 2));
        Rect bounds = transform.TransformBounds(new Rect(size));
        DrawingVisual visual = new DrawingVisual();
        using (DrawingContext context = visual.RenderOpen())
        {
            context.PushTransform(new TranslateTransform(-bounds.X, -bounds.Y));
            context.PushTransform(transform);
            context.DrawRectangle(new VisualBrush(element), null, new Rect(size));
        }
        int width = (int)Math.Ceiling(bounds.Width * resX / 96), height = (int)Math.Ceiling(bounds.Height * resY / 96);
        RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, resX, resY, PixelFormats.Pbgra32);
        bitmap.Render(visual);
        uint[] pixels = new uint[width * height];
        bitmap.CopyPixels(pixels, width * 4, 0);
        if (printTicket != null && (printTicket.OutputColor == OutputColor.Grayscale || printTicket.OutputColor == OutputColor.Monochrome))
        {
            for (int i = 0; i < pixels.Length; i++)
            {
                uint p = pixels[i];
                uint grey = (((p >> 16) & 0xff) * 30 + ((p >> 8) & 0xff) * 59 + (p & 0xff) * 11) / 100;
                pixels[i] = (p & 0xff000000) | (grey << 16) | (grey << 8) | grey;
            }
        }
        fixed (uint* bits = pixels)
        {
            return DrawBitmapIntoWindow(outputWin, (int)Math.Round((x + bounds.X) * resX / 96), (int)Math.Round((y + bounds.Y) * resY / 96),
                width, height, bits) != 0;
        }
    }
}
