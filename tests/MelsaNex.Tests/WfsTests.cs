/*
 * Tests WfsCommunicate's Post and Get and the host's SendRequest against a FeatureServer. The
 * constructor starts the server on a free loopback port with three features, two of type app:towns
 * and one of app:roads; Dispose stops it and deletes the temp folder. xUnit builds a new instance
 * per test, so each test gets its own server and folder. Responses are checked by reading the fid
 * of each GML featureMember.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using TeltaTro.MelsaNex.MiWFS;
using WfsServer;
using Xunit;

namespace MelsaNex.Tests
{
    /// <summary>
    /// The WFS client's exchanges (WfsCommunicate) with the WFS service stand-in, started on a free
    /// loopback port.
    /// </summary>
    public class WfsTests : IDisposable
    {
        private readonly FeatureServer _server;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "wfs-" + Guid.NewGuid().ToString("N"));

        public WfsTests()
        {
            _server = new FeatureServer(new[] { "app:towns;t1;10.5;20.25;Springfield", "app:towns;t2;11;21;Shelbyville", "app:roads;r1;0;0;Main" }, FreePort());
            _server.Start();
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            _server.Stop();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void PostSendsTheRequestFileAndDeletesItUnlessKept()
        {
            string request = Path.Combine(_folder, "request.xml");
            string response = Path.Combine(_folder, "response.gml");
            File.WriteAllText(request, "<wfs:GetFeature xmlns:wfs=\"http://www.opengis.net/wfs\" xmlns:ogc=\"http://www.opengis.net/ogc\" service=\"WFS\" version=\"1.0.0\">"
                + "<wfs:Query typeName=\"app:towns\"><ogc:Filter><ogc:FeatureId fid=\"t2\" /></ogc:Filter></wfs:Query></wfs:GetFeature>");
            // For Post the service URL is passed as the second constructor argument; the Get calls
            // below pass it first with null second.
            WfsCommunicate communicate = new WfsCommunicate(null, _server.Url, IntPtr.Zero, 0, 0);

            // The filter asks for fid t2 only; true keeps the request file, and false at the next
            // call deletes it.
            communicate.Post(request, response, true);
            Assert.Equal(new[] { "t2" }, FeatureIds(response));
            Assert.True(File.Exists(request));

            communicate.Post(request, response, false);
            Assert.False(File.Exists(request));
        }

        [Fact]
        public void AServiceThatCantBeReachedThrowsACommunicationError()
        {
            string response = Path.Combine(_folder, "none.xml");

            // Both an unreachable port and a string that is no URL surface as
            // WfsCommunicateException.
            Assert.Throws<WfsCommunicate.WfsCommunicateException>(
                () => new WfsCommunicate("http://127.0.0.1:" + FreePort() + "/wfs?REQUEST=GetFeature", null, IntPtr.Zero, 5, 5).Get(response));
            Assert.Throws<WfsCommunicate.WfsCommunicateException>(() => new WfsCommunicate("not a url", null, IntPtr.Zero, 0, 0).Get(response));
        }

        /// <summary>
        /// The host's GetFeature request: the features land in the response file; the service's
        /// exception report becomes the host's error, with the request's URL.
        /// </summary>
        [Fact]
        public unsafe void HostsRequestWritesTheResponseOrSetsTheServicesReportAsTheError()
        {
            WebTimeouts timeouts = new WebTimeouts { receive = 30, connect = 30, send = 30 };
            string response = Path.Combine(_folder, "host.gml");
            string rivers = _server.Url + "?service=wfs&request=GetFeature&typeName=app:rivers";
            // Errors is cleared so Assert.Single sees only this test's error.
            DataGridHost.Errors.Clear();
            // fixed pins each string and hands its characters over as char*, the form the host
            // function takes.
            fixed (char* towns = _server.Url + "?SERVICE=WFS&REQUEST=GetFeature&TYPENAME=app:towns", unknown = rivers,
                file = response, errorFile = Path.Combine(_folder, "error.xml"))
            {
                // The towns request yields t1 and t2; the roads feature r1 is left out by its type
                // name.
                Assert.True(Module1.SendRequest_url_timeouts_response_file_post_file(null, towns, &timeouts, file, null));
                // app:rivers is unknown to the server, so the call returns false and records the
                // service's exception report as an error ending with the warning code, the report
                // text and the request URL.
                Assert.False(Module1.SendRequest_url_timeouts_response_file_post_file(null, unknown, &timeouts, errorFile, null));
            }

            Assert.Equal(new[] { "t1", "t2" }, FeatureIds(response));
            Assert.EndsWith("/" + (int)MIWARNING.MIW_WFS_QUEERY_EXCEPTION_REPORT + ": Unknown feature type app:rivers. " + rivers, Assert.Single(DataGridHost.Errors));
        }

        private static string[] FeatureIds(string file)
        {
            XmlDocument document = new XmlDocument();
            document.Load(file);
            // Each featureMember's first child is taken as the feature element, and its fid
            // attribute is read.
            return document.GetElementsByTagName("featureMember", "http://www.opengis.net/gml").Cast<XmlElement>()
                .Select(member => ((XmlElement)member.FirstChild).GetAttribute("fid")).ToArray();
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
