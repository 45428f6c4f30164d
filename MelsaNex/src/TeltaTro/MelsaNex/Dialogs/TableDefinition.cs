namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// An open table that can be added to a map: its alias and whether its metadata holds a
    /// default theme.
    /// </summary>
    public class TableDefinition
    {
        public TableDefinition(string name, bool hasDefaultTheme)
        {
            Name = name;
            HasDefaultTheme = hasDefaultTheme;
        }

        public string Name { get; private set; }

        public bool HasDefaultTheme { get; private set; }
    }
}
