using System;
using System.IO;
using TeltaTro.MelsaNex.Interop;
using TeltaTro.MelsaNex.Docking;

namespace TeltaTro.MelsaNex.Preferences
{
    public class PreferenceController
    {
        private static string PREF_FILENAME = "preferences.xml";
        private static string DOCK_STATE_FILENAME = "MIDockingWindowsState.xml";

        private static PreferenceController _preferenceController = null;

        TeltaTro.MelsaNex.EventBroker _eventBroker;
        /// <summary>
        /// The event broker is fetched once, when the controller is constructed.
        /// </summary>
        public PreferenceController()
        {
            _eventBroker = EventBroker.GetEventBroker();
        }

        public void Save()
        {
            string folder = TeltaTro.MelsaNex.Interop.InteropUtility.GetSpecialProFolder(TeltaTro.MelsaNex.Interop.SpecialFolders.myAppdata);
            ProPrefs.Save(Path.Combine(folder, PreferenceController.PREF_FILENAME));
        }

        /// <summary>
        /// The dock layout is written to the user's documents folder, while preferences.xml goes to
        /// the application data folder. Any failure is ignored, so a layout that could not be saved
        /// simply keeps the previous file.
        /// </summary>
        public void SaveDockState()
        {
            try
            {
                string folder = InteropUtility.GetSpecialProFolder(SpecialFolders.myDocments);
                string fullFileName = Path.Combine(folder, DOCK_STATE_FILENAME);
                DockingManager dm = DockingManager.GetDockingManager();
                dm.SaveState(fullFileName);
            }
            catch (System.Exception)
            {
                //There could be a conflict with some other thread updating the metadata file.
                //There is not much that you can do here so just let it be...
            }
        }
 
        /// <summary>
        /// Proxy settings are refreshed only after the preferences have been loaded.
        /// </summary>
        public void Load()
        {
            string folder = TeltaTro.MelsaNex.Interop.InteropUtility.GetSpecialProFolder(TeltaTro.MelsaNex.Interop.SpecialFolders.myAppdata);
            ProPrefs.Load(Path.Combine(folder, PreferenceController.PREF_FILENAME));
            Module1.CredentialManagerUpdateProxySettings();
        }

        /// <summary>
        /// Reads back the dock layout that SaveDockState wrote. A missing or unreadable file throws;
        /// the caller keeps the default layout then.
        /// </summary>
        public void LoadDockState()
        {
            string folder = InteropUtility.GetSpecialProFolder(SpecialFolders.myDocments);
            DockingManager.GetDockingManager().LoadState(Path.Combine(folder, DOCK_STATE_FILENAME));
        }

        /// <summary>
        /// Lazy creation with no lock, so calls are expected from a single thread. Two threads
        /// entering at once could each build a separate controller.
        /// </summary>
        public static PreferenceController GetPreferenceController()
        { 
            if (PreferenceController._preferenceController == null)
            {
                PreferenceController._preferenceController = new PreferenceController();
            }

            return PreferenceController._preferenceController;
        }
    }
}
