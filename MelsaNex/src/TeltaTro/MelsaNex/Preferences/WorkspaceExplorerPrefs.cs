/*
 * Keeps the workspace explorer's display choices: which sections show, whether their heights are
 * remembered, the height of each section, and a few tool window, MapBasic and notification
 * switches. Every member is a plain get/set property over a private field, with no validation and
 * no link between members in this class, so setting a height, for example, does not change
 * RememberSectionHeights. The constructor is the only place defaults are set, and it turns on all
 * nine boolean switches.
 */
namespace TeltaTro.MelsaNex.Preferences
{
    public class WorkspaceExplorerPrefs
    {
        #region Member Variables
        private bool _showMaps;
        private bool _showTables;
        private bool _showWindows;
        private bool _showConnections;
        private bool _rememberSectionHeights;
        private bool _showToolWindows;
        private bool _mapBasicOldCtrlKeyBehavior;
        private bool _mapBasicSyntaxHighlight;
        private bool _showTaskCompleteNotification;
        #endregion

        /// <summary>
        /// Heights are kept as strings, not numbers, so a section can hold non-numeric text such as
        /// the "Auto" the constructor sets; no format is checked here, so any string or null is
        /// accepted.
        /// </summary>
        private string _mapsHeight;
        private string _tablesHeight;
        private string _windowsHeight;
        private string _connectionsHeight;

        #region Public properties

        public bool ShowMaps
        {
            get
            {
                return this._showMaps;
            }

            set
            {
                this._showMaps = value;
            }
        }

        public bool ShowTables
        {
            get
            {
                return this._showTables;
            }
            set
            {
                this._showTables = value;
            }
        }

        public bool ShowWindows
        {
            get
            {
                return this._showWindows;
            }
            set
            {
                this._showWindows = value;
            }
        }

        public bool ShowConnections
        {
            get
            {
                return this._showConnections;
            }
            set
            {
                this._showConnections = value;
            }
        }

        public bool RememberSectionHeights
        {
            get
            {
                return this._rememberSectionHeights;
            }
            set
            {
                this._rememberSectionHeights = value;
            }
        }

        /// <summary>
        /// Returns whatever text was stored, which after construction is "Auto"; callers that need
        /// a number must parse it and handle non-numeric text themselves.
        /// </summary>
        public string MapsHeight
        {
            get
            {
                return this._mapsHeight;
            }
            set
            {
                this._mapsHeight = value;
            }
        }

        public string TablesHeight
        {
            get
            {
                return this._tablesHeight;
            }
            set
            {
                this._tablesHeight = value;
            }
        }

        public string WindowsHeight
        {
            get
            {
                return this._windowsHeight;
            }
            set
            {
                this._windowsHeight = value;
            }
        }

        public string ConnectionsHeight
        {
            get
            {
                return this._connectionsHeight;
            }
            set
            {
                this._connectionsHeight = value;
            }
        }

        public bool ShowToolWindows
        {
            get
            {
                return this._showToolWindows;
            }
            set
            {
                this._showToolWindows = value;
            }
        }

        public bool MapBasicOldCtrlKeyBehavior
        {
            get
            {
                return this._mapBasicOldCtrlKeyBehavior;
            }
            set
            {
                this._mapBasicOldCtrlKeyBehavior = value;
            }
        }

        public bool MapBasicSyntaxHighlight
        {
            get
            {
                return this._mapBasicSyntaxHighlight;
            }
            set
            {
                this._mapBasicSyntaxHighlight = value;
            }
        }

        public bool ShowTaskCompleteNotification
        {
            get
            {
                return this._showTaskCompleteNotification;
            }
            set
            {
                this._showTaskCompleteNotification = value;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Every field is assigned here, so no member relies on the language default of false or
        /// null.
        /// </summary>
        public WorkspaceExplorerPrefs()
        {
            this._showMaps = true;
            this._showTables = true;
            this._showWindows = true;
            this._showConnections = true;
            this._rememberSectionHeights = true;

            // A single local supplies the same "Auto" text to all four heights, so they start
            // identical and a change of the default text needs only this line.
            string sAutoVal = "Auto";
            this._mapsHeight = sAutoVal;
            this._tablesHeight = sAutoVal;
            this._windowsHeight = sAutoVal;
            this._connectionsHeight = sAutoVal;

            this._showToolWindows = true;

            // On by default, so a fresh instance selects the old Ctrl key behavior for MapBasic
            // unless a caller turns it off.
            this._mapBasicOldCtrlKeyBehavior = true;

            this._showTaskCompleteNotification = true;
            this._mapBasicSyntaxHighlight = true;
        }
        #endregion
    }
}
