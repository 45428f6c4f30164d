namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The table list's commands (its context menu's items).
    /// </summary>
    public enum TableListCommandId
    {
        SelectAll = 2601,
        Browse,
        NewMapper,
        Export,
        Refresh,
        ModifyStructure,
        CreatePoints,
        UpdateColumn,
        Close,
        ViewMetadata,
        AddToLibrary,
        CompareStructure
    }
}
