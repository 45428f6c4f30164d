// The plain stand-in of the native host: the structs and enums its legend designer documents,
// layers' style caches and styles share with the program. Layouts follow what the program's files
// read from them; the pens, fills, symbols and styles (TOOL_SETTINGS) are those of LayerControlTypes.cs.
// The rest, and the numbers, are the stand-in's own.
using System.Runtime.InteropServices;

/// <summary>
/// Bits of SYMBOL.style.
/// </summary>
public enum SYMBOL_STYLE
{
    SYM_BOLD = 1,
    SYM_ITALIC = 2,
    SYM_HALO = 4,
    SYM_SHADOW = 8
}

/// <summary>
/// Which part of a style a swatch shows; a legend row of type 5 is a collection of them.
/// </summary>
public enum eSTYLE_TYPE
{
    STTYPE_PEN = 1,
    STTYPE_BRUSH = 2,
    STTYPE_POINT = 3
}

public enum MITextSmoothing
{
    None = 0,
    Antialias = 1
}

public enum MIImageSmoothing
{
    None = 0,
    Antialias = 1
}

public enum MIVectorSmoothing
{
    None = 0,
    Antialias = 1
}

/// <summary>
/// How a window draws: the enhanced-rendering flag, then its text, image and vector smoothing.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 16)]
public struct ENHANCED_RENDERING_INFO
{
    [FieldOffset(0)] public short bEnhancedRendering;
    [FieldOffset(4)] public int textSmoothing;
    [FieldOffset(8)] public int imageSmoothing;
    [FieldOffset(12)] public int vectorSmoothing;
}

/// <summary>
/// Whether a legend's symbols are sized to its rows' font.
/// </summary>
public enum FontAutoSizeSetting
{
    None = 0,
    fontSymbol = 1
}

public enum LegendOrder
{
    NumericAscending = 1,
    NumericDescending,
    Individual,
    Custom
}

/// <summary>
/// A queue of elements linked through their first word; head is the first element's handle.
/// </summary>
public struct QUEUE
{
    public uint head;
}

/// <summary>
/// What a legend designer shows: its layout (-1 for custom positioning) and the queue of its
/// frames (LEGEND_FRAME).
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 0x38)]
public struct LegendSpec
{
    [FieldOffset(0x30)] public int layout;
    [FieldOffset(0x34)] public QUEUE frames;
}

/// <summary>
/// A legend designer's document: its window, its current layout, the spec, the map window whose
/// layers it shows, the settings a new frame starts with, the size of a region swatch in points, whether swatches are smoothed and
/// aligned across legends.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 0x3C)]
public unsafe struct LEGEND_DESIGNER_DOC
{
    [FieldOffset(4)] public int win;
    [FieldOffset(8)] public int layout;
    [FieldOffset(12)] public LegendSpec* spec;
    [FieldOffset(16)] public int winMap;
    [FieldOffset(20)] public LEGEND_FRAME* defaultFrame;
    [FieldOffset(24)] public int regionWidth;
    [FieldOffset(28)] public int regionHeight;
    [FieldOffset(0x34)] public short bDefaultSmoothing;
    [FieldOffset(0x38)] public short bAlignAcrossLegends;
}

/// <summary>
/// One legend frame of a designer, an element of LegendSpec.frames: the map layer (or theme) it
/// shows, its title and subtitle (string addresses) and fonts, its rows' layout, its place and style on a page layout,
/// the column its styles were read by and the expression of its rows' labels (string addresses).
/// </summary>
public unsafe struct LEGEND_FRAME
{
    public uint next;
    public uint hMapLayer;
    public short bTheme;
    public short bRefreshable;
    public short bVisible;
    public short bShowRecordCount;
    public uint hCacheSpec;
    public uint hStyleOverride;
    public double posX;
    public double posY;
    public int ptsMinSwatchWidth;
    public int ptsMinSwatchHeight;
    public int ptsMinLineLength;
    public FontAutoSizeSetting fontAutoSize;
    public short prefUnits;
    public double labelMaxWidth;
    public int zIndex;
    public int columns;
    public double height;
    public LegendOrder order;
    public uint hTitle;
    public uint hSubtitle;
    public XFONT titleFont;
    public XFONT subtitleFont;
    public XFONT rowsFont;
    public XBRUSH background;
    public s_cpen border;
    public fixed sbyte name[32];
    public uint hColumn;
    public uint hLabel;
}

/// <summary>
/// The styles of a layer or theme as its legend shows them, one row each.
/// </summary>
public unsafe struct STYLE_CACHE
{
    public int count;
    public LEGEND_STYLE_ROW* rows;
}

/// <summary>
/// A legend row: its style (TOOL_SETTINGS handle), style type (eSTYLE_TYPE, or 5 for a
/// collection whose parts are flags 4 symbol, 2 line, 1 region), record count and label.
/// </summary>
public unsafe struct LEGEND_STYLE_ROW
{
    public uint hStyle;
    public int styleType;
    public int collectionFlags;
    public int recordCount;
    public sbyte* text;
}
