/*
 * Tests that preferences and the docking layout survive a save and a load. The constructor points
 * MELSANEX_USER_DIR at a fresh temp folder and re-runs ProPrefs's static initializer, so each test
 * starts from start-up defaults; Dispose clears the variable and deletes the folder. Inside a test
 * the initializer runs again between Save and Load, so any value seen afterwards can only have
 * come from the file.
 */
using System;
using System.IO;
using TeltaTro.MelsaNex.Docking;
using TeltaTro.MelsaNex.Interop;
using TeltaTro.MelsaNex.Preferences;
using Xunit;

namespace MelsaNex.Tests
{
    /// <summary>
    /// ProPrefs keeps one set of preferences per program; each test starts from the set a fresh
    /// start creates.
    /// </summary>
    public class PreferencesTests : IDisposable
    {
        private readonly string _userDir = Path.Combine(Path.GetTempPath(), "melsanex-prefs-" + Guid.NewGuid().ToString("N"));

        public PreferencesTests()
        {
            Environment.SetEnvironmentVariable("MELSANEX_USER_DIR", _userDir);
            // Invoking the type initializer directly runs the static constructor again on the
            // loaded type, putting the static fields it sets back to their initial values.
            typeof(ProPrefs).TypeInitializer.Invoke(null, null);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MELSANEX_USER_DIR", null);
            if (Directory.Exists(_userDir))
            {
                Directory.Delete(_userDir, true);
            }
        }

        private static string PreferencesFile()
        {
            // The first test shows this resolves to AppData under _userDir.
            return Path.Combine(InteropUtility.GetSpecialProFolder(SpecialFolders.myAppdata), "preferences.xml");
        }

        [Fact]
        public void PreferenceControllerSavesAndLoadsPreferencesAndTheDockLayoutInTheUsersFolders()
        {
            PreferenceController controller = PreferenceController.GetPreferenceController();
            DockingManager docking = DockingManager.GetDockingManager();
            docking.CreatePane(601, true, 1);
            // Pane 601 is docked Right at 150 by 90, then moved to Top at 10 by 10 before loading,
            // so the final asserts pass only if LoadDockState restores the saved dock.
            docking.DockPane(601, DockState.Right, 150, 90);
            ProPrefs.TableControl.SortingType = 3;
            controller.Save();
            controller.SaveDockState();
            Assert.True(File.Exists(Path.Combine(_userDir, "AppData", "preferences.xml")));
            // Preferences go to AppData and the dock state to Documents, both under the user
            // folder.
            Assert.True(File.Exists(Path.Combine(_userDir, "Documents", "MIDockingWindowsState.xml")));

            typeof(ProPrefs).TypeInitializer.Invoke(null, null);
            docking.DockPane(601, DockState.Top, 10, 10);
            controller.Load();
            controller.LoadDockState();

            Assert.Equal(3, ProPrefs.TableControl.SortingType);
            Assert.Equal(DockState.Right, docking.GetDockPosition(601));
            Assert.Equal(150, docking.GetDockSizeCX(601));
        }

        [Fact]
        public void SavedPreferencesLoadBackIntoFreshValues()
        {
            string file = PreferencesFile();
            // Confirms the save lands in the temp folder rather than the real user profile.
            Assert.StartsWith(_userDir, file);
            ProPrefs.LayerControl.ShowToolTips = false;
            ProPrefs.TableControl.SortingType = 5;
            ProPrefs.WorkspaceExplorer.MapsHeight = "120";
            ProPrefs.MapWindow.FloatingModeRibbonTabs = "TabMap";
            ProPrefs.LibService.LibSvcDefaultURL = "http://localhost:8080/library";
            ProPrefs.LibService.OpenManagedTable = false;
            ProPrefs.Save(file);

            typeof(ProPrefs).TypeInitializer.Invoke(null, null);
            // The default is true, so false after Load proves the value came from the file.
            Assert.True(ProPrefs.LayerControl.ShowToolTips);
            ProPrefs.Load(file);

            Assert.False(ProPrefs.LayerControl.ShowToolTips);
            Assert.Equal(5, ProPrefs.TableControl.SortingType);
            Assert.Equal("120", ProPrefs.WorkspaceExplorer.MapsHeight);
            Assert.Equal("TabMap", ProPrefs.MapWindow.FloatingModeRibbonTabs);
            Assert.Equal("http://localhost:8080/library", ProPrefs.LibService.LibSvcDefaultURL);
            Assert.False(ProPrefs.LibService.OpenManagedTable);
        }

        [Fact]
        public void MissingFileOrFolderLeavesTheDefaults()
        {
            string missingFolder = Path.Combine(_userDir, "missing", "preferences.xml");
            ProPrefs.LayerControl.ShowToolTips = false;
            ProPrefs.Save(missingFolder);
            // Saving into a folder that does not exist neither creates it nor throws.
            Assert.False(File.Exists(missingFolder));

            typeof(ProPrefs).TypeInitializer.Invoke(null, null);
            // Nothing was saved to this test's fresh folder, so both loads find no file.
            ProPrefs.Load(PreferencesFile());
            ProPrefs.Load(missingFolder);

            // The start-up defaults: tool tips on, SortingType 2, empty library URL.
            Assert.True(ProPrefs.LayerControl.ShowToolTips);
            Assert.Equal(2, ProPrefs.TableControl.SortingType);
            Assert.Equal(string.Empty, ProPrefs.LibService.LibSvcDefaultURL);
        }

        [Fact]
        public void BadValueInOneGroupLeavesTheOtherGroupsLoaded()
        {
            string file = PreferencesFile();
            ProPrefs.LayerControl.ShowToolTips = false;
            ProPrefs.TableControl.IsTLVisible = true;
            ProPrefs.Ribbon.TabTrackingType = 7;
            ProPrefs.Save(file);
            // SortingType was left at its default 2, so the saved text holds that element; turning
            // it into "two" makes the TableControl group unreadable.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<SortingType>2</SortingType>", "<SortingType>two</SortingType>"));

            typeof(ProPrefs).TypeInitializer.Invoke(null, null);
            ProPrefs.Load(file);

            // IsTLVisible was saved as true yet reads false, so the whole TableControl group fell
            // back to defaults while LayerControl and Ribbon kept their saved values.
            Assert.False(ProPrefs.TableControl.IsTLVisible);
            Assert.False(ProPrefs.LayerControl.ShowToolTips);
            Assert.Equal(7, ProPrefs.Ribbon.TabTrackingType);
        }
    }
}
