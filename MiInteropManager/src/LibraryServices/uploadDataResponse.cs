using System.ServiceModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ComponentModel;
using TeltaTro.MelsaNex.LibraryServices;


namespace TeltaTro.MelsaNex.LibraryServices
{
    [MessageContractAttribute(IsWrapped=true, WrapperName="UploadDataResponse", WrapperNamespace="http://www.vendor.example/mimgr/library/v1")]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class uploadDataResponse
    {
        
        [MessageBodyMemberAttribute(Namespace="http://www.vendor.example/mimgr/library/v1", Order=0)]
        public bool Status;
        
        [MessageBodyMemberAttribute(Namespace="http://www.vendor.example/mimgr/library/v1", Order=1)]
        public int InsertedRecords;
        
        [MessageBodyMemberAttribute(Namespace="http://www.vendor.example/mimgr/library/v1", Order=2)]
        public int UpdatedRecords;
        
        [MessageBodyMemberAttribute(Namespace="http://www.vendor.example/mimgr/library/v1", Order=3)]
        public int SkippedRecords;
        
        public uploadDataResponse()
        {
        }
        
        public uploadDataResponse(bool Status, int InsertedRecords, int UpdatedRecords, int SkippedRecords)
        {
            this.Status = Status;
            this.InsertedRecords = InsertedRecords;
            this.UpdatedRecords = UpdatedRecords;
            this.SkippedRecords = SkippedRecords;
        }


    }
}
