using System.Windows;

namespace TeltaTro.MelsaNex.MiBingGeocode
{
    /// <summary>
    /// A found location: its name, its centre (X longitude, Y latitude) and the area that shows it
    /// best (in degrees, from its south-west corner).
    /// </summary>
    public class MiLocation
    {
        public MiLocation(string name, Point center, Rect bestView)
        {
            Name = name;
            Center = center;
            BestView = bestView;
        }

        public string Name { get; private set; }

        public Point Center { get; private set; }

        public Rect BestView { get; private set; }
    }
}
