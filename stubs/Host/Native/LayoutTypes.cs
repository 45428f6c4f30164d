// The plain stand-in of the native host: the structs its layout windows share with the program
// (the blocks of the layout callbacks, the specs of the frames it asks a layout to show, its page
// setup), the geometry its GML writer reads and the inactive image of a map frame. Fields the
// program reads at byte offsets keep those offsets (32-bit slots); the other layouts and numbers
// are the stand-in's own.
using System.Runtime.InteropServices;

/// <summary>
/// A rectangle in device units.
/// </summary>
public struct s_rct
{
    public int left;
    public int top;
    public int right;
    public int bottom;

    public int getWidth()
    {
        return right - left;
    }

    public int getHeight()
    {
        return bottom - top;
    }
}

public struct LayoutFrameAngle
{
    public int win;
    public int FrameID;
    public double angle;
    public short success;
}

public struct LayoutCounts
{
    public int win;
    public int item;
    public int numItems;
}

public struct LayoutWindow
{
    public int win;
    public int frontWin;
}

public unsafe struct LayoutTextFrameStyle
{
    public int win;
    public int FrameID;
    public XFONT* pXfont;
    public short useSidelabel;
}

public unsafe struct LayoutTextFrameString
{
    public int win;
    public int FrameID;
    public sbyte* lpString;
}

public struct LayoutResizeFrame
{
    public int win;
    public int iFrameID;
}

public struct LayoutFrameIsAutosized
{
    public int win;
    public int iFrameID;
    public short success;
}

public struct LayoutUpdateImageFrame
{
    public int win;
    public LRECT imageRect;
    public short bFlippedX;
}

public struct LayoutFrameItem
{
    public int win;
    public int FrameID;
}

public struct LayoutFrameVisible
{
    public int win;
    public int FrameID;
    public bool isVisible;
}

public struct LayoutConvertedFromClassic
{
    public int win;
    public int isConvertedFromClassic;
}

public struct LayoutCloneMapContainer
{
    public int win;
    public int FrameID;
    public int winClone;
    public short success;
}

public struct LayoutFrameCleared
{
    public int win;
    public int FrameID;
    public bool frame_cleared;
}

public struct LayoutCommand
{
    public int win;
    public int commandId;
    public short result;
}

/// <summary>
/// A shape frame the host asks a layout to draw: its kind (LayoutShapeKind), place and size in
/// inches on the page, pen and fill.
/// </summary>
public struct LayoutShapeFrameSpec
{
    public int shape;
    public double x;
    public double y;
    public double width;
    public double height;
    public s_cpen pen;
    public XBRUSH brush;
}

/// <summary>
/// A text frame: place and size in inches, rotation in degrees, font and text.
/// </summary>
public unsafe struct LayoutTextFrameSpec
{
    public double x;
    public double y;
    public double width;
    public double height;
    public double angle;
    public XFONT font;
    public sbyte* text;
}

/// <summary>
/// An image frame: place and size in inches, rotation in degrees, the image file and whether it
/// shows mirrored.
/// </summary>
public unsafe struct LayoutImageFrameSpec
{
    public double x;
    public double y;
    public double width;
    public double height;
    public double angle;
    public sbyte* path;
    public short bFlippedX;
}

/// <summary>
/// The host's page setup; the program reads the printer's resolution (dots per inch) at 32 and 36.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 40)]
public struct PAGE_SETUP
{
    [FieldOffset(0)] public double paperWidth;
    [FieldOffset(8)] public double paperHeight;
    [FieldOffset(16)] public int orientation;
    [FieldOffset(32)] public int scaleX;
    [FieldOffset(36)] public int scaleY;
}

/// <summary>
/// A point in the host's coordinates (its integer space).
/// </summary>
public struct LPNT
{
    public int x;
    public int y;
}

/// <summary>
/// A ring or line section: its point count at 0 and its points (LPNT*) at 0x18.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 0x20)]
public unsafe struct polygon
{
    [FieldOffset(0)] public int npnt;
    [FieldOffset(0x18)] public LPNT* pnt;
}

/// <summary>
/// A map object: its type at 0; its sections (rings, line sections; a multipoint's points in one
/// section), their count at 4 and their array's address at 8; the style it is drawn in at 12; a
/// collection's region, polyline and multipoint parts at 96, 100 and 104 (32-bit addresses, 0
/// when absent).
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 112)]
public struct OBJECT
{
    [FieldOffset(0)] public int type;
    [FieldOffset(4)] public int npolygons;
    [FieldOffset(8)] public int polygons;
    [FieldOffset(12)] public uint hStyle;
    [FieldOffset(96)] public int region_o;
    [FieldOffset(100)] public int pline_o;
    [FieldOffset(104)] public int mpoint_o;
}

/// <summary>
/// An expression list of the host, only handled through its pointer.
/// </summary>
public struct exprlist
{
}

/// <summary>
/// The image a map frame of a layout shows while inactive: its window at 4, its viewport in the
/// host's coordinates at 8, whether it is drawn seamless at 33.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 36)]
public struct InactiveImage
{
    [FieldOffset(4)] public int wind;
    [FieldOffset(8)] public s_rct m_ViewportTeltaTroCoordRect;
    [FieldOffset(33)] public byte isSeamless;
}
