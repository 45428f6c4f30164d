/*
 * Stores the library service settings (a default address, three timeouts and two managed-table
 * options) as plain get/set properties with no validation, so any value, including null, empty or
 * negative, is kept as given. The constructor sets the address and timeouts, while the
 * managed-table flags get their defaults from field initializers. The same defaults appear in
 * LibraryServicePrefs, so changing one set alone would leave the two disagreeing.
 */
namespace TeltaTro.MelsaNex.Preferences
{
    public class LibServicePrefs
    {
        #region Member Variables
        private string _LibSvcDefaultURL;
        private int _LibSvcAuthenticationTimeOut;
        private int _LibSvcGetCapabilitiesTimeOut;
        private int _LibSvcRequestTimeOut;
        
        #endregion

        #region Public properties
        public string LibSvcDefaultURL
        {
            get
            {
                return this._LibSvcDefaultURL;
            }
            set
            {
                this._LibSvcDefaultURL = value;
            }
        }
    
       
        public int LibSvcAuthenticationTimeOut
        {
            get
            {
                return this._LibSvcAuthenticationTimeOut;
            }
            set
            {
                this._LibSvcAuthenticationTimeOut = value;
            }
        }
        public int LibSvcGetCapabilitiesTimeOut
        {
            get
            {
                return this._LibSvcGetCapabilitiesTimeOut;
            }
            set
            {
                this._LibSvcGetCapabilitiesTimeOut = value;
            }
        }
        public int LibSvcRequestTimeOut
        {
            get
            {
                return this._LibSvcRequestTimeOut;
            }
            set
            {
                this._LibSvcRequestTimeOut = value;
            }
        }

        #region Properties for managed table
        /// <summary>
        /// Initialized here rather than in the constructor; field initializers run before the
        /// constructor body, so this starts true for every instance.
        /// </summary>
        private bool m_bViewMetadataOfManagedTable = true;
        public bool ViewMetadataOfManagedTable
        {
            get
            {
                return this.m_bViewMetadataOfManagedTable;
            }
            set
            {
                this.m_bViewMetadataOfManagedTable = value;
            }
        }
        private bool m_bOpenManagedTable = true;
        public bool OpenManagedTable
        {
            get
            {
                return this.m_bOpenManagedTable;
            }
            set
            {
                this.m_bOpenManagedTable = value;
            }
        }
        #endregion
        #endregion

        #region Constructor
        public LibServicePrefs()
        {
            // Empty rather than null, so reading the URL before it is set gives a string that
            // callers can test with a length check.
            this._LibSvcDefaultURL = string.Empty;
            this._LibSvcAuthenticationTimeOut = 30000;
            this._LibSvcGetCapabilitiesTimeOut = 30000;
            this._LibSvcRequestTimeOut = 30000;
        }
        #endregion
    }
}
