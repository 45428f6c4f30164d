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
            string clause = bestView
                ? string.Format(" Bounds ({0}, {1}) ({2}, {3})", DoubleToMBString(location.BestView.Left, true), DoubleToMBString(location.BestView.Top, true),
                    DoubleToMBString(location.BestView.Right, true), DoubleToMBString(location.BestView.Bottom, true))
                : string.Format(" Center ({0}, {1})", DoubleToMBString(location.Center.X, true), DoubleToMBString(location.Center.Y, true));
            RunMapBasicCommand("Set Map Window " + MapBasicWindowIDFromWindow(mapWin) + clause, false, false);
        }
    }
}
