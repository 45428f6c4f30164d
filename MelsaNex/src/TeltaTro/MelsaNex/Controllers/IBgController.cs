/*
 * Contract for a controller that holds a current address and location, exposes view info and a
 * settable view type, looks up earlier requests for an address, resets and shows help.
 */
using System.Collections.ObjectModel;
using TeltaTro.MelsaNex.MiBingGeocode;

namespace TeltaTro.MelsaNex.Controllers
{
    public interface IBgController
    {
        string CurrentAddress { get; set; }

        BgViewInfo ViewInfo { get; }

        MiLocation CurrentLocation { get; set; }

        ViewType Type { set; }

        ObservableCollection<string> GetHistoryRequests(string address);

        void Reset();

        void ShowHelp();
    }
}
