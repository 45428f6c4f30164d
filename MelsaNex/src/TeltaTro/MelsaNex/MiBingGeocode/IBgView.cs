using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.MiBingGeocode
{
    /// <summary>
    /// The geocode pane as its controller sees it.
    /// </summary>
    public interface IBgView
    {
        IBgController BgController { get; set; }

        /// <summary>
        /// Whether a found location is shown zoomed to its best view.
        /// </summary>
        bool BestView { get; set; }
    }
}
