// The plain stand-in of the native host: it makes the tile manager object through which it
// draws a window's contents as bitmap tiles (the program's WpfBitmapTileManager renders them),
// and deletes the blocks it made.
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal static unsafe WpfBitmapTileManagerUnmanagedABC* CreateCachedBitmapTileManager()
    {
        return (WpfBitmapTileManagerUnmanagedABC*)Marshal.AllocHGlobal(sizeof(WpfBitmapTileManagerUnmanagedABC));
    }

    /// <summary>
    /// The C++ delete of a block the host allocated; null does nothing.
    /// </summary>
    internal static unsafe void delete(void* block)
    {
        Marshal.FreeHGlobal((IntPtr)block);
    }
}
