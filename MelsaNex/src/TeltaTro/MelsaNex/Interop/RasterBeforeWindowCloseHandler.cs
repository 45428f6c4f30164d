namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// Called when the host's raster style window is about to close.
    /// </summary>
    public delegate void RasterBeforeWindowCloseHandler();
}
