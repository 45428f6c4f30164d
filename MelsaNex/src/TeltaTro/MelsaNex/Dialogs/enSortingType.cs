namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The table list's order: as opened, by name, or by kind in groups (the preference's numbers).
    /// </summary>
    public enum enSortingType
    {
        None,
        Name,
        Type
    }
}
