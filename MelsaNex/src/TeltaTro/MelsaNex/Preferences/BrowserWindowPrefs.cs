/*
 * Floating-mode ribbon settings for the browser window: the ribbon is shown by default with
 * "TabTable" as the only listed tab. The tab list setter ignores null, empty or whitespace values
 * and keeps the last accepted list.
 */
namespace TeltaTro.MelsaNex.Preferences
{
    public class BrowserWindowPrefs
    {
        private bool _showRibbonInFloatingMode;
        private string _floatingModeRibbonTabs;

        public BrowserWindowPrefs()
        {
            _showRibbonInFloatingMode = true;
            _floatingModeRibbonTabs = "TabTable";
        }

        public bool ShowRibbonInFloatingMode { get { return _showRibbonInFloatingMode; } set { _showRibbonInFloatingMode = value; } }
        public string FloatingModeRibbonTabs { get { return _floatingModeRibbonTabs; } set { if (!string.IsNullOrWhiteSpace(value)) { _floatingModeRibbonTabs = value; } } }
    }
}
