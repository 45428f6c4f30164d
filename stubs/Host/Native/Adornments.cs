// The plain stand-in of the native host: it creates a map window's adornments. An adornment is a
// block of the stand-in's own (the next adornment's handle, then its type) at the end of the
// adornment queue of the window's view document.
internal partial class Module1
{
    /// <summary>
    /// The new adornment's handle; 0 when the window is no map.
    /// </summary>
    internal static unsafe uint Adornment_Create(int win, short type)
    {
        VIEW_DOC* doc = LayerControlHost.ViewDoc(win);
        if (doc == null)
        {
            return 0;
        }
        uint* adornment = LayerControlHost.Alloc<uint>(2);
        adornment[1] = (uint)type;
        uint* link = (uint*)&doc->m_pAdornments;
        while (*link != 0)
        {
            link = (uint*)*link;
        }
        *link = (uint)adornment;
        s_adornedWindows.Add(win);
        return (uint)adornment;
    }
}
