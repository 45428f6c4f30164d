namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The kinds of thematic layer.
    /// </summary>
    public enum ThemeType
    {
        Unknown = 0,
        Ranged,
        Graduated,
        Dot,
        Bubble,
        Graph,

        Range = Ranged
    }
}
