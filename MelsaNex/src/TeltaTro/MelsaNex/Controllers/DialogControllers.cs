/*
 * Static slots that let controllers reach each other. TlvController subscribes to
 * LibraryServiceController.LibraryServiceChanged through this class, so that field must be set
 * before a TlvController is built or unsuspended.
 */
namespace TeltaTro.MelsaNex.Controllers
{
    public class DialogControllers
    {
        public static bool bLcStarted = false;
        public static bool bTlvStarted = false;
        public static bool bBgStarted = false;
        public static LcController LcController;
        public static LcController WorkspaceExplorerLcController;
        public static TlvController TlvController;
        public static TlvController WorkspaceExploreTlvController;
        public static BgController BgController;
        public static LibraryServiceController LibraryServiceController;
    }
}
