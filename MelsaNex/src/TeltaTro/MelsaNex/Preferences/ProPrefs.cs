/*
 * Keeps the application's preference groups in process-wide static objects and moves them to and
 * from a preferences file through XmlPrefReaderWriter. The static constructor creates one object
 * per group before any member is used. Load then overwrites their properties from the file, key by
 * key, and Save writes the same keys back from the current values. Both methods address each value
 * by one of the public key path strings, so Load and Save agree only while they use the same
 * constant for a property. The read-only properties hand out the group objects themselves, so code
 * that edits them changes what the next Save writes.
 */
using System;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Preferences
{
    /// <summary>
    /// There are no instance members: all state and behaviour are static, so every caller in the
    /// process shares one set of preference objects.
    /// </summary>
    public class ProPrefs
    {
        /// <summary>
        /// Each group object is assigned only in the static constructor, so these references stay
        /// the same for the life of the process and Load changes their contents in place rather
        /// than replacing them.
        /// </summary>
        private static LayerControlPrefs _layerControlPrefs;
        private static TableControlPrefs _tableControlPrefs;
        private static RibbonPrefs _ribbonPrefs;
        private static DockingPrefs _dockingPrefs;
        private static BingGeocodePrefs _bingGeocodePrefs;
        private static LibServicePrefs _LibraryServicePrefs;
        private static WorkspaceExplorerPrefs _workspaceExplorerPrefs;
        private static MapWindowPrefs _mapWindowPrefs;
        private static BrowserWindowPrefs _browserWindowPrefs;
        private static LayoutWindowPrefs _layoutWindowPrefs;
        private static RedistricterWindowPrefs _redistricterWindowPrefs;
        private static WorkspacePrefs _workspacePrefs;

        /// <summary>
        /// Key paths take the form section, backslash, key; in C# source the doubled backslash is
        /// one character, so the stored path is LayerControl\ShowToolTips. Load and Save look every
        /// value up by these strings, so renaming one means Load no longer asks for a value saved
        /// under the old path.
        /// </summary>
        public static string PREFPATH_LC_SHOW_TOOLTIPS = "LayerControl\\ShowToolTips";

        public static string PREFPATH_LC_HIDE_INACTIVE = "LayerControl\\HideInactiveMaps";
        public static string PREFPATH_LC_COLLAPSE_INACTIVE = "LayerControl\\CollapseInactiveMaps";
        public static string PREFPATH_LC_CONFIRM_LAYER_REMOVAL = "LayerControl\\ConfirmLayerRemoval";
        public static string PREFPATH_LC_SHOW_LAYER_TYPE_ICONS = "LayerControl\\ShowLayerTypeIcons";
        public static string PREFPATH_LC_SHOW_FRIENDLY_NAMES = "LayerControl\\ShowFriendlyNames";
        public static string PREFPATH_LC_READ_FRIENDLYNAMES_FROM_TABFILE = "LayerControl\\ReadFriendlyNamesFromTabFile";
        public static string PREFPATH_LC_VISIBILITY = "LayerControl\\LCVisible";


        /// <summary>
        /// The sorting type is stored as the text of an integer and parsed with Int32.Parse on
        /// load.
        /// </summary>
        public static string PREFPATH_TLV_SORTING_TYPE = "TableControl\\SortingType";
        public static string PREFPATH_TLV_VISIBILITY = "TableControl\\TLVisible";

        public static string PREFPATH_BG_VISIBILITY = "BingGeocodeControl\\BGVisible";
        public static string PREFPATH_BG_ZOOMTOBESTVIEW = "BingGeocodeControl\\ZoomToBestView";

        /// <summary>
        /// The three timeouts are integers, the two AddToLib keys are flags, and the default URL is
        /// the only string in this group.
        /// </summary>
        public static string PREFPATH_MIMGR_DEFAULTURL = "LibraryService\\DefaultURL";
        public static string PREFPATH_MIMGR_AUTHTIMEOUT = "LibraryService\\AuthTimeOut";
        public static string PREFPATH_MIMGR_GETCAPTIMEOUT = "LibraryService\\GetCapTimeOut";
        public static string PREFPATH_MIMGR_REQUESTTIMEOUT = "LibraryService\\RequestTimeOut";
        public static string PREFPATH_MIMGR_ADDTOLIB_VIEWMETADATA = "LibraryService\\ViewMetadataOfManagedTable";
        public static string PREFPATH_MIMGR_ADDTOLIB_OPENMANAGEDTABLE = "LibraryService\\OpenManagedTable";

        public static string PREFPATH_DOCKING_LOADONSTARTUP = "Docking\\LoadOnStartup";
        public static string PREFPATH_DOCKING_SAVEONEXIT = "Docking\\SaveOnExit";

        public static string PREFPATH_RIBBON_TABTRACKING_TYPE = "Ribbon\\TabTrackingType";
        public static string PREFPATH_RIBBON_LOADONSTARTUP = "Ribbon\\LoadOnStartup";
        public static string PREFPATH_RIBBON_SAVEONEXIT = "Ribbon\\SaveOnExit";

        public static string PREFPATH_WE_SHOW_MAPS = "WorkspaceExplorer\\ShowMaps";
        public static string PREFPATH_WE_SHOW_TABLES = "WorkspaceExplorer\\ShowTables";
        public static string PREFPATH_WE_SHOW_WINDOWS = "WorkspaceExplorer\\ShowWindows";
        public static string PREFPATH_WE_SHOW_CONNECTIONS = "WorkspaceExplorer\\ShowConnections";
        public static string PREFPATH_WE_REMEMBER_SECTIONHEIGHTS = "WorkspaceExplorer\\RememberSectionHeights";
        public static string PREFPATH_WE_HEIGHT_MAPS = "WorkspaceExplorer\\MapsHeight";
        public static string PREFPATH_WE_HEIGHT_TABLES = "WorkspaceExplorer\\TablesHeight";
        public static string PREFPATH_WE_HEIGHT_WINDOWS = "WorkspaceExplorer\\WindowsHeight";
        public static string PREFPATH_WE_HEIGHT_CONNECTIONS = "WorkspaceExplorer\\ConnectionsHeight";

        /// <summary>
        /// Floating mode keys come in pairs per window type: a ShowRibbon flag that Load parses and
        /// a RibbonTabs string that it stores as read.
        /// </summary>
        public static string PREFPATH_MW_FLOATMODE_SHOWRIBBON = "MapWindow\\ShowRibbonInFloatingMode";
        public static string PREFPATH_MW_FLOATMODE_RIBBONTABS = "MapWindow\\FloatingModeRibbonTabs";
        public static string PREFPATH_BW_FLOATMODE_SHOWRIBBON = "BrowserWindow\\ShowRibbonInFloatingMode";
        public static string PREFPATH_BW_FLOATMODE_RIBBONTABS = "BrowserWindow\\FloatingModeRibbonTabs";
        public static string PREFPATH_LW_FLOATMODE_SHOWRIBBON = "LayoutWindow\\ShowRibbonInFloatingMode";
        public static string PREFPATH_LW_FLOATMODE_RIBBONTABS = "LayoutWindow\\FloatingModeRibbonTabs";
        public static string PREFPATH_RW_FLOATMODE_SHOWRIBBON = "RedistricterWindow\\ShowRibbonInFloatingMode";
        public static string PREFPATH_RW_FLOATMODE_RIBBONTABS = "RedistricterWindow\\FloatingModeRibbonTabs";

        /// <summary>
        /// These four keys name other sections, but their values live on the workspace explorer
        /// group object, as Load and Save both show.
        /// </summary>
        public static string PREFPATH_WL_SHOW_TOOLWINDOWS = "WindowList\\ShowToolWindows";
        public static string PREFPATH_MBW_OLDCTRLKEYBEHAVIOR = "MapBasicWindow\\OldCtrlKeyBehavior";
        public static string PREFPATH_MBW_SHOWSYNTAXHIGHLIGHT = "MapBasicWindow\\ShowSyntaxHighlight";
        public static string PREFPATH_TASKMANAGER_SHOW_TASKCOMPLETE_NOTIFICATION = "TaskManager\\ShowTaskCompleteNotification";

        public static string PREFPATH_WKS_DOC_WINDOW_PROPERTY_CHANGED = "Workspace\\WindowProperties";

        public static string PREFPATH_WKS_SAVE_WORKSPACE_INTERACTIVE = "Workspace\\SaveInteractive";
        public static string PREFPATH_WKS_AUTO_SAVE_WORKSPACE = "Workspace\\AutoSave";
        public static string PREFPATH_WKS_AUTO_SAVE_WORKSPACE_INTERVAL = "Workspace\\AutoSaveInterval";
        public static string PREFPATH_WKS_AUTO_BACKUP_WORKSPACE = "Workspace\\AutoBackup";

        /// <summary>
        /// Runs once, before the first use of any static member, so Load, Save and the accessors
        /// never see a null group; values present before Load are whatever each group's own
        /// constructor sets.
        /// </summary>
        static ProPrefs()
        {
            _layerControlPrefs = new LayerControlPrefs();
            _tableControlPrefs = new TableControlPrefs();
            _bingGeocodePrefs = new BingGeocodePrefs();
            _LibraryServicePrefs = new LibServicePrefs();
            _ribbonPrefs = new RibbonPrefs();
            _dockingPrefs = new DockingPrefs();
            _workspaceExplorerPrefs = new WorkspaceExplorerPrefs();
            _mapWindowPrefs = new MapWindowPrefs();
            _browserWindowPrefs = new BrowserWindowPrefs();
            _layoutWindowPrefs = new LayoutWindowPrefs();
            _redistricterWindowPrefs = new RedistricterWindowPrefs();
            _workspacePrefs = new WorkspacePrefs();
        }

        //Static method : Load
        public static void Load(string localAppdataFilename)
        {
            // Holds each raw string read from the file; it is reused for every key and passed
            // straight into a parse or a property.
            string tempStr = null;
            // Unlike Save, Load does not guard construction of the reader, so an exception there
            // reaches the caller with every preference left as it was.
            XmlPrefReaderWriter reader = new XmlPrefReaderWriter(localAppdataFilename);
            // If StartRead reports false, no key is read, EndRead is not called, and every
            // preference keeps its current value.
            if (reader.StartRead())
            {
                try
                {
                    // Reads are split into groups, each in its own try block: a missing or
                    // malformed value throws from Parse, which ends only that group. Keys earlier
                    // in the group keep what they just loaded, and later keys keep their previous
                    // values. For example, if CollapseInactiveMaps reads as true and
                    // HideInactiveMaps reads as yes, CollapseInactiveMaps becomes true and
                    // HideInactiveMaps is unchanged.
                    tempStr = reader.ReadPref(PREFPATH_LC_COLLAPSE_INACTIVE);
                    _layerControlPrefs.CollapseInactiveMaps = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_LC_HIDE_INACTIVE);
                    _layerControlPrefs.HideInactiveMaps = Boolean.Parse(tempStr);
                }
                catch (System.Exception)
                {
                }

                // The remaining layer control keys sit in a separate block, so a bad collapse or
                // hide value above does not stop these six from loading. Boolean.Parse accepts
                // True or False in any letter case, ignoring surrounding white space.
                try
                {
                    tempStr = reader.ReadPref(PREFPATH_LC_SHOW_TOOLTIPS);
                    _layerControlPrefs.ShowToolTips = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_LC_CONFIRM_LAYER_REMOVAL);
                    _layerControlPrefs.ConfirmLayerRemoval = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_LC_SHOW_LAYER_TYPE_ICONS);
                    _layerControlPrefs.ShowLayerTypeIcons = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_LC_VISIBILITY);
                    _layerControlPrefs.IsLCVisible = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_LC_SHOW_FRIENDLY_NAMES);
                    _layerControlPrefs.ShowFriendlyNames = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_LC_READ_FRIENDLYNAMES_FROM_TABFILE);
                    _layerControlPrefs.ReadFriendlyNameFromTabFile = Boolean.Parse(tempStr);
                }
                catch (System.Exception)
                {
                }

                //TLV prefs
                try
                {
                    // Int32.Parse turns the text 2 into 2; text such as 2.5 or an empty string
                    // throws, which also skips the visibility key that follows.
                    tempStr = reader.ReadPref(PREFPATH_TLV_SORTING_TYPE);
                    _tableControlPrefs.SortingType = Int32.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_TLV_VISIBILITY);
                    _tableControlPrefs.IsTLVisible = Boolean.Parse(tempStr);
                }
                catch (System.Exception)
                {
                }

                //RIBBON prefs
                try
                {
                    // A bad tab tracking number also prevents LoadOnStartup and SaveOnExit from
                    // being read, since they come after it in the same block.
                    tempStr = reader.ReadPref(PREFPATH_RIBBON_TABTRACKING_TYPE);
                    _ribbonPrefs.TabTrackingType = Int32.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_RIBBON_LOADONSTARTUP);
                    _ribbonPrefs.LoadOnStartup = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_RIBBON_SAVEONEXIT);
                    _ribbonPrefs.SaveOnExit = Boolean.Parse(tempStr);
                }
                catch (System.Exception)
                {
                }

                //DOCKING prefs
                try
                {
                    // The dock layout itself is written and read by PreferenceController's dock
                    // state methods; these two keys hold only the startup and exit flags.
                    tempStr = reader.ReadPref(PREFPATH_DOCKING_LOADONSTARTUP);
                    _dockingPrefs.LoadOnStartup = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_DOCKING_SAVEONEXIT);
                    _dockingPrefs.SaveOnExit = Boolean.Parse(tempStr);
                }
                catch (System.Exception)
                {
                }

                //WORKSPACEEXPLORER prefs
                try
                {
                    // This is the longest group. A malformed value among the first five flags
                    // skips all later keys in it, including the section heights and the window
                    // list, MapBasic and task manager settings.
                    tempStr = reader.ReadPref(PREFPATH_WE_SHOW_MAPS);
                    _workspaceExplorerPrefs.ShowMaps = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_WE_SHOW_TABLES);
                    _workspaceExplorerPrefs.ShowTables = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_WE_SHOW_WINDOWS);
                    _workspaceExplorerPrefs.ShowWindows = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_WE_SHOW_CONNECTIONS);
                    _workspaceExplorerPrefs.ShowConnections = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_WE_REMEMBER_SECTIONHEIGHTS);
                    _workspaceExplorerPrefs.RememberSectionHeights = Boolean.Parse(tempStr);

                    // Section heights are stored as read, without parsing, so they never throw
                    // here and never cut the group short; their format is not checked.
                    tempStr = reader.ReadPref(PREFPATH_WE_HEIGHT_MAPS);
                    _workspaceExplorerPrefs.MapsHeight = tempStr;

                    tempStr = reader.ReadPref(PREFPATH_WE_HEIGHT_TABLES);
                    _workspaceExplorerPrefs.TablesHeight = tempStr;

                    tempStr = reader.ReadPref(PREFPATH_WE_HEIGHT_WINDOWS);
                    _workspaceExplorerPrefs.WindowsHeight = tempStr;

                    tempStr = reader.ReadPref(PREFPATH_WE_HEIGHT_CONNECTIONS);
                    _workspaceExplorerPrefs.ConnectionsHeight = tempStr;

                    // The window list, MapBasic window and task manager keys come from other
                    // sections but are stored on the workspace explorer group, matching the
                    // properties Save writes them from.
                    tempStr = reader.ReadPref(PREFPATH_WL_SHOW_TOOLWINDOWS);
                    _workspaceExplorerPrefs.ShowToolWindows = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_MBW_OLDCTRLKEYBEHAVIOR);
                    _workspaceExplorerPrefs.MapBasicOldCtrlKeyBehavior = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_MBW_SHOWSYNTAXHIGHLIGHT);
                    _workspaceExplorerPrefs.MapBasicSyntaxHighlight = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_TASKMANAGER_SHOW_TASKCOMPLETE_NOTIFICATION);
                    _workspaceExplorerPrefs.ShowTaskCompleteNotification = Boolean.Parse(tempStr);
                }
                catch (System.Exception)
                {
                }
                //Floating window prefs
                try
                {
                    // Only a bad flag can cut this group short, because the tab lists are taken as
                    // read. A bad map window flag, the first read, leaves all eight values
                    // unchanged, including the other windows' settings.
                    tempStr = reader.ReadPref(PREFPATH_MW_FLOATMODE_SHOWRIBBON);
                    _mapWindowPrefs.ShowRibbonInFloatingMode = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_MW_FLOATMODE_RIBBONTABS);
                    _mapWindowPrefs.FloatingModeRibbonTabs = tempStr;

                    tempStr = reader.ReadPref(PREFPATH_BW_FLOATMODE_SHOWRIBBON);
                    _browserWindowPrefs.ShowRibbonInFloatingMode = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_BW_FLOATMODE_RIBBONTABS);
                    _browserWindowPrefs.FloatingModeRibbonTabs = tempStr;

                    tempStr = reader.ReadPref(PREFPATH_LW_FLOATMODE_SHOWRIBBON);
                    _layoutWindowPrefs.ShowRibbonInFloatingMode = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_LW_FLOATMODE_RIBBONTABS);
                    _layoutWindowPrefs.FloatingModeRibbonTabs = tempStr;

                    tempStr = reader.ReadPref(PREFPATH_RW_FLOATMODE_SHOWRIBBON);
                    _redistricterWindowPrefs.ShowRibbonInFloatingMode = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_RW_FLOATMODE_RIBBONTABS);
                    _redistricterWindowPrefs.FloatingModeRibbonTabs = tempStr;
                }
                catch (Exception)
                {
                }

                try
                {
                    // A bad visibility value also skips the zoom flag that follows it.
                    tempStr = reader.ReadPref(PREFPATH_BG_VISIBILITY);
                    _bingGeocodePrefs.IsBGVisible = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_BG_ZOOMTOBESTVIEW);
                    _bingGeocodePrefs.ZoomToBestView = Boolean.Parse(tempStr);
                }
                catch (Exception)
                {
                }

                //Library Service Prefs
                try
                {
                    // The default URL is assigned only when ReadPref returns a non-null string. A
                    // null result keeps the URL already held instead of overwriting it.
                    tempStr = reader.ReadPref(PREFPATH_MIMGR_DEFAULTURL);
                    if (tempStr != null)
                    {
                        _LibraryServicePrefs.LibSvcDefaultURL = tempStr;
                    }

                    // A timeout above Int32.MaxValue, 2147483647, makes Int32.Parse throw
                    // OverflowException, which skips the remaining timeouts and both flags.
                    tempStr = reader.ReadPref(PREFPATH_MIMGR_AUTHTIMEOUT);
                    _LibraryServicePrefs.LibSvcAuthenticationTimeOut = Int32.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_MIMGR_GETCAPTIMEOUT);
                    _LibraryServicePrefs.LibSvcGetCapabilitiesTimeOut = Int32.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_MIMGR_REQUESTTIMEOUT);
                    _LibraryServicePrefs.LibSvcRequestTimeOut = Int32.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_MIMGR_ADDTOLIB_VIEWMETADATA);
                    _LibraryServicePrefs.ViewMetadataOfManagedTable = Boolean.Parse(tempStr);

                    tempStr = reader.ReadPref(PREFPATH_MIMGR_ADDTOLIB_OPENMANAGEDTABLE);
                    _LibraryServicePrefs.OpenManagedTable = Boolean.Parse(tempStr);
                }
                catch (Exception)
                {
                }
                // Reached whenever StartRead succeeded, because every group above catches its own
                // exceptions.
                reader.EndRead();
            }
        }

        /// <summary>
        /// Writes the current value of each group property under its key. Nothing here catches
        /// exceptions from WritePref, so one that throws reaches the caller and EndWrite is
        /// skipped.
        /// </summary>
        public static void Save(string localAppDataFilename)
        {
            XmlPrefReaderWriter writer = null;
            try
            {
                // A failure to construct the writer is swallowed and leaves writer null. The next
                // check treats that like a refused StartWrite, and the method returns without
                // writing.
                writer = new XmlPrefReaderWriter(localAppDataFilename);
            }
            catch (Exception)
            {
            }
            if ((writer != null) && (writer.StartWrite()))
            {
                // Each key that Load reads is written here as well, though in a different order;
                // Load requests every value by its key path.
                writer.WritePref(PREFPATH_LC_SHOW_TOOLTIPS, _layerControlPrefs.ShowToolTips);
                writer.WritePref(PREFPATH_LC_CONFIRM_LAYER_REMOVAL, _layerControlPrefs.ConfirmLayerRemoval);
                writer.WritePref(PREFPATH_LC_COLLAPSE_INACTIVE, _layerControlPrefs.CollapseInactiveMaps);
                writer.WritePref(PREFPATH_LC_HIDE_INACTIVE, _layerControlPrefs.HideInactiveMaps);
                writer.WritePref(PREFPATH_LC_SHOW_LAYER_TYPE_ICONS, _layerControlPrefs.ShowLayerTypeIcons);
                writer.WritePref(PREFPATH_LC_SHOW_FRIENDLY_NAMES, _layerControlPrefs.ShowFriendlyNames);
                writer.WritePref(PREFPATH_LC_READ_FRIENDLYNAMES_FROM_TABFILE, _layerControlPrefs.ReadFriendlyNameFromTabFile);
                writer.WritePref(PREFPATH_LC_VISIBILITY, _layerControlPrefs.IsLCVisible);

                // SortingType and TabTrackingType go through the same WritePref call as the flags,
                // and Load expects them back as integer text.
                writer.WritePref(PREFPATH_TLV_SORTING_TYPE, _tableControlPrefs.SortingType);
                writer.WritePref(PREFPATH_TLV_VISIBILITY, _tableControlPrefs.IsTLVisible);

                writer.WritePref(PREFPATH_RIBBON_TABTRACKING_TYPE, _ribbonPrefs.TabTrackingType);
                writer.WritePref(PREFPATH_RIBBON_LOADONSTARTUP, _ribbonPrefs.LoadOnStartup);
                writer.WritePref(PREFPATH_RIBBON_SAVEONEXIT, _ribbonPrefs.SaveOnExit);

                writer.WritePref(PREFPATH_DOCKING_LOADONSTARTUP, _dockingPrefs.LoadOnStartup);
                writer.WritePref(PREFPATH_DOCKING_SAVEONEXIT, _dockingPrefs.SaveOnExit);

                writer.WritePref(PREFPATH_WE_SHOW_MAPS, _workspaceExplorerPrefs.ShowMaps);
                writer.WritePref(PREFPATH_WE_SHOW_TABLES, _workspaceExplorerPrefs.ShowTables);
                writer.WritePref(PREFPATH_WE_SHOW_WINDOWS, _workspaceExplorerPrefs.ShowWindows);
                writer.WritePref(PREFPATH_WE_SHOW_CONNECTIONS, _workspaceExplorerPrefs.ShowConnections);
                writer.WritePref(PREFPATH_WE_REMEMBER_SECTIONHEIGHTS, _workspaceExplorerPrefs.RememberSectionHeights);
                // Heights are written as the strings Load stored, so a value that came in unparsed
                // goes out unchanged.
                writer.WritePref(PREFPATH_WE_HEIGHT_MAPS, _workspaceExplorerPrefs.MapsHeight);
                writer.WritePref(PREFPATH_WE_HEIGHT_TABLES, _workspaceExplorerPrefs.TablesHeight);
                writer.WritePref(PREFPATH_WE_HEIGHT_WINDOWS, _workspaceExplorerPrefs.WindowsHeight);
                writer.WritePref(PREFPATH_WE_HEIGHT_CONNECTIONS, _workspaceExplorerPrefs.ConnectionsHeight);

                // Each window type's flag is written just before its tab list, mirroring the pairs
                // Load reads.
                writer.WritePref(PREFPATH_MW_FLOATMODE_SHOWRIBBON, _mapWindowPrefs.ShowRibbonInFloatingMode);
                writer.WritePref(PREFPATH_MW_FLOATMODE_RIBBONTABS, _mapWindowPrefs.FloatingModeRibbonTabs);
                writer.WritePref(PREFPATH_BW_FLOATMODE_SHOWRIBBON, _browserWindowPrefs.ShowRibbonInFloatingMode);
                writer.WritePref(PREFPATH_BW_FLOATMODE_RIBBONTABS, _browserWindowPrefs.FloatingModeRibbonTabs);
                writer.WritePref(PREFPATH_LW_FLOATMODE_SHOWRIBBON, _layoutWindowPrefs.ShowRibbonInFloatingMode);
                writer.WritePref(PREFPATH_LW_FLOATMODE_RIBBONTABS, _layoutWindowPrefs.FloatingModeRibbonTabs);
                writer.WritePref(PREFPATH_RW_FLOATMODE_SHOWRIBBON, _redistricterWindowPrefs.ShowRibbonInFloatingMode);
                writer.WritePref(PREFPATH_RW_FLOATMODE_RIBBONTABS, _redistricterWindowPrefs.FloatingModeRibbonTabs);

                writer.WritePref(PREFPATH_WL_SHOW_TOOLWINDOWS, _workspaceExplorerPrefs.ShowToolWindows);
                writer.WritePref(PREFPATH_MBW_OLDCTRLKEYBEHAVIOR, _workspaceExplorerPrefs.MapBasicOldCtrlKeyBehavior);
                writer.WritePref(PREFPATH_MBW_SHOWSYNTAXHIGHLIGHT, _workspaceExplorerPrefs.MapBasicSyntaxHighlight);
                writer.WritePref(PREFPATH_TASKMANAGER_SHOW_TASKCOMPLETE_NOTIFICATION, _workspaceExplorerPrefs.ShowTaskCompleteNotification);

                writer.WritePref(PREFPATH_BG_VISIBILITY, _bingGeocodePrefs.IsBGVisible);
                writer.WritePref(PREFPATH_BG_ZOOMTOBESTVIEW, _bingGeocodePrefs.ZoomToBestView);

                // These library service keys are written last, so an exception from any WritePref
                // above means none of them is saved in that call.
                writer.WritePref(PREFPATH_MIMGR_DEFAULTURL, _LibraryServicePrefs.LibSvcDefaultURL);
                writer.WritePref(PREFPATH_MIMGR_AUTHTIMEOUT, _LibraryServicePrefs.LibSvcAuthenticationTimeOut);
                writer.WritePref(PREFPATH_MIMGR_GETCAPTIMEOUT, _LibraryServicePrefs.LibSvcGetCapabilitiesTimeOut);
                writer.WritePref(PREFPATH_MIMGR_REQUESTTIMEOUT, _LibraryServicePrefs.LibSvcRequestTimeOut);
                writer.WritePref(PREFPATH_MIMGR_ADDTOLIB_VIEWMETADATA, _LibraryServicePrefs.ViewMetadataOfManagedTable);
                writer.WritePref(PREFPATH_MIMGR_ADDTOLIB_OPENMANAGEDTABLE, _LibraryServicePrefs.OpenManagedTable);

                // EndWrite pairs with StartWrite and runs only if every WritePref above returned
                // normally.
                writer.EndWrite();
            }
        }

        /// <summary>
        /// The group accessors return the shared objects, not copies. A reference taken before Load
        /// still sees the loaded values, because Load sets properties on these same objects.
        /// </summary>
        public static LayerControlPrefs LayerControl
        {
            get
            {
                return _layerControlPrefs;
            }
        }

        public static TableControlPrefs TableControl
        {
            get
            {
                return _tableControlPrefs;
            }
        }

        public static RibbonPrefs Ribbon
        {
            get
            {
                return _ribbonPrefs;
            }
        }

        public static DockingPrefs Docking
        {
            get
            {
                return _dockingPrefs;
            }
        }

        public static WorkspaceExplorerPrefs WorkspaceExplorer
        {
            get
            {
                return _workspaceExplorerPrefs;
            }
        }

        public static MapWindowPrefs MapWindow
        {
            get
            {
                return _mapWindowPrefs;
            }
        }

        public static BrowserWindowPrefs BrowserWindow
        {
            get
            {
                return _browserWindowPrefs;
            }
        }

        public static LayoutWindowPrefs LayoutWindow
        {
            get
            {
                return _layoutWindowPrefs;
            }
        }

        public static RedistricterWindowPrefs RedistricterWindow
        {
            get
            {
                return _redistricterWindowPrefs;
            }
        }
        public static BingGeocodePrefs BingGeocodeControl
        {
            get
            {
                return _bingGeocodePrefs;
            }
        }

        public static LibServicePrefs LibService
        {
            get
            {
                return _LibraryServicePrefs;
            }
        }

        /// <summary>
        /// The workspace group is created with the others in the static constructor and handed out
        /// the same way.
        /// </summary>
        public static WorkspacePrefs WorkspacePreferences
        {
            get
            {
                return _workspacePrefs;
            }
        }
    }
}
