using TeltaTro.MelsaNex.Collections;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// One hotlink of a layer: the expression giving the file or URL to launch, what it is launched
    /// from, whether the path is relative to the table, whether it is on, and its alias.
    /// </summary>
    public class HotlinkDefinition : Observable
    {
        public HotlinkDefinition()
        {
            Expression = new Property<string>(string.Empty);
            Mode = new Property<HotlinkMode>();
            Relative = new Property<bool>();
            Enabled = new Property<bool>(true);
            Alias = new Property<string>();
            SetParts(Expression, Mode, Relative, Enabled, Alias);
        }

        public Property<string> Expression { get; private set; }

        public Property<HotlinkMode> Mode { get; private set; }

        public Property<bool> Relative { get; private set; }

        public Property<bool> Enabled { get; private set; }

        public Property<string> Alias { get; private set; }
    }
}
