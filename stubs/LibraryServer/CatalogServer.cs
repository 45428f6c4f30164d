// A stand-in of the maker's catalogue (library) server: the SOAP 1.1 endpoint. It reads the
// unwrapped request element of the body (and the UploadDataLocation header of an upload), answers
// from the Library, and turns a refused request into a fault with a TeltaTroManagerException detail.
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace LibraryServer
{
    public class CatalogServer
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Ns = "http://www.vendor.example/mimgr/library/v1";
        private readonly Library _library;
        private readonly HttpListener _listener = new HttpListener();

        public CatalogServer(Library library, int port)
        {
            _library = library;
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
        }

        public string Url { get; private set; }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            XElement reply;
            try
            {
                XElement envelope = XElement.Load(context.Request.InputStream);
                XElement request = envelope.Element(Soap + "Body").Elements().First();
                reply = new XElement(Soap + "Body", Answer(request, envelope.Element(Soap + "Header")));
                context.Response.StatusCode = 200;
            }
            catch (Exception ex)
            {
                LibraryFault fault = ex as LibraryFault;
                reply = new XElement(Soap + "Body", new XElement(Soap + "Fault",
                    new XElement("faultcode", fault != null ? "s:Server" : "s:Client"),
                    new XElement("faultstring", ex.Message),
                    fault == null ? null : new XElement("detail", new XElement(Ns + "TeltaTroManagerException",
                        new XElement(Ns + "Code", fault.Code), new XElement(Ns + "Message", fault.Message)))));
                context.Response.StatusCode = 500;
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            using (XmlWriter writer = XmlWriter.Create(context.Response.OutputStream))
            {
                new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), reply).Save(writer);
            }
            context.Response.Close();
        }

        private XElement Answer(XElement request, XElement header)
        {
            string guid = (string)request.Element(Ns + "GUID");
            string path = (string)request.Element(Ns + "Path");
            if (request.Name.Namespace != Ns)
            {
                throw new InvalidOperationException("The service has no operation for " + request.Name + ".");
            }
            switch (request.Name.LocalName)
            {
                case "GetCapabilitiesRequest":
                    return Reply("GetCapabilitiesResponse");
                case "ListFolderEntriesRequest":
                    return Reply("ListFolderEntriesResponse", _library.ListFolders(path).Select(name =>
                        new XElement(Ns + "Entry", new XElement(Ns + "Name", name), new XElement(Ns + "Type", "SubFolder"))));
                case "IsDataSourceLocationReadOnlyRequest":
                    return Reply("IsDataSourceLocationReadOnlyResponse", new XElement(Ns + "ReadOnly", _library.IsReadOnly(path)));
                case "UploadDataRequest":
                    int[] counts = _library.Upload((string)header.Element(Ns + "UploadDataLocation"), Convert.FromBase64String((string)request.Element(Ns + "Data")));
                    return Reply("UploadDataResponse", new XElement(Ns + "Status", true), new XElement(Ns + "InsertedRecords", counts[0]),
                        new XElement(Ns + "UpdatedRecords", counts[1]), new XElement(Ns + "SkippedRecords", counts[2]));
                case "GetRecordRequest":
                    LibraryRecord record = _library.GetRecord(guid);
                    return Reply("GetRecordResponse", new XElement(Ns + "Record", new XElement(Ns + "GUID", record.GUID), new XElement(Ns + "Metadata", record.Metadata)));
                case "UpdateRecordRequest":
                    XElement sent = request.Element(Ns + "Record");
                    _library.UpdateRecord((string)sent.Element(Ns + "GUID"), (string)sent.Element(Ns + "Metadata"));
                    return Reply("UpdateRecordResponse", new XElement(Ns + "Status", true));
                case "UpdateRecordByIdRequest":
                    _library.UpdateRecordById(guid);
                    return Reply("UpdateRecordByIdResponse", new XElement(Ns + "Status", true));
                case "CanEditMetadataRequest":
                    return Reply("CanEditMetadataResponse", new XElement(Ns + "CanEdit", _library.CanEdit(guid)));
                case "GetCatalogsRequest":
                    return Reply("GetCatalogsResponse", _library.Catalogs.Select(url => new XElement(Ns + "Catalog", new XElement(Ns + "URL", url))));
                case "GetNamedResourceByIdRequest":
                    return Reply("GetNamedResourceResponse", new XElement(Ns + "Location", _library.GetRecord(guid).Location));
                case "IsManagedRequest":
                    return Reply("IsManagedResponse", new XElement(Ns + "Managed", _library.IsManaged(path)));
                case "IsHarvestedFileRequest":
                    return Reply("IsHarvestedFileResponse", new XElement(Ns + "Harvested", _library.IsHarvested(path)));
                default:
                    throw new InvalidOperationException("The service has no operation for " + request.Name + ".");
            }
        }

        private static XElement Reply(string name, params object[] content)
        {
            return new XElement(Ns + name, content);
        }
    }
}
