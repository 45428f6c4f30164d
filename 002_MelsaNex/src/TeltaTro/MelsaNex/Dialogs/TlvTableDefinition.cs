namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// A table of the table list: its name and the path of its table file.
    /// </summary>
    public class TlvTableDefinition
    {
        public string Name { get; set; }

        public string Path { get; set; }
    }
}
