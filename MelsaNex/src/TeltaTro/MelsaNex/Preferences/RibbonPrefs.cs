/*
 * Ribbon persistence settings: a tab tracking type that starts at 2, plus load-on-startup and
 * save-on-exit flags that start true. Every property stores its value as given, with no range
 * check on the tracking type.
 */
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Preferences
{
    public class RibbonPrefs
    {
        private int _tabTrackingType;
        private bool _loadOnStartup;
        private bool _saveOnExit;

        public RibbonPrefs()
        {
            _tabTrackingType = 2;
            _loadOnStartup = true;
            _saveOnExit = true;
        }

        public int TabTrackingType { get { return _tabTrackingType; } set { _tabTrackingType = value; } }
        public bool LoadOnStartup { get { return _loadOnStartup; } set { _loadOnStartup = value; } }
        public bool SaveOnExit { get { return _saveOnExit; } set { _saveOnExit = value; } }
    }
}
