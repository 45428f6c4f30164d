namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// Help topic ids of the dialogs that name theirs here (the others pass the number itself).
    /// </summary>
    public enum HelpContext : uint
    {
        LayoutFrameProperties = 10030,
        LegendFrameProperties = 10031,
        LegendTextFrameProperties = 10032,
        LibraryServicesPreferences = 10033,
        RSSNotificationsPreferences = 10034,
        IDH_LAYER_CONTROL = 10035,
        IDH_THEMATICS_WINDOW = 10036
    }
}
