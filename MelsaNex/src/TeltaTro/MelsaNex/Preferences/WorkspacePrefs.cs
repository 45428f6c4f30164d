/*
 * Holds workspace saving preferences. Five of them are plain fields set by the constructor, while
 * WriteToolWindowsToWorkspace has no field and reads and writes the current engine session
 * directly, so its value is shared with the session rather than stored per instance.
 */
namespace TeltaTro.MelsaNex.Preferences
{
    public class WorkspacePrefs
    {
        #region Member Variables
        private bool _DocWindowPropertiesChanged;
        private bool _SaveWorkspaceInteractive;
        private bool _AutoSaveWorkspaceState;
        /// <summary>
        /// Unsigned, so it can never be negative; the constructor starts it at 10, and this class
        /// does not fix the unit.
        /// </summary>
        private uint _AutoSaveWorkspaceTime;
        private bool _BackupWorkSpace;
        #endregion

        #region Public properties

        public bool DocWindowPropertiesChanged
        {
            get
            {
                return this._DocWindowPropertiesChanged;
            }
            set
            {
                this._DocWindowPropertiesChanged = value;
            }
        }
        public bool SaveWorkspaceInteractive
        {
            get
            {
                return this._SaveWorkspaceInteractive;
            }
            set
            {
                this._SaveWorkspaceInteractive = value;
            }
        }

        public bool AutoSaveWorkspaceState
        {
            get
            {
                return this._AutoSaveWorkspaceState;
            }
            set
            {
                this._AutoSaveWorkspaceState = value;
            }
        }
        public uint AutoSaveWorkspaceTime
        {
            get
            {
                return this._AutoSaveWorkspaceTime;
            }
            set
            {
                this._AutoSaveWorkspaceTime = value;
            }
        }
        public bool BackupWorkspace
        {
            get
            {
                return this._BackupWorkSpace;
            }
            set
            {
                this._BackupWorkSpace = value;
            }
        }

        public bool WriteToolWindowsToWorkspace
        {
            get
            {
                // True only when the session value is exactly 1; any other value, such as 0 or 2,
                // reads as false.
                return (TeltaTro.Engine.Session.Current.WriteToolWindowsToWorkspace == 1);
            }
            set
            {
                // Writes 1 for true and 0 for false, so a round trip through this property
                // normalizes the session value to one of those two.
                TeltaTro.Engine.Session.Current.WriteToolWindowsToWorkspace
                    = (value == false ? (short)0 : (short)1);
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// WriteToolWindowsToWorkspace is not set here, so creating an instance leaves the
        /// session's current value untouched.
        /// </summary>
        public WorkspacePrefs()
        {
            this._DocWindowPropertiesChanged = false;
            this._AutoSaveWorkspaceState = false;
            this._AutoSaveWorkspaceTime = 10;
            this._BackupWorkSpace = false;
            this._SaveWorkspaceInteractive = true;
        }
        #endregion
    }
}
