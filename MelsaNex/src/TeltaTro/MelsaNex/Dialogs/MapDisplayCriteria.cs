namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// How the layer control shows the maps that are not active.
    /// </summary>
    public enum MapDisplayCriteria
    {
        None = 0,
        CollapseClosed,
        HighlightClosed
    }
}
