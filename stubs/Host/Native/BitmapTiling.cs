// The plain stand-in of the native host: it makes the tile manager object through which it
// draws a window's contents as bitmap tiles (the program's WpfBitmapTileManager renders them).
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal static unsafe WpfBitmapTileManagerUnmanagedABC* CreateCachedBitmapTileManager()
    {
        return (WpfBitmapTileManagerUnmanagedABC*)Marshal.AllocHGlobal(sizeof(WpfBitmapTileManagerUnmanagedABC));
    }
}
