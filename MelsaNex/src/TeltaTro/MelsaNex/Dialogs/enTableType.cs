namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The kinds of table the table list groups its tables by, in the order of their labels.
    /// </summary>
    public enum enTableType
    {
        Native,
        Raster,
        Grid,
        Seamless,
        Query,
        WFS,
        WMS,
        View,
        Linked,
        Shape,
        DBMS,
        FME,
        TileServer
    }
}
