namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The kinds of entry in a map's layer list. The renamable layers lie from Teltatro up to
    /// Group. The callers' other spellings are aliases.
    /// </summary>
    public enum LayerType
    {
        Teltatro = 0,
        Raster,
        Seamless,
        OutOfBoundsRaster,
        Grid,
        Tab3d,
        TileServer,
        Webservice,
        Table,
        DbmsDirect,
        Group,
        Theme,
        StyleOverride,
        LabelOverride,

        Vector = Teltatro,
        FeatureLayer = Teltatro,
        Image = OutOfBoundsRaster,
        GridTheme = Grid,
        MetaDataTheme = Tab3d,
        MetaDataBaseTheme = Seamless,
        GroupLayer = Group,
        LayerGroup = Group
    }
}
