// The plain stand-in of the native host: its structs of points, rectangles and fonts in double
// precision map or paper units, as the program reads them.

public struct DPNT
{
    public double x;
    public double y;
}

public struct DRECT
{
    public double x1;
    public double y1;
    public double x2;
    public double y2;
}

/// <summary>
/// A font description; the program compares its 32 bytes.
/// </summary>
public unsafe struct FONT_DESC
{
    public fixed byte bytes[32];
}
