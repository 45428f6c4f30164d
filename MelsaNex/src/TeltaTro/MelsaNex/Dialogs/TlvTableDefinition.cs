using System;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// A table of the table list: its name, the path of its table file, the host's handle of the
    /// table, its kind and whether a window or layer uses it.
    /// </summary>
    public class TlvTableDefinition
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public UIntPtr TableHandle { get; set; }

        public enTableType Type { get; set; }

        public bool IsInUse { get; set; }
    }
}
