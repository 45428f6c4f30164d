/*
 * Contracts the dialogs call into. The first hands out the library service object. The second
 * supplies the stored preference values that the preferences dialog loads, and it takes the
 * dialog's OK, Cancel, Help and address-test actions.
 */
namespace TeltaTro.MelsaNex.Controllers
{
    public interface ILibraryServiceController
    {
        TeltaTro.MelsaNex.LibraryServices.LibraryServiceInfo LibServiceInfo { get; }
    }

    public interface ILibraryServicePreferencesController
    {
        MelsaNex.LibraryServices.LibraryServicePrefs LibraryServicePreferences { get; }
        string LibServiceURL { get; }
        /// <summary>
        /// Timeouts are given in milliseconds. The preferences dialog divides them by 1000 to show
        /// whole seconds.
        /// </summary>
        int CapabilityTimeOut { get; }
        int RequestTimeOut { get; }
        int AuthenticationTimeOut { get; }
        MelsaNex.LibraryServices.AvailabilityMode LibSvcAvailabilityMode { get; }
        bool OnOK();
        void OnCancel();
        void ShowHelp();
        bool TestURL();
    }
}
