// The plain stand-in of the native host: the structs and numbers of its maps, their layer lists and
// layers, and the styles and labels of a layer, as the layer control reads them. The program reads
// some of them at byte offsets (a window's data, a table, a label definition), so those keep their
// fields there. The numbers are the stand-in's own.
using System.Runtime.InteropServices;

/// <summary>
/// A pen: its width in pixels (penwidth) or in points (size), pattern and colour (0x00BBGGRR).
/// </summary>
public struct s_cpen
{
    public int penwidth;
    public int size;
    public int pattern;
    public uint color;
}

/// <summary>
/// A fill: pattern, foreground and background colour (-1: transparent background).
/// </summary>
public struct XBRUSH
{
    public int pattern;
    public uint forecolor;
    public int backcolor;
    public int flags;
}

/// <summary>
/// A point symbol: its character code first, its kind (1: a font symbol), its rotation in tenths
/// of a degree, its size in points, colour, font, style bits (SYMBOL_STYLE) and halo and shadow
/// colours.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 56)]
public unsafe struct SYMBOL
{
    [FieldOffset(0)] public short code;
    [FieldOffset(2)] public short SymbolType;
    [FieldOffset(4)] public short Angle;
    [FieldOffset(6)] public short size;
    [FieldOffset(8)] public uint color;
    [FieldOffset(12)] public fixed sbyte fontName[32];
    [FieldOffset(44)] public int style;
    [FieldOffset(48)] public uint haloColor;
    [FieldOffset(52)] public uint shadowColor;
}

/// <summary>
/// The styles of a drawing tool set: line pen, region border, fill, font and symbol.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 168)]
public struct TOOL_SETTINGS
{
    [FieldOffset(0)] public s_cpen Pen;
    [FieldOffset(16)] public s_cpen Border;
    [FieldOffset(32)] public XBRUSH Brush;
    [FieldOffset(48)] public XFONT __FONT;
    [FieldOffset(112)] public SYMBOL Symbol;
}

/// <summary>
/// How a raster layer is drawn; the program reads the grayscale flag at offset 8.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 16)]
public struct ImageStyles
{
    [FieldOffset(0)] public short contrast;
    [FieldOffset(2)] public short brightness;
    [FieldOffset(4)] public short alpha;
    [FieldOffset(6)] public short fTransparent;
    [FieldOffset(8)] public short fGrayscale;
    [FieldOffset(12)] public uint transColor;
}

/// <summary>
/// A distance unit; the program reads its code as the first short.
/// </summary>
public unsafe struct UNIT_INFO
{
    public short code;
    public fixed sbyte name[16];
}

/// <summary>
/// The objects of a table layer, counted by kind.
/// </summary>
public struct DBLAYER
{
    public int numArea;
    public int numLine;
    public int numPoint;
    public int numMisc;
}

/// <summary>
/// A table's graphic data, its base table (table.htab): the program reads its DBLAYER at offset 160
/// and the address of the objects being edited in it (0: none; their DBLAYER at offset 168) at
/// offset 1300.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 1304)]
public struct basetable
{
    [FieldOffset(160)] public DBLAYER layer;
    [FieldOffset(1300)] public uint editInfo;
}

/// <summary>
/// How a layer is labelled. The program reads its units at offset 1056 and the zoom they were
/// computed for at offset 1288.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 1296)]
public unsafe struct LABELDEF
{
    [FieldOffset(0)] public short visibility;
    [FieldOffset(2)] public short autoLabel;
    [FieldOffset(8)] public double minZoom;
    [FieldOffset(16)] public double maxZoom;
    [FieldOffset(24)] public short autoPosition;
    [FieldOffset(26)] public short autoSizes;
    [FieldOffset(28)] public short autoSizeStep;
    [FieldOffset(30)] public short suppressIfNoFit;
    [FieldOffset(32)] public short allowCallouts;
    [FieldOffset(36)] public TOOL_SETTINGS* font;
    [FieldOffset(1056)] public UNIT_INFO units;
    [FieldOffset(1288)] public double zoom;
}

