// The plain stand-in of the native host: its map layers and themes as legends show them (name,
// displayed alpha, style cache), its styles and their swatches, its legend designer documents,
// the windows' rendering settings and the paper units of the legend frame dialog. Its memory lies
// below 4 GB, so that addresses fit the 32-bit handles the program keeps.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal const int lbThemeStringRanges = 3;
    internal const int lbThemeStringIndividuals = 4;
    internal const byte BUCKET = 2;
    internal const byte NUMERIC_RANGE = 1;

    private static readonly Dictionary<uint, uint> s_layerNames = new Dictionary<uint, uint>();
    private static readonly Dictionary<uint, short> s_layerAlphas = new Dictionary<uint, short>();
    private static readonly Dictionary<uint, uint> s_layerStyles = new Dictionary<uint, uint>();
    private static readonly Dictionary<int, uint> s_legendDocs = new Dictionary<int, uint>();
    private static uint s_lastLayer;

    /// <summary>
    /// Themes whose swatches show a reference sample (graduated symbols).
    /// </summary>
    internal static readonly HashSet<uint> s_graduatedThemes = new HashSet<uint>();

    /// <summary>
    /// Styles the host flags as not to be shown in legends.
    /// </summary>
    internal static readonly HashSet<uint> s_flaggedStyles = new HashSet<uint>();

    /// <summary>
    /// How each window draws; a window not in it draws plainly.
    /// </summary>
    internal static readonly Dictionary<int, ENHANCED_RENDERING_INFO> s_windowRendering = new Dictionary<int, ENHANCED_RENDERING_INFO>();

    /// <summary>
    /// The legend title, subtitle and order each theme keeps.
    /// </summary>
    internal static readonly Dictionary<uint, Tuple<string, string, LegendOrder>> s_themeLegends = new Dictionary<uint, Tuple<string, string, LegendOrder>>();

    /// <summary>
    /// The host's paper units in the order of the legend frame dialog's list (inches, centimetres,
    /// millimetres, points, picas); the numbers are the stand-in's own.
    /// </summary>
    private static readonly short[] s_paperUnits = { 1, 2, 3, 4, 5 };

    #region The host's model (what it has before the program asks)

    internal static unsafe uint HostString(string text)
    {
        byte[] bytes = System.Text.Encoding.Default.GetBytes(text + "\0");
        IntPtr memory = DataGridHost.AllocBelow4GB(bytes.Length);
        Marshal.Copy(bytes, 0, memory, bytes.Length);
        return (uint)memory;
    }

    /// <summary>
    /// A style with this pen, fill and symbol (colours 0x00BBGGRR).
    /// </summary>
    internal static unsafe uint HostStyle(uint penColor, int penWidth, uint fillColor, char symbol, uint symbolColor)
    {
        TOOL_SETTINGS* style = LayerControlHost.Alloc<TOOL_SETTINGS>();
        style->Pen.color = penColor;
        style->Pen.penwidth = penWidth;
        style->Border = style->Pen;
        style->Brush.pattern = 2;
        style->Brush.forecolor = fillColor;
        style->Symbol.code = (short)symbol;
        style->Symbol.size = 12;
        style->Symbol.color = symbolColor;
        LayerControlHost.SetText(style->Symbol.fontName, 32, "Arial");
        return (uint)style;
    }

    /// <summary>
    /// A map layer (or theme) with its legend rows: each a style, its type, record count and label.
    /// </summary>
    internal static unsafe uint HostLegendLayer(string name, short alpha, params Tuple<uint, eSTYLE_TYPE, int, string>[] rows)
    {
        STYLE_CACHE* cache = LayerControlHost.Alloc<STYLE_CACHE>();
        cache->count = rows.Length;
        cache->rows = LayerControlHost.Alloc<LEGEND_STYLE_ROW>(rows.Length);
        for (int i = 0; i < rows.Length; i++)
        {
            cache->rows[i].hStyle = rows[i].Item1;
            cache->rows[i].styleType = (int)rows[i].Item2;
            cache->rows[i].recordCount = rows[i].Item3;
            cache->rows[i].text = (sbyte*)HostString(rows[i].Item4);
        }
        uint layer = ++s_lastLayer;
        s_layerNames[layer] = HostString(name);
        s_layerAlphas[layer] = alpha;
        s_layerStyles[layer] = (uint)cache;
        return layer;
    }

    /// <summary>
    /// The document of a legend designer window that shows a frame of each layer (or theme,
    /// bThemes), titled with the layer's name, one column, at 1-inch steps down the page.
    /// </summary>
    internal static unsafe uint HostLegendDoc(int win, int regionWidth, int regionHeight, bool bThemes, params uint[] layers)
    {
        LegendSpec* spec = LayerControlHost.Alloc<LegendSpec>();
        uint* link = &spec->frames.head;
        for (int i = 0; i < layers.Length; i++)
        {
            LEGEND_FRAME* frame = LayerControlHost.Alloc<LEGEND_FRAME>();
            frame->hMapLayer = layers[i];
            frame->bTheme = (short)(bThemes ? 1 : 0);
            frame->bRefreshable = 1;
            frame->bVisible = 1;
            frame->posY = i;
            frame->columns = 1;
            frame->order = LegendOrder.Individual;
            frame->hTitle = s_layerNames[layers[i]];
            frame->titleFont = HostFont(12);
            frame->subtitleFont = HostFont(10);
            frame->rowsFont = HostFont(8);
            frame->background.forecolor = 0xffffff;
            *link = (uint)frame;
            link = &frame->next;
        }
        LEGEND_DESIGNER_DOC* doc = LayerControlHost.Alloc<LEGEND_DESIGNER_DOC>();
        doc->win = win;
        doc->spec = spec;
        doc->regionWidth = regionWidth;
        doc->regionHeight = regionHeight;
        s_legendDocs[win] = (uint)doc;
        return (uint)doc;
    }

    private static unsafe XFONT HostFont(short points)
    {
        XFONT font = new XFONT();
        LayerControlHost.SetText(font.szFontName, 32, "Arial");
        font.itsPointsHigh = points;
        return font;
    }

    #endregion

    internal static uint WinGetLegendDoc(int win)
    {
        uint doc;
        s_legendDocs.TryGetValue(win, out doc);
        return doc;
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

    internal static unsafe sbyte* ViewLayer_GetName(uint hLayer)
    {
        uint name;
        return s_layerNames.TryGetValue(hLayer, out name) ? (sbyte*)name : null;
    }

    internal static short ViewLayer_GetDisplayedAlpha(uint hLayer)
    {
        short alpha;
        return s_layerAlphas.TryGetValue(hLayer, out alpha) ? alpha : (short)255;
    }

    /// <summary>
    /// A copy of the layer's style cache (STYLE_CACHE*), which the program may override; 0 for a
    /// layer the host doesn't have.
    /// </summary>
    internal static unsafe uint ViewLayer_GetStylesEx(uint hLayer, uint hCacheSpec, short bForceStyleOverride)
    {
        uint styles;
        if (!s_layerStyles.TryGetValue(hLayer, out styles))
        {
            return 0;
        }
        STYLE_CACHE* layerCache = (STYLE_CACHE*)styles;
        STYLE_CACHE* cache = LayerControlHost.Alloc<STYLE_CACHE>();
        cache->count = layerCache->count;
        cache->rows = LayerControlHost.Alloc<LEGEND_STYLE_ROW>(cache->count);
        for (int i = 0; i < cache->count; i++)
        {
            cache->rows[i] = layerCache->rows[i];
        }
        return (uint)cache;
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
        return (short)(s_graduatedThemes.Contains(hTheme) ? 1 : 0);
    }

    internal static unsafe short Theme_SetLegendProperties(uint hTheme, sbyte* title, sbyte* subtitle, LegendOrder order)
    {
        s_themeLegends[hTheme] = Tuple.Create(title != null ? new string(title) : null, subtitle != null ? new string(subtitle) : null, order);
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

    internal static short IsFlagged(uint hStyle)
    {
        return (short)(s_flaggedStyles.Contains(hStyle) ? 1 : 0);
    }

    internal static short WinGetEnhancedRendering(int win)
    {
        return Rendering(win).bEnhancedRendering;
    }

    internal static MITextSmoothing WinGetTextSmoothing(int win)
    {
        return (MITextSmoothing)Rendering(win).textSmoothing;
    }

    internal static MIImageSmoothing WinGetImageSmoothing(int win)
    {
        return (MIImageSmoothing)Rendering(win).imageSmoothing;
    }

    internal static MIVectorSmoothing WinGetVectorSmoothing(int win)
    {
        return (MIVectorSmoothing)Rendering(win).vectorSmoothing;
    }

    private static ENHANCED_RENDERING_INFO Rendering(int win)
    {
        ENHANCED_RENDERING_INFO info;
        s_windowRendering.TryGetValue(win, out info);
        return info;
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
