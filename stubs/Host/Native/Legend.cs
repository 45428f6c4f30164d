// The plain stand-in of the native host: what it answers the program's legends. It has no legend
// designer documents, so no legend layers or themes of them either; it overrides the styles of a
// style cache, draws a style's swatch, draws its windows plainly and lists the paper units of the
// legend frame dialog. Its memory lies below 4 GB, so that addresses fit the 32-bit handles the
// program keeps.
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal const int lbThemeStringRanges = 3;
    internal const int lbThemeStringIndividuals = 4;
    internal const byte BUCKET = 2;
    internal const byte NUMERIC_RANGE = 1;

    /// <summary>
    /// The host's paper units in the order of the legend frame dialog's list (inches, centimetres,
    /// millimetres, points, picas); the numbers are the stand-in's own.
    /// </summary>
    private static readonly short[] s_paperUnits = { 1, 2, 3, 4, 5 };

    /// <summary>
    /// A string on the host's heap.
    /// </summary>
    internal static unsafe uint HostString(string text)
    {
        byte[] bytes = System.Text.Encoding.Default.GetBytes(text + "\0");
        IntPtr memory = DataGridHost.AllocBelow4GB(bytes.Length);
        Marshal.Copy(bytes, 0, memory, bytes.Length);
        return (uint)memory;
    }

    /// <summary>
    /// The stand-in has no legend designer documents: 0 for every window.
    /// </summary>
    internal static uint WinGetLegendDoc(int win)
    {
        return 0;
    }

    internal static unsafe uint GetQueueElement(QUEUE* queue, int index)
    {
        uint element = queue->head;
        for (int i = 0; i < index && element != 0; i++)
        {
            element = QueueNext(element);
        }
        return element;
    }

    internal static unsafe uint QueueNext(uint element)
    {
        return *(uint*)element;
    }

    /// <summary>
    /// The legend layers (of legend designer documents) the stand-in has none of: no name, fully
    /// opaque, no style cache.
    /// </summary>
    internal static unsafe sbyte* ViewLayer_GetName(uint hLayer)
    {
        return null;
    }

    internal static short ViewLayer_GetDisplayedAlpha(uint hLayer)
    {
        return 255;
    }

    internal static uint ViewLayer_GetStylesEx(uint hLayer, uint hCacheSpec, short bForceStyleOverride)
    {
        return 0;
    }

    /// <summary>
    /// The styles of a theme's legend rows; themes are layers of the stand-in.
    /// </summary>
    internal static uint Theme_GetStyles(uint hTheme)
    {
        return ViewLayer_GetStylesEx(hTheme, 0, 0);
    }

    internal static short Theme_IsGraduated(uint hTheme)
    {
        return 0;
    }

    internal static unsafe short Theme_SetLegendProperties(uint hTheme, sbyte* title, sbyte* subtitle, LegendOrder order)
    {
        Console.WriteLine("host: theme {0} legend \"{1}\" \"{2}\" {3}", hTheme, title != null ? new string(title) : "", subtitle != null ? new string(subtitle) : "", order);
        return 1;
    }

    /// <summary>
    /// Every row of the cache shows the override style.
    /// </summary>
    internal static unsafe void OverrideStyleCache(uint hStyles, TOOL_SETTINGS* pOverride)
    {
        STYLE_CACHE* cache = (STYLE_CACHE*)hStyles;
        for (int i = 0; i < cache->count; i++)
        {
            cache->rows[i].hStyle = (uint)pOverride;
        }
    }

    /// <summary>
    /// The stand-in flags no style as not to be shown in legends.
    /// </summary>
    internal static short IsFlagged(uint hStyle)
    {
        return 0;
    }

    /// <summary>
    /// The stand-in's windows draw plainly: no enhanced rendering, no smoothing.
    /// </summary>
    internal static short WinGetEnhancedRendering(int win)
    {
        return 0;
    }

    internal static MITextSmoothing WinGetTextSmoothing(int win)
    {
        return MITextSmoothing.None;
    }

    internal static MIImageSmoothing WinGetImageSmoothing(int win)
    {
        return MIImageSmoothing.None;
    }

    internal static MIVectorSmoothing WinGetVectorSmoothing(int win)
    {
        return MIVectorSmoothing.None;
    }

    internal static unsafe byte GET_RED(uint* color)
    {
        return (byte)(*color & 0xff);
    }

    internal static unsafe byte GET_GREEN(uint* color)
    {
        return (byte)((*color >> 8) & 0xff);
    }

    internal static unsafe byte GET_BLUE(uint* color)
    {
        return (byte)((*color >> 16) & 0xff);
    }

    /// <summary>
    /// The symbol shown in place of one whose font is missing: a question mark in its size and
    /// colour.
    /// </summary>
    internal static unsafe void FontSymbolGetSubtituteSymbol(SYMBOL* source, SYMBOL* dest)
    {
        *dest = *source;
        dest->code = (short)'?';
    }

    /// <summary>
    /// Draws the style's swatch into width x height pixels (32-bit ARGB, rows top down): a fill
    /// framed by its border, a line across the middle, or the symbol's colour in a centred square.
    /// Returns 0 for an empty size.
    /// </summary>
    internal static unsafe short StyleDrawSwatch(TOOL_SETTINGS* style, eSTYLE_TYPE type, ENHANCED_RENDERING_INFO* rendering, int width, int height, uint* pixels)
    {
        if (width <= 0 || height <= 0)
        {
            return 0;
        }
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                uint color = 0;
                switch (type)
                {
                    case eSTYLE_TYPE.STTYPE_BRUSH:
                        bool edge = x == 0 || y == 0 || x == width - 1 || y == height - 1;
                        color = Argb(edge ? style->Border.color : style->Brush.forecolor);
                        break;
                    case eSTYLE_TYPE.STTYPE_PEN:
                        int half = Math.Max(1, style->Pen.penwidth) / 2;
                        color = Math.Abs(y - height / 2) <= half ? Argb(style->Pen.color) : 0;
                        break;
                    case eSTYLE_TYPE.STTYPE_POINT:
                        bool inside = Math.Abs(x - width / 2) <= width / 4 && Math.Abs(y - height / 2) <= height / 4;
                        color = inside ? Argb(style->Symbol.color) : 0;
                        break;
                }
                pixels[y * width + x] = color;
            }
        }
        return 1;
    }

    private static uint Argb(uint color)
    {
        return 0xff000000 | ((color & 0xff) << 16) | (color & 0xff00) | ((color >> 16) & 0xff);
    }

    /// <summary>
    /// The position of a paper unit in the legend frame dialog's list; the list's length for a
    /// unit not in it.
    /// </summary>
    internal static int GetCurrentPaperUnitIndex(int unit)
    {
        int index = Array.IndexOf(s_paperUnits, (short)unit);
        return index >= 0 ? index : s_paperUnits.Length;
    }

    internal static short GetPaperUnitsByID(int index)
    {
        return s_paperUnits[index];
    }
}
