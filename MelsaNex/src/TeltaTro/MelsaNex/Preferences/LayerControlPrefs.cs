/*
 * Layer control display settings, held as flags whose defaults are set in the constructor; each
 * property stores any value as given. Most start on, while hidden inactive maps and control
 * visibility start off.
 */
using System.Windows;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Preferences
{
    public class LayerControlPrefs
    {
        private bool _bShowToolTips;
        private bool _bCollapseInactiveMaps;
        private bool _bHideInactiveMaps;
        private bool _bConfirmLayerRemoval;
        private bool _bShowLayerTypeIcons;
        private bool _bIsLCVisible;
        private bool _bZoomToBestView;
        private bool _bShowFriendlyNames;
        private bool _bReadFriendlyNameFromTabFile;

        public LayerControlPrefs()
        {
            _bShowToolTips = true;
            _bCollapseInactiveMaps = true;
            // Inactive maps start collapsed but not hidden; the two flags are separate, so any
            // combination can be stored.
            _bHideInactiveMaps = false;
            _bConfirmLayerRemoval = true;
            _bShowLayerTypeIcons = true;
            // The control itself starts not visible, while its tooltips, removal prompt, type
            // icons and friendly names start on.
            _bIsLCVisible = false;
            _bZoomToBestView = false;
            _bShowFriendlyNames = true;
            _bReadFriendlyNameFromTabFile = true;
        }

        public bool ShowToolTips { get { return _bShowToolTips; } set { _bShowToolTips = value; } }
        public bool ConfirmLayerRemoval { get { return _bConfirmLayerRemoval; } set { _bConfirmLayerRemoval = value; } }
        public bool CollapseInactiveMaps { get { return _bCollapseInactiveMaps; } set { _bCollapseInactiveMaps = value; } }
        public bool HideInactiveMaps { get { return _bHideInactiveMaps; } set { _bHideInactiveMaps = value; } }
        public bool ShowLayerTypeIcons { get { return _bShowLayerTypeIcons; } set { _bShowLayerTypeIcons = value; } }
        public bool ShowFriendlyNames { get { return _bShowFriendlyNames; } set { _bShowFriendlyNames = value; } }
        public bool ReadFriendlyNameFromTabFile { get { return _bReadFriendlyNameFromTabFile; } set { _bReadFriendlyNameFromTabFile = value; } }
        public bool IsLCVisible { get { return _bIsLCVisible; } set { _bIsLCVisible = value; } }
    }
}
