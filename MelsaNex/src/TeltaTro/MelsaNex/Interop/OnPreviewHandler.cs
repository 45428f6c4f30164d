namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// Called when a style picker's preview changed the styles it edits.
    /// </summary>
    public delegate void OnPreviewHandler();
}
