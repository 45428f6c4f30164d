/*
 * Two docking flags, load on startup and save on exit, both start true and are stored as given by
 * their properties.
 */
namespace TeltaTro.MelsaNex.Preferences
{
    public class DockingPrefs
    {
        private bool _loadOnStartup;
        private bool _saveOnExit;

        public DockingPrefs()
        {
            _loadOnStartup = true;
            _saveOnExit = true;
        }

        public bool LoadOnStartup { get { return _loadOnStartup; } set { _loadOnStartup = value; } }
        public bool SaveOnExit { get { return _saveOnExit; } set { _saveOnExit = value; } }
    }
}
