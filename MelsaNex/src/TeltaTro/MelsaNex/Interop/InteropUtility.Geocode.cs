using System;
using System.Windows;
using TeltaTro.MelsaNex.MiBingGeocode;

namespace TeltaTro.MelsaNex.Interop
{
    internal static partial class InteropUtility
    {
        /// <summary>
        /// Centres the map window (the front map window when win is 0) on the location, or with
        /// bestView shows the location's best view; the coordinates are the service's longitude
        /// and latitude.
        /// </summary>
        public static void MoveMapTo(int win, MiLocation location, bool bestView)
        {
            int mapWin = win != 0 ? win : GetActiveMap();
            if (mapWin == 0)
            {
                return;
            }
            string clause = string.Format(" Center ({0}, {1})", DoubleToMBString(location.Center.X, true), DoubleToMBString(location.Center.Y, true));
            if (bestView)
            {
                // The best view's centre, and its width or height (whichever is more) as the zoom:
                // a degree of latitude is 111.32 km, one of longitude that by the cosine of the latitude.
                Rect view = location.BestView;
                double middle = view.Y + view.Height / 2;
                double km = 111.32 * Math.Max(view.Width * Math.Cos(middle * Math.PI / 180), view.Height);
                clause = string.Format(" Center ({0}, {1}) Zoom {2} Units \"km\"", DoubleToMBString(view.X + view.Width / 2, true),
                    DoubleToMBString(middle, true), DoubleToMBString(km, true));
            }
            RunMapBasicCommand("Set Map Window " + MapBasicWindowIDFromWindow(mapWin) + clause, false, false);
        }
    }
}
