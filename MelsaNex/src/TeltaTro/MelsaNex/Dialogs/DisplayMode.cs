namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// How a layer is drawn: with its objects' own styles (Minimum), with the layer's style
    /// override (Restored) or not at all (Max).
    /// </summary>
    public enum DisplayMode
    {
        Minimum = 0,
        Restored,
        Max
    }
}
