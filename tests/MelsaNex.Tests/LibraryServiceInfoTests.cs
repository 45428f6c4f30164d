/*
 * Runs LibraryServiceInfo against a local catalog server on a loopback port, backed by a Library
 * in a fresh temp folder with a writable /Data/Roads, a read-only /Archive and one catalog URL.
 * The constructor and Dispose run around every test, so each test starts from an empty library and
 * its own server. Uploads go through BeginUploadData and EndUploadData, the test waiting on an
 * event for the callback; failures are read back from the Exception property and the OnException
 * callback.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using LibraryServer;
using TeltaTro.MelsaNex.LibraryServices;
using Xunit;
using Record = TeltaTro.MelsaNex.LibraryServices.Record;

namespace MelsaNex.Tests
{
    /// <summary>
    /// LibraryServiceInfo against the library server stand-in, started on a free loopback port.
    /// </summary>
    public class LibraryServiceInfoTests : IDisposable
    {
        /// <summary>
        /// The Guid gives each test its own folder, which Dispose deletes with everything in it.
        /// </summary>
        private readonly string _temp = Path.Combine(Path.GetTempPath(), "LibraryServiceInfoTests-" + Guid.NewGuid());
        private readonly Library _library;
        private readonly CatalogServer _server;
        private readonly LibraryServiceInfo _info = new LibraryServiceInfo();

        public LibraryServiceInfoTests()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Directory.CreateDirectory(_temp);
            _library = new Library(Path.Combine(_temp, "store"));
            _library.AddFolder("/Data/Roads", false);
            // The second argument marks the folder read-only, as the read-only test expects of
            // /Archive.
            _library.AddFolder("/Archive", true);
            _library.Catalogs.Add("http://127.0.0.1:" + port + "/csw");
            _server = new CatalogServer(_library, port);
            _server.Start();
            _info.DefLibServiceURL = _server.Url + "library";
        }

        public void Dispose()
        {
            _server.Stop();
            Directory.Delete(_temp, true);
        }

        [Fact]
        public void ValidateLibURL_AcceptsHttpAddressesOnly()
        {
            string message = string.Empty;
            // A good URL leaves message as it was; each rejected one puts the URL, in quotes, into
            // message.
            Assert.True(_info.ValidateLibURL("https://library.example/service", ref message));
            Assert.Equal(string.Empty, message);
            foreach (string url in new[] { "ftp://library.example/service", "library/service", "" })
            {
                Assert.False(_info.ValidateLibURL(url, ref message));
                Assert.Contains("\"" + url + "\"", message);
            }
        }

        [Fact]
        public void CheckGetCapabilities_AndCatalogURLs_ComeFromTheService()
        {
            Assert.True(_info.CheckGetCapabilities());
            ObservableCollection<string> urls = new ObservableCollection<string>();
            Assert.True(_info.GetCatalogURLS(urls));
            Assert.Equal(_library.Catalogs, urls);
            Assert.Null(_info.Exception);
        }

        [Fact]
        public void UploadData_LandsInTheChosenFolder()
        {
            LibraryRecord record = Upload("/Data/Roads");

            // The record's location keeps the table's file name, and the .dat file from the zip
            // sits beside it.
            Assert.Equal("roads.tab", Path.GetFileName(record.Location));
            Assert.Equal("dbf", File.ReadAllText(Path.ChangeExtension(record.Location, ".dat")));
            Assert.Equal(new[] { "Roads" }, _info.ListFolderEntries("/Data").Select(e => e.Name));
            Assert.Equal(FolderType.SubFolder, _info.ListFolderEntries("/Data")[0].Type);
        }

        [Fact]
        public void ManagedRecord_PathEditRightAndUpdates()
        {
            string guid = Upload("/Data/Roads").GUID;

            string path = guid;
            // GetManagedResPath takes the record's GUID in path and, on success, replaces it with
            // the record's location.
            Assert.True(_info.GetManagedResPath(ref path));
            Assert.Equal(_library.GetRecord(guid).Location, path);
            Assert.True(_info.CanEditMetadata(guid));
            Record record = _info.GetRecord(guid);
            Assert.Contains("<title>roads</title>", record.Metadata);
            record.Metadata = "<metadata><title>Main roads</title></metadata>";
            Assert.True(_info.UpdateRecord(record));
            Assert.Equal(record.Metadata, _library.GetRecord(guid).Metadata);

            // UpdateRecordById is expected to bring back the "roads" title that UpdateRecord
            // replaced.
            Assert.True(_info.UpdateRecordById(guid));
            Assert.Contains("<title>roads</title>", _library.GetRecord(guid).Metadata);
        }

        [Fact]
        public void UnknownRecord_FailsWithTheServicesFault()
        {
            string path = "no-such-guid";
            // On failure path keeps the value passed in, and each failing call leaves the
            // service's fault in Exception: a FaultException whose detail has Code "NotFound" and
            // the id in its message.
            Assert.False(_info.GetManagedResPath(ref path));
            Assert.Equal("no-such-guid", path);
            Assert.False(_info.CanEditMetadata(path));
            Assert.False(_info.UpdateRecordById(path));
            FaultException<TeltaTroManagerException> fault = Assert.IsType<FaultException<TeltaTroManagerException>>(_info.Exception);
            Assert.Equal("NotFound", fault.Detail.Code);
            Assert.Contains("no-such-guid", fault.Detail.Message);
        }

        [Fact]
        public void IsUploadLocationReadOnly_TrueForReadOnlyAndUnknownFolders()
        {
            Assert.False(_info.IsUploadLocationReadOnly("/Data/Roads"));
            Assert.True(_info.IsUploadLocationReadOnly("/Archive"));
            Assert.Null(_info.Exception);
            // A folder the service doesn't know counts as read-only and leaves its fault in
            // Exception, while the known folders leave Exception null.
            Assert.True(_info.IsUploadLocationReadOnly("/Missing"));
            Assert.IsType<FaultException<TeltaTroManagerException>>(_info.Exception);
        }

        [Fact]
        public void ServerDown_RecordsTheErrorAndCallsBack()
        {
            Exception reported = null;
            _info.OnException += ex => reported = ex;
            // With the server stopped, the synchronous call fails and the same exception object
            // goes both to Exception and to OnException.
            _server.Stop();

            Assert.False(_info.CheckGetCapabilities());
            Assert.NotNull(_info.Exception);
            Assert.Same(_info.Exception, reported);

            reported = null;
            object state = new object();
            object stateSeen = null;
            bool uploaded = true;
            ManualResetEventSlim done = new ManualResetEventSlim();
            // The async path reports the same way: the callback still runs, AsyncState is the
            // state passed in, and EndUploadData returns false instead of throwing.
            _info.BeginUploadData(Zip(), "/Data/Roads", result => { stateSeen = result.AsyncState; uploaded = _info.EndUploadData(result); done.Set(); }, state);
            // The wait is bounded at 30 seconds, so a callback that never comes fails the test
            // instead of hanging it.
            Assert.True(done.Wait(30000));
            Assert.False(uploaded);
            Assert.Same(state, stateSeen);
            Assert.NotNull(reported);
            Assert.Same(reported, _info.Exception);
        }

        /// <summary>
        /// Uploads a table (roads.tab with its roads.dat) and returns the record it made.
        /// </summary>
        private LibraryRecord Upload(string folder)
        {
            bool uploaded = false;
            ManualResetEventSlim done = new ManualResetEventSlim();
            _info.BeginUploadData(Zip(), folder, result => { uploaded = _info.EndUploadData(result); done.Set(); }, null);
            Assert.True(done.Wait(30000));
            Assert.True(uploaded, _info.Exception?.ToString());
            // Assert.Single also checks that the upload made exactly one record in this test's
            // empty library.
            return Assert.Single(_library.Records);
        }

        private string Zip()
        {
            string table = Path.Combine(_temp, "roads");
            Directory.CreateDirectory(table);
            File.WriteAllText(Path.Combine(table, "roads.tab"), "!table");
            File.WriteAllText(Path.Combine(table, "roads.dat"), "dbf");
            // The files are rewritten on every call but the zip is made only once per test
            // instance and reused; CreateFromDirectory puts roads.tab and roads.dat at the
            // archive's root.
            string zip = table + ".zip";
            if (!File.Exists(zip))
            {
                ZipFile.CreateFromDirectory(table, zip);
            }
            return zip;
        }
    }
}
