using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace TeltaTro.MelsaNex.LibraryServices
{
    /// <summary>
    /// Whether the service answered. The dialogs use the upper-case names, the controllers the
    /// others: NotSet is UNKNOWN, AllGood AVAILABLE, Off (a failed check) and FAILURE (a failed
    /// call) UNAVAILABLE; Never turns the service off.
    /// </summary>
    public enum AvailabilityMode
    {
        UNKNOWN,
        AVAILABLE,
        UNAVAILABLE,
        Never,
        NotSet = UNKNOWN,
        AllGood = AVAILABLE,
        Off = UNAVAILABLE,
        FAILURE = UNAVAILABLE
    }

    [GeneratedCode("svcutil", "4.0.30319.1")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace = "http://www.vendor.example/mimgr/library/v1")]
    public enum FolderType
    {
        FileHarvestRequest,
        RDBHarvestRequest,
        SubFolder
    }

    /// <summary>
    /// The program's access to the library service. Each call builds a client on the URL and
    /// timeouts of the preferences; a failed call keeps its exception in Exception, reports it to
    /// the OnException handlers and returns false (or null).
    /// </summary>
    public class LibraryServiceInfo
    {
        private LibraryServicePrefs _libraryServicePrefs = new LibraryServicePrefs();
        private Exception _exception;

        public event callback_OnException OnException;

        public LibraryServicePrefs LibraryServicePrefs
        {
            get { return _libraryServicePrefs; }
        }

        public string DefLibServiceURL
        {
            get { return _libraryServicePrefs.LibSvcDefaultURL; }
            set { _libraryServicePrefs.LibSvcDefaultURL = value; }
        }

        /// <summary>
        /// The failure of the last call, null when it succeeded.
        /// </summary>
        public Exception Exception
        {
            get { return _exception; }
        }

        public bool ValidateLibURL(string url, ref string errorMessage)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                return true;
            }
            errorMessage = string.Format("\"{0}\" is not a valid http or https address.", url);
            return false;
        }

        public bool CheckGetCapabilities()
        {
            return Call(_libraryServicePrefs.LibSvcGetCapabilitiesTimeOut, client => client.getCapabilities(new GetCapabilitiesRequest()) != null);
        }

        public bool GetCatalogURLS(ObservableCollection<string> urls)
        {
            Catalog[] catalogs = Call(_libraryServicePrefs.LibSvcRequestTimeOut, client => client.getCatalogs(new GetCatalogsRequest()).Catalogs ?? new Catalog[0]);
            if (catalogs == null)
            {
                return false;
            }
            foreach (Catalog catalog in catalogs)
            {
                urls.Add(catalog.URL);
            }
            return true;
        }

        /// <summary>
        /// Turns a managed resource's GUID into its location.
        /// </summary>
        public bool GetManagedResPath(ref string resource)
        {
            GetNamedResourceByIdRequest request = new GetNamedResourceByIdRequest { GUID = resource };
            string location = Call(_libraryServicePrefs.LibSvcRequestTimeOut, client => client.getNamedResourceById(request).Location);
            if (location == null)
            {
                return false;
            }
            resource = location;
            return true;
        }

        public FolderEntry[] ListFolderEntries(string path)
        {
            return Call(_libraryServicePrefs.LibSvcRequestTimeOut, client => client.listFolderEntries(new ListFolderEntriesRequest { Path = path }).Entries ?? new FolderEntry[0]);
        }

        public Record GetRecord(string guid)
        {
            return Call(_libraryServicePrefs.LibSvcRequestTimeOut, client => client.getRecord(new GetRecordRequest { GUID = guid }).Record);
        }

        public bool UpdateRecord(Record record)
        {
            return Call(_libraryServicePrefs.LibSvcRequestTimeOut, client => client.updateRecord(new UpdateRecordRequest { Record = record }).Status);
        }

        public bool UpdateRecordById(string guid)
        {
            return Call(_libraryServicePrefs.LibSvcRequestTimeOut, client => client.updateRecordById(new UpdateRecordByIdRequest { GUID = guid }).Status);
        }

        public bool EndUpdateRecordById(IAsyncResult result)
        {
            return EndCall(result);
        }

        public bool CanEditMetadata(string guid)
        {
            return Call(_libraryServicePrefs.LibSvcRequestTimeOut, client => client.canEditMetadata(new CanEditMetadataRequest { GUID = guid }).CanEdit);
        }

        /// <summary>
        /// True also when the service could not be asked.
        /// </summary>
        public bool IsUploadLocationReadOnly(string path)
        {
            return Call(_libraryServicePrefs.LibSvcRequestTimeOut, client => (bool?)client.isDataSourceLocationReadOnly(new IsDataSourceLocationReadOnlyRequest { Path = path }).ReadOnly) != false;
        }

        /// <summary>
        /// Sends the zip file into the library folder; the callback gets the result through
        /// EndUploadData.
        /// </summary>
        public IAsyncResult BeginUploadData(string zipPath, string folder, AsyncCallback callback, object state)
        {
            byte[] data = File.ReadAllBytes(zipPath);
            return BeginCall((client, cb, st) => client.BeginuploadData(folder, data, cb, st), (client, result) =>
            {
                int inserted, updated, skipped;
                return client.EnduploadData(result, out inserted, out updated, out skipped);
            }, callback, state);
        }

        public bool EndUploadData(IAsyncResult result)
        {
            return EndCall(result);
        }

        private LibraryServiceInterfaceClient CreateClient(int timeOut)
        {
            BasicHttpBinding binding = new BasicHttpBinding(DefLibServiceURL.StartsWith(Uri.UriSchemeHttps + ":", StringComparison.OrdinalIgnoreCase) ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
            binding.OpenTimeout = TimeSpan.FromMilliseconds(_libraryServicePrefs.LibSvcAuthenticationTimeOut);
            binding.SendTimeout = TimeSpan.FromMilliseconds(timeOut);
            binding.ReceiveTimeout = TimeSpan.FromMilliseconds(timeOut);
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            return new LibraryServiceInterfaceClient(binding, new EndpointAddress(DefLibServiceURL));
        }

        private T Call<T>(int timeOut, Func<LibraryServiceInterfaceClient, T> call)
        {
            _exception = null;
            LibraryServiceInterfaceClient client = null;
            try
            {
                client = CreateClient(timeOut);
                T result = call(client);
                client.Close();
                return result;
            }
            catch (Exception ex)
            {
                if (client != null)
                {
                    client.Abort();
                }
                ReportException(ex);
                return default(T);
            }
        }

        /// <summary>
        /// The returned task is the IAsyncResult handed to the callback; its AsyncState is state.
        /// </summary>
        private IAsyncResult BeginCall(Func<LibraryServiceInterfaceClient, AsyncCallback, object, IAsyncResult> begin,
            Func<LibraryServiceInterfaceClient, IAsyncResult, bool> end, AsyncCallback callback, object state)
        {
            _exception = null;
            LibraryServiceInterfaceClient client = CreateClient(_libraryServicePrefs.LibSvcRequestTimeOut);
            Task<bool> task = Task<bool>.Factory.FromAsync((cb, st) => begin(client, cb, st), result =>
            {
                try
                {
                    bool status = end(client, result);
                    client.Close();
                    return status;
                }
                catch
                {
                    client.Abort();
                    throw;
                }
            }, state);
            task.ContinueWith(t => callback(t));
            return task;
        }

        private bool EndCall(IAsyncResult result)
        {
            try
            {
                return ((Task<bool>)result).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                ReportException(ex);
                return false;
            }
        }

        private void ReportException(Exception ex)
        {
            _exception = ex;
            callback_OnException handler = OnException;
            if (handler != null)
            {
                handler(ex);
            }
        }
    }
}
