using System.ServiceModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ComponentModel;
using TeltaTro.MelsaNex.LibraryServices;


namespace TeltaTro.MelsaNex.LibraryServices
{
    [MessageContractAttribute(IsWrapped=true, WrapperName="UploadDataRequest", WrapperNamespace="http://www.vendor.example/mimgr/library/v1")]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class uploadDataRequest
    {
        
        [MessageHeaderAttribute(Namespace="http://www.vendor.example/mimgr/library/v1")]
        public string UploadDataLocation;
        
        [MessageBodyMemberAttribute(Namespace="http://www.vendor.example/mimgr/library/v1", Order=0)]
        public byte[] Data;
        
        public uploadDataRequest()
        {
        }
        
        public uploadDataRequest(string UploadDataLocation, byte[] Data)
        {
            this.UploadDataLocation = UploadDataLocation;
            this.Data = Data;
        }
    }
}
