/*
 * Holds the seven layer-control option flags, each in its own Property<bool>, so the options
 * dialog can read them into check boxes and write them back on OK.
 */
using TeltaTro.MelsaNex.Collections;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The layer control's options as the options dialog edits them.
    /// </summary>
    public class LcOptionsInfo
    {
        /// <summary>
        /// Every flag gets its own Property instance here and the setters are private, so callers
        /// change values through Property.Value and never swap the wrapper itself.
        /// </summary>
        public LcOptionsInfo()
        {
            ShowToolTips = new Property<bool>();
            ConfirmLayerRemoval = new Property<bool>();
            CollapseInactiveMaps = new Property<bool>();
            HideInactiveMaps = new Property<bool>();
            ShowLayerTypeIcons = new Property<bool>();
            ShowFriendlyNames = new Property<bool>();
            ReadFriendlyNameFromTabFile = new Property<bool>();
        }

        public Property<bool> ShowToolTips { get; private set; }

        public Property<bool> ConfirmLayerRemoval { get; private set; }

        public Property<bool> CollapseInactiveMaps { get; private set; }

        public Property<bool> HideInactiveMaps { get; private set; }

        public Property<bool> ShowLayerTypeIcons { get; private set; }

        public Property<bool> ShowFriendlyNames { get; private set; }

        public Property<bool> ReadFriendlyNameFromTabFile { get; private set; }
    }
}
