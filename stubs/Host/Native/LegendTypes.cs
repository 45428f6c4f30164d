// The plain stand-in of the native host: the structs and enums its legend designer documents,
// layers' style caches and styles share with the program. Layouts follow what the program's files
// read from them (TOOL_SETTINGS as StyleInterop reads it: pen at 0, border at 16, brush at 32,
// symbol at 112); the rest, and the numbers, are the stand-in's own.
using System.Runtime.InteropServices;

/// <summary>
/// A pen: width, pattern, colour (0x00BBGGRR) and size.
/// </summary>
public struct s_cpen
{
    public int penwidth;
    public int pattern;
    public uint color;
    public int size;
}

/// <summary>
/// A fill: pattern, foreground and background colour.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 80)]
public struct XBRUSH
{
    [FieldOffset(0)] public int pattern;
    [FieldOffset(4)] public uint forecolor;
    [FieldOffset(8)] public uint backcolor;
}

/// <summary>
/// A font symbol: its character, size in points, colour, font, angle in degrees, style bits
/// (SYMBOL_STYLE) and halo and shadow colours.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 52)]
public unsafe struct SYMBOL
{
    [FieldOffset(0)] public short code;
    [FieldOffset(2)] public short pointSize;
    [FieldOffset(4)] public uint color;
    [FieldOffset(8)] public fixed sbyte fontName[32];
    [FieldOffset(40)] public short angle;
    [FieldOffset(42)] public short style;
    [FieldOffset(44)] public uint haloColor;
    [FieldOffset(48)] public uint shadowColor;
}

public enum SYMBOL_STYLE
{
    SYM_BOLD = 1,
    SYM_ITALIC = 2,
    SYM_HALO = 4,
    SYM_SHADOW = 8
}

/// <summary>
/// A style: pen, border, fill and symbol.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 164)]
public struct TOOL_SETTINGS
{
    [FieldOffset(0)] public s_cpen pen;
    [FieldOffset(16)] public s_cpen border;
    [FieldOffset(32)] public XBRUSH brush;
    [FieldOffset(112)] public SYMBOL symbol;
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
/// A legend designer's document: its window, its current layout, the spec, the size of a region
/// swatch in points, whether swatches are smoothed and aligned across legends.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 0x3C)]
public unsafe struct LEGEND_DESIGNER_DOC
{
    [FieldOffset(4)] public int win;
    [FieldOffset(8)] public int layout;
    [FieldOffset(12)] public LegendSpec* spec;
    [FieldOffset(24)] public int regionWidth;
    [FieldOffset(28)] public int regionHeight;
    [FieldOffset(0x34)] public short bDefaultSmoothing;
    [FieldOffset(0x38)] public short bAlignAcrossLegends;
}

/// <summary>
/// One legend frame of a designer, an element of LegendSpec.frames: the map layer (or theme) it
/// shows, its title and subtitle (string addresses) and fonts, its rows' layout, its place and style on a page layout.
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
