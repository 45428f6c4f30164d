using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using LibraryServer;
using TeltaTro.MelsaNex;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.LibraryServices;
using Xunit;

namespace MelsaNex.Tests
{
    /// <summary>
    /// LibraryServiceController as the program starts it (the global controller, subscribed to the
    /// event hub), against the library server stand-in on a free loopback port.
    /// </summary>
    public class LibraryServiceControllerTests : IDisposable
    {
        private readonly string _temp = Path.Combine(Path.GetTempPath(), "LibraryServiceControllerTests-" + Guid.NewGuid());
        private readonly Library _library;
        private readonly CatalogServer _server;
        private readonly LibraryServiceController _controller;
        private readonly string _guid;

        public LibraryServiceControllerTests()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _library = new Library(Path.Combine(_temp, "store"));
            _library.AddFolder("/Data", false);
            _library.Catalogs.Add("http://127.0.0.1:" + port + "/csw");
            _library.Catalogs.Add("http://127.0.0.1:" + port + "/csw2");
            _server = new CatalogServer(_library, port);
            _server.Start();

            string table = Path.Combine(_temp, "roads");
            Directory.CreateDirectory(table);
            File.WriteAllText(Path.Combine(table, "roads.tab"), "!table");
            ZipFile.CreateFromDirectory(table, table + ".zip");
            _library.Upload("/Data", File.ReadAllBytes(table + ".zip"));
            _guid = _library.Records[0].GUID;

            _controller = new LibraryServiceController(EventBroker.GetEventBroker());
            _controller.Unsuspend();
            _controller.LibServiceInfo.DefLibServiceURL = _server.Url + "library";
            DialogControllers.LibraryServiceController = _controller;
        }

        public void Dispose()
        {
            _controller.Suspend();
            DialogControllers.LibraryServiceController = null;
            _server.Stop();
            Directory.Delete(_temp, true);
        }

        [Fact]
        public void SavedManagedTable_RenewsItsLibraryRecord()
        {
            _library.UpdateRecord(_guid, "<metadata>edited</metadata>");
            Module1.HostOpenTable("roads_copy");
            uint hTable = Module1.HostOpenTable("roads_saved");
            Module1.HostSetTableLibraryGuid(hTable, _guid);

            EventBroker.GetEventBroker().OnTableSaved("roads_copy");
            Assert.Equal("<metadata>edited</metadata>", _library.GetRecord(_guid).Metadata);

            EventBroker.GetEventBroker().OnTableSaved("roads_saved");

            Assert.Contains("<title>roads</title>", _library.GetRecord(_guid).Metadata);
        }

        [Fact]
        public void CatalogURLs_AndManagedTablePath_ComeFromTheService()
        {
            string urls = null;
            Assert.True(_controller.GetCatalogServiceURLs(ref urls));
            Assert.Equal(string.Join(";", _library.Catalogs), urls);

            string path = _guid;
            Assert.True(_controller.GetManagedTablePath(ref path));
            Assert.Equal(_library.GetRecord(_guid).Location, path);
        }

        [Fact]
        public void FailedCall_TurnsTheServiceToFailureAndTellsListeners_ButAFaultDoesNot()
        {
            List<eLibServiceMode> changes = new List<eLibServiceMode>();
            _controller.LibraryServiceChanged += (sender, e) => changes.Add(e.LibSrvcMode);

            string path = "no-such-guid";
            Assert.False(_controller.GetManagedTablePath(ref path));
            Assert.Equal(AvailabilityMode.NotSet, _controller.LibServiceInfo.LibraryServicePrefs.LibSvcAvailabilityMode);
            Assert.Empty(changes);

            _server.Stop();
            string urls = "unchanged";
            Assert.False(_controller.GetCatalogServiceURLs(ref urls));

            Assert.Equal("unchanged", urls);
            Assert.Equal(AvailabilityMode.FAILURE, _controller.LibServiceInfo.LibraryServicePrefs.LibSvcAvailabilityMode);
            Assert.Equal(new List<eLibServiceMode> { Module1.GetLibraryServiceInteractionMode() }, changes);
            Assert.Contains(string.Format("{0}/{1}: {2}", (int)e_mb_error.mb_e_general_error,
                (int)e_mb_error_other_resource_id.mb_strid_wfs_no_getcapabilities, _controller.LibServiceInfo.Exception.Message), DataGridHost.Errors);
        }
    }
}
