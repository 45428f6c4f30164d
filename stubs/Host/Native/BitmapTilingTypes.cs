// The plain stand-in of the native host: its bitmap tile manager objects, which the program only
// hands back to it.

public struct WpfBitmapTileManagerUnmanagedABC
{
}

public struct WpfBitmapTileManagerUnmanaged
{
}
