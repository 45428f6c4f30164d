namespace TeltaTro.MelsaNex.LibraryServices
{
    /// <summary>
    /// The library service settings the client uses: the address, the timeouts in milliseconds,
    /// the Add to Library options and whether the service answered.
    /// </summary>
    public class LibraryServicePrefs
    {
        public string LibSvcDefaultURL { get; set; } = string.Empty;
        public int LibSvcAuthenticationTimeOut { get; set; } = 30000;
        public int LibSvcGetCapabilitiesTimeOut { get; set; } = 30000;
        public int LibSvcRequestTimeOut { get; set; } = 30000;
        public bool ViewMetadataOfManagedTable { get; set; } = true;
        public bool OpenManagedTable { get; set; } = true;
        public AvailabilityMode LibSvcAvailabilityMode { get; set; } = AvailabilityMode.NotSet;
    }
}
