/*
 * Runs the geocode search against a local HTTP server on loopback, pointing the static
 * BingGeocode.ServiceUrl at it and restoring it in Dispose, and checks how a chosen place becomes
 * a map command. The constructor and Dispose run around every test, so each test gets its own
 * server.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using BingMaps;
using TeltaTro.MelsaNex.Interop;
using TeltaTro.MelsaNex.MiBingGeocode;
using Xunit;

namespace MelsaNex.Tests
{
    /// <summary>
    /// The geocode pane's search (BingGeocode) against the Locations service stand-in, started on a
    /// free loopback port; the pane and its controller are WPF.
    /// </summary>
    public class GeocodeTests : IDisposable
    {
        private readonly LocationServer _server;
        private readonly string _serviceUrl = BingGeocode.ServiceUrl;

        public GeocodeTests()
        {
            // Binding port 0 lets the system pick a free port; the listener is stopped at once so
            // the server can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Each row begins with the place name; the asserts expect the centre as (third field,
            // second field) and the best view's Left and Bottom from the fifth and sixth fields.
            _server = new LocationServer(new[]
            {
                "Springfield;39.8;-89.6;39.7;-89.8;39.9;-89.5",
                "Spring;30.1;-95.4;30.0;-95.5;30.2;-95.3",
                "Palm Springs;33.8;-116.5;33.7;-116.6;33.9;-116.4"
            }, port);
            _server.Start();
            BingGeocode.ServiceUrl = _server.Url + "REST/v1/Locations";
        }

        public void Dispose()
        {
            BingGeocode.ServiceUrl = _serviceUrl;
            _server.Stop();
        }

        [Fact]
        public void FindsTheAddressesLocationsOfTheConfidenceAskedAndKeepsTheAddress()
        {
            BingGeocode geocode = new BingGeocode();

            MiLocation[] all = geocode.FindLocations("spring", "en-US", "Low").ToArray();
            Assert.Equal(new[] { "Springfield", "Spring", "Palm Springs" }, all.Select(l => l.Name));
            Assert.Equal(new Point(-89.6, 39.8), all[0].Center);
            Assert.Equal(-89.8, all[0].BestView.Left, 6);
            Assert.Equal(39.9, all[0].BestView.Bottom, 6);
            // Low confidence is expected to return all three places and Medium only the first two;
            // an address with no match returns an empty sequence but is still kept in the history.
            Assert.Equal(new[] { "Springfield", "Spring" }, geocode.FindLocations("Spring", "en-US", "Medium").Select(l => l.Name));
            Assert.Empty(geocode.FindLocations("Palm Springs, CA", "en-US", "Low"));

            // History matches by prefix without regard to case, newest first ("Spring" was asked
            // after "spring"); a second instance still sees "Palm Springs, CA", so the history is
            // not kept per instance.
            Assert.Equal(new[] { "Spring", "spring" }, geocode.GetHistoryRequests("SPR"));
            Assert.Equal("Palm Springs, CA", new BingGeocode().GetHistoryRequests("palm").First());
        }

        /// <summary>
        /// A chosen place moves the map (BgController's CurrentLocation, below the WPF controller):
        /// the front map window unless the pane's is set, centred or to the place's best view.
        /// </summary>
        [Fact]
        public void AChosenPlaceCentresTheMapOrShowsItsBestView()
        {
            int behind = LayerControlHost.OpenMap("Behind");
            int front = LayerControlHost.OpenMap("Front");
            MiLocation place = new MiLocation("Libreville", new Point(9.45, 0.39), new Rect(new Point(9, -0.5), new Point(10, 0.5)));
            // Commands is a shared list, so it is cleared first to compare only this test's two
            // commands.
            DataGridHost.Commands.Clear();

            // Window 0 picks the front map window, the one opened last, and moves only the centre;
            // with best view the centre is the middle of the rectangle, (9.5, 0), and its width of
            // 1 degree at latitude 0 is written as Zoom 111.32 km.
            InteropUtility.MoveMapTo(0, place, false);
            InteropUtility.MoveMapTo(behind, place, true);

            Assert.Equal(new[]
            {
                "Set Map Window " + InteropUtility.MapBasicWindowIDFromWindow(front) + " Center (9.45, 0.39)",
                "Set Map Window " + InteropUtility.MapBasicWindowIDFromWindow(behind) + " Center (9.5, 0) Zoom 111.32 Units \"km\""
            }, DataGridHost.Commands);
        }
    }
}
