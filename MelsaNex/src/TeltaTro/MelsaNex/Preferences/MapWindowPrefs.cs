/*
 * Floating-mode ribbon settings for the map window: the ribbon is shown by default and three tab
 * names are listed in one semicolon-separated string. A null, empty or whitespace value for the
 * list is ignored.
 */
namespace TeltaTro.MelsaNex.Preferences
{
    public class MapWindowPrefs
    {
        private bool _showRibbonInFloatingMode;
        private string _floatingModeRibbonTabs;

        public MapWindowPrefs()
        {
            _showRibbonInFloatingMode = true;
            _floatingModeRibbonTabs = "TabTable;TabMap;TabSpatial";
        }

        public bool ShowRibbonInFloatingMode { get { return _showRibbonInFloatingMode; } set { _showRibbonInFloatingMode = value; } }
        public string FloatingModeRibbonTabs { get { return _floatingModeRibbonTabs; } set { if (!string.IsNullOrWhiteSpace(value)) { _floatingModeRibbonTabs = value; } } }
    }
}
