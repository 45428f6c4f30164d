using System.Collections.ObjectModel;

namespace TeltaTro.MelsaNex.MiBingGeocode
{
    /// <summary>
    /// What the geocode pane shows: the locations found for the address.
    /// </summary>
    public class BgViewInfo
    {
        public ObservableCollection<MiLocation> Locations { get; } = new ObservableCollection<MiLocation>();

        public void Clear()
        {
            Locations.Clear();
        }
    }
}
