using System.IO;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TeltaTro.MelsaNex.Interop;

internal partial class Module1
{
    /// <summary>
    /// The window that holds a browser's grid: a visible child of the host's window, which sizes
    /// it.
    /// </summary>
    internal static HwndSource CreateDataGridHwndSource(int parentHwnd)
    {
        return CreateChildHwndSource("DataGrid", parentHwnd);
    }

    /// <summary>
    /// Writes the bitmap to path in the export format ftype, converted to the pixel format that
    /// format takes. False for an unknown format (its error is set); file errors are thrown.
    /// </summary>
    internal static unsafe bool SaveRenderTargetBitmapToFile(RenderTargetBitmap bitmap, string path, int ftype)
    {
        PixelFormat pixelFormat = PixelFormats.Rgb24;
        BitmapEncoder encoder = GetBitmapSettingsForFileType(ftype, &pixelFormat);
        if (encoder == null)
        {
            return false;
        }
        BitmapPalette palette = pixelFormat == PixelFormats.Indexed8 ? new BitmapPalette(bitmap, 256) : null;
        encoder.Frames.Add(BitmapFrame.Create(new FormatConvertedBitmap(bitmap, pixelFormat, palette, 0)));
        using (FileStream stream = new FileStream(path, FileMode.Create))
        {
            encoder.Save(stream);
        }
        return true;
    }

    internal static string FileTypeToString(int ftype)
    {
        return ((EXPORTFILTERS)ftype).ToString();
    }

    internal static void SetError(int subsys, int code, string text)
    {
        InteropUtility.SetMIMBError(subsys, code, text);
    }
}