/// <summary>
/// A style or label override of a layer: the zoom range it is in force for, whether it is on,
/// what it sets and its styles (a label override's font is its first).
/// </summary>
public unsafe struct VIEWLAYER_OVERRIDE
{
    public double minZoom;
    public double maxZoom;
    public fixed sbyte units[16];
    public short enabled;
    public short setFlags;
    public short showNodes;
    public short showCentroids;
    public short showArrows;
    public short alpha;
    public int numStyles;
    public TOOL_SETTINGS* styles;
}

/// <summary>
/// Bits of VIEWLAYER_OVERRIDE.setFlags.
/// </summary>
public enum OVERRIDE_SET
{
    OVR_SET_NODES = 1,
    OVR_SET_CENTROIDS = 2,
    OVR_SET_ARROWS = 4,
    OVR_SET_ALPHA = 8,
    OVR_SET_STYLE = 16,
    OVR_SET_FONT = 32
}

/// <summary>
/// The kinds of layer (VIEWLAYER.kind).
/// </summary>
public enum VIEWLAYER_KIND
{
    VL_TABLE = 0,
    VL_RASTER,
    VL_GRID,
    VL_WMS,
    VL_TILESERVER,
    VL_SEAMLESS,
    VL_3D
}

/// <summary>
/// A layer of a map: its table, label definition (address of a LABELDEF), theme filter, and how
/// it is drawn. Its address is the layer's handle.
/// </summary>
public unsafe struct VIEWLAYER
{
    public int TableDef;
    public uint LabelDef;
    public int FiltType;
    public short FetchFlag;
    public uint StatisticsComputed;
    public short kind;
    public short themeType;
    public short visible;
    public short displayMode;
    public short zoomOn;
    public double minZoom;
    public double maxZoom;
    public fixed sbyte zoomUnits[16];
    public short showNodes;
    public short showCentroids;
    public short showArrows;
    public short alpha;
    public short editForcedOff;
    public short tableType;
    public sbyte styleChar;
    public int numStyles;
    public TOOL_SETTINGS* styles;
    public TOOL_SETTINGS* defStyles;
    public ImageStyles* rasterStyles;
    public uint hotlinks;
    public int numStyleOverrides;
    public VIEWLAYER_OVERRIDE* styleOverrides;
    public int activeStyleOverride;
    public int numLabelOverrides;
    public VIEWLAYER_OVERRIDE* labelOverrides;
    public int activeLabelOverride;
    public fixed sbyte friendlyName[64];
}

/// <summary>
/// One entry of a layer list: a layer, or a group with its own list.
/// </summary>
public unsafe struct LayerListEntry
{
    public VIEWLAYER* layer;
    public LayerList* group;
    public short visible;
    public fixed sbyte name[64];
}

/// <summary>
/// A map's layers from top to bottom.
/// </summary>
public unsafe struct LayerList
{
    public int count;
    public LayerListEntry* entries;
}

/// <summary>
/// A map window's document: its cosmetic table (shown as the map's own entry) and its layers;
/// the count of layers drawn (1272), the first of its adornments (5508) and whether it pans
/// (5516), which a layout's inactive map frames read at those offsets.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 5520)]
public unsafe struct VIEW_DOC
{
    [FieldOffset(0)] public int MetadataTable;
    [FieldOffset(8)] public LayerList* ViewLayers;
    [FieldOffset(16)] public int layoutWin;
    [FieldOffset(20)] public short labelSelection;
    [FieldOffset(22)] public short customLabelOrder;
    [FieldOffset(1272)] public short m_lastdrawlayer;
    [FieldOffset(5508)] public int m_pAdornments;
    [FieldOffset(5516)] public int m_viewpan;
}

/// <summary>
/// One hotlink of a layer or a table.
/// </summary>
public unsafe struct HOTLINK
{
    public fixed sbyte expression[256];
    public fixed sbyte alias[64];
    public short mode;
    public short relative;
    public short enabled;
}

