using TeltaTro.MelsaNex.Collections;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The theme a thematic layer draws, and whether it or its legend was changed.
    /// </summary>
    public class ThemeDefinition : Observable
    {
        public ThemeDefinition(ThemeType type)
        {
            Type = type;
            IsModified = new Property<bool>();
            IsLegendModified = new Property<bool>();
            SetParts(IsModified, IsLegendModified);
        }

        public ThemeType Type { get; private set; }

        public Property<bool> IsModified { get; private set; }

        public Property<bool> IsLegendModified { get; private set; }
    }
}
