/*
 * Contract for a notification preferences controller that only offers help.
 */
namespace TeltaTro.MelsaNex.Controllers
{
    public interface INotificationsPreferencesController
    {
        void ShowHelp();
    }
}