/// <summary>
/// The window kinds GetWindowType reports, as numbers (those of e_win_type).
/// </summary>
public static class Win_Types
{
    public const int WIN_MAPPER = (int)TeltaTro.Engine.e_win_type.WIN_MAPPER;
}

/// <summary>
/// What a layer control selection item is, as the host's GetLcSelectionType reads it.
/// </summary>
public enum eItemType
{
    eItemIdTypeMap = 1,
    eItemIdTypeGroup,
    eItemIdTypeLayer,
    eItemIdTypeOverride,
    eItemIdTypeLabelOverride
}

/// <summary>
/// A table filter of the host's table lists: nonzero for a table the list takes.
/// </summary>
public delegate short filterproc(int table);

/// <summary>
/// The host's menu commands the layer control handles or enables.
/// </summary>
public enum e_menucmd
{
    M_TABLE_VIEW_LAYER = 1800,
    M_TABLE_PROPERTIES,
    M_TABLE_FONT,
    M_TABLE_NON_SELECT_OTHERS,
    M_TABLE_RENAME,
    M_TABLE_RENAME_SHIFT_F2,
    M_TABLE_RENAME_MAP,
    M_TABLE_MAP_OPTIONS,
    M_TABLE_ADD_GROUP,
    M_TABLE_UNGROUP,
    M_TABLE_ADD_LAYER,
    M_TABLE_MODIFY_STYLE_ADD_SYM,
    M_TABLE_MODIFY_STYLE_ADD_LINE,
    M_TABLE_MODIFY_STYLE_ADD_REGION,
    M_TABLE_MODIFY_LABEL_ADD,
    M_TABLE_MODIFY_LABEL_REMOVE,
    M_TABLE_OVERRIDE_FONT,
    M_TABLE_OVERRIDE_SYM,
    M_TABLE_OVERRIDE_SPLIT,
    M_TABLE_OVERRIDE_REMOVE,
    M_TABLE_BROWSE,
    M_TABLE_VIEW_METADATA,
    M_TABLE_ADD_TO_LIBRARY,
    M_TABLE_ZOOM_TO_NEAREST_TILE_LEVEL,
    M_TABLE_CLEAR_CUSTOM_LABELS,
    M_TABLE_LABEL_PRIORITY,
    M_TABLE_SELECT_ALL,
    M_TABLE_OPTIONS,
    M_TABLE_LABEL_FIELDS,
    M_TABLE_STYLE_TRANSPARENCY,
    M_TABLE_STYLE_OVERRIDE_ON_OFF,
    M_TABLE_RENDER_BY_PIX_PER_INCH,
    M_TABLE_CLOSE,
    M_TABLE_CLOSE_DEL_FILE,
    M_TABLE_REMOVE_MAP,
    M_TABLE_PACK,
    M_TABLE_SAVE_COPY_AS,
    M_TABLE_EXPORT_HIDDEN_COLUMNS,
    M_TABLE_POINT_AS_CENTROID,
    M_TABLE_DETAILS_MAP_RENDER_DEFAULTS,
    M_TABLE_DISPLAY_MODE_QUERY,
    M_TABLE_CHANGE_FILE_COORD_DEFAULT,
    M_TABLE_RENDER_VECT_RASTER_BL,
    M_MAP_MODIFY_THEMATIC,
    M_LEGEND_ADD_FRAMES,
    M_MAP_CREATE_LEGEND,
    M_FILE_PAGE_SETUP
}

/// <summary>
/// The controls of the layer control dialog a MapBasic program can hide.
/// </summary>
public enum LC_DIALOG_CONTROL
{
    LC_ADD = 1,
    LC_REMOVE,
    LC_UP,
    LC_DOWN,
    LC_DISPLAY,
    LC_LABEL,
    LC_THEME,
    LC_HOTLINKS,
    LC_HELP
}

/// <summary>
/// The parts of the styles a style picker reports changed.
/// </summary>
public enum TOOL_NAME
{
    TN_PEN = 1,
    TN_BORDER = 2,
    TN_BRUSH = 4,
    TN_FONT = 8,
    TN_SYMBOL = 16
}
