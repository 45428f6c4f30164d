namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// Called when the host's raster style window closes: whether it was confirmed, and the
    /// raster's alpha then.
    /// </summary>
    public delegate void RasterFinishHandler(bool bOK, short sAlpha);
}
