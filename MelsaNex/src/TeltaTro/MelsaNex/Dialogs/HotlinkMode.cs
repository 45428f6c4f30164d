namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// What a hotlink is launched from.
    /// </summary>
    public enum HotlinkMode
    {
        Labels = 0,
        Objects,
        Selectable
    }
}
