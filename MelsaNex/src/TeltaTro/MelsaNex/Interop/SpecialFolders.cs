namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The host's folders for the user's files, as it numbers them.
    /// </summary>
    public enum SpecialFolders
    {
        myAppdata,
        myDocments
    }
}
