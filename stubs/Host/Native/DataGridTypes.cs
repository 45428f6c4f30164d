// The plain stand-in of the native host: the structs and enums its browser (data grid) windows
// share with the program. Layouts follow what the program's files read from them.
using System.Runtime.InteropServices;

/// <summary>
/// A font as the host describes it: style bits (1 bold, 2 italic), the face name, the size in
/// points and the colour (0x00BBGGRR).
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 48)]
public unsafe struct XFONT
{
    [FieldOffset(0)] public XFONT_STYLE b1s;
    [FieldOffset(10)] public fixed sbyte szFontName[32];
    [FieldOffset(42)] public short itsPointsHigh;
    [FieldOffset(42)] public short sHeight;
    [FieldOffset(44)] public uint col;
}

public struct XFONT_STYLE
{
    public uint bits;

    public bool fBold { get { return (bits & 1) != 0; } }
    public bool fItalic { get { return (bits & 2) != 0; } }
}

public struct LRECT
{
    public int left;
    public int top;
    public int right;
    public int bottom;
}

/// <summary>
/// A frame the host adds to a layout window (win): its fill, border pen, name and z-order. The
/// callers read the pen, name and z-order under two names each; both lie at the same place.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 72)]
public unsafe struct LayoutDesignerFrameProperties
{
    [FieldOffset(0)] public int win;
    [FieldOffset(4)] public XBRUSH xbBackground;
    [FieldOffset(20)] public s_cpen crBorderPen;
    [FieldOffset(20)] public s_cpen pen;
    [FieldOffset(36)] public fixed sbyte szName[32];
    [FieldOffset(36)] public fixed sbyte name[32];
    [FieldOffset(68)] public int zorderbyobject;
    [FieldOffset(68)] public int iZIndex;
}

/// <summary>
/// The host's data of one window; the program reads its flags at WININFOOFFSET.WIN_INFO_FLAGS.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 408)]
public struct wininfo
{
    [FieldOffset(0)] public int win;
    [FieldOffset(4)] public int type;
    [FieldOffset(36)] public int flags;
    [FieldOffset(404)] public short bShowInLayerControl;
}

public static class WININFOOFFSET
{
    public const int WIN_INFO_FLAGS = 36;
}

public enum WIN_INFO_FLAGS
{
    WIN_INFO_BROWSE_NO_TOOLBAR = 0x1000,
    WIN_INFO_HIDDEN = 0x100
}

/// <summary>
/// What get_value reads of a window.
/// </summary>
public enum WIN_INFO
{
    WIN_INFO_HWND_PARENT = 1
}

public enum MIWinTypes
{
    MIDataGridWinT = 33
}

public enum WIN_MENUITEM
{
    WIN_BROWSE_TOOLBAR = 606
}

public enum MIW_DATAGRID_MENUITEM
{
    WIN_DATAGRIDCTXT_EDIT_UNDO = 1,
    WIN_DATAGRIDCTXT_EDIT_CUT,
    WIN_DATAGRIDCTXT_EDIT_COPY,
    WIN_DATAGRIDCTXT_EDIT_PASTE,
    WIN_DATAGRIDCTXT_EDIT_DELETE
}

/// <summary>
/// Keywords of the host's command language; token_text gives their text.
/// </summary>
public enum MI_TOKENS
{
    TOK_GRID = 1,
    TOK_OFF,
    TOK_ROW,
    TOK_HEADERS
}

/// <summary>
/// The host's popup menus.
/// </summary>
public enum ButtonPadMenu
{
    BDM_POP_REDISTRICTER_MENU = 19,
    BDM_POP_DATAGRID_HEADER_MENU = 20,
    BDM_POP_LAYOUT_MENU = 21
}

/// <summary>
/// Bits of a browser column's flags (DataGridColumnInfo).
/// </summary>
public enum DATAGRID_COLUMN_FLAGS
{
    DG_COLUMN_READONLY = 1,
    DG_COLUMN_HYPERLINK = 2
}

public enum EXPORTFILTERS
{
    EF_BMP = 1,
    EF_JPEG,
    EF_PNG,
    EF_GIF,
    EF_TIFF,
    EF_TIFFCMYK,
    EF_TIFFGROUP4,
    EF_TIFFLZW
}

public enum ERR_SUBSYS
{
    ERR_GENERIC = 1,
    ERR_APP,
    ERR_TOOL
}

public enum ERR_GENERIC
{
    ERR_GENERIC_CANTOPEN = 1
}

public enum ERR_APP
{
    ERR_GENERAL_FAILURE = 1
}

public enum ERR_TOOL
{
    ERR_TOOL_BAD_FILTER = 1
}

/// <summary>
/// The browser document the host registers with the program (its address is the document
/// handle): the table it shows, its kind, and the row range of a selection change the program
/// hands to the host.
/// </summary>
public struct TeltaTroDataGridTable
{
    public int table;
    public int selmin;
    public int selmax;
    public short bSelecting;
    public short bLive;
    public short bSelectionBased;
}

public struct HBITMAP__
{
    public int unused;
}

/// <summary>
/// What the host hands to InitReferenceGrid: the bitmap of the entries and the grid's layout.
/// </summary>
public unsafe struct mi_matric_info_struct
{
    public HBITMAP__* hBitmap;
    public int iStyleType;
    public int iColor;
    public int iWindIdMap;
    public int iFontSize;
    public int TextLineFlip;
    public int Label;
}
