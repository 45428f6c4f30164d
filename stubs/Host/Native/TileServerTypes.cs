// The plain stand-in of the native host: the structs through which it asks the program for a tile
// server layer's tiles and describes a tile server to write. The fields of tileserver and
// TileServerRequestProxyWaitData are the ones the program reads; TileServerViewLayer and
// TileServerDrawTile hold the stand-in's own fields.

public unsafe struct tileserver
{
    public sbyte* pUrl;
    public sbyte* pType;
    public int Levels;
    public int Columns;
    public int Rows;
    public int Flags;
    public int MinLevel;
    public int StartTileNum;
    public int ClientTimeout;
    public int ServerTimeout;
    public sbyte* pAttributionText;
    public sbyte* pAttributionFont;
    public sbyte* pOrigin;
    public short ignoreExceptions;
}

/// <summary>
/// The view's tile server layer: the number of tiles the last request gave.
/// </summary>
public struct TileServerViewLayer
{
    public int TileCount;
}

/// <summary>
/// A tile to draw: its level, column, row and the image file.
/// </summary>
public unsafe struct TileServerDrawTile
{
    public int Level;
    public int Column;
    public int Row;
    public fixed sbyte FileName[260];
}

public unsafe struct TileServerRequestProxyWaitData
{
    public bool result;
    public int Level;
    public int MinX;
    public int MinY;
    public int MaxX;
    public int MaxY;
    public TileServerViewLayer* pTSViewLayer;
    public uint fHandle;
    public int MaxTiles;
    public TileServerDrawTile* pTileServerDrawTiles;
}
