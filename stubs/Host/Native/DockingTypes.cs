// The plain stand-in of the native host: the Win32 structs its docking glue hands over.

public struct tagPOINT
{
    public int x;
    public int y;
}

public struct tagRECT
{
    public int left;
    public int top;
    public int right;
    public int bottom;
}
