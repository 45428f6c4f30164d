namespace TeltaTro.MelsaNex.MiBingGeocode
{
    /// <summary>
    /// How the map shows a found location: at its centre, or zoomed to its best view.
    /// </summary>
    public enum ViewType
    {
        Default,
        BestView
    }
}
