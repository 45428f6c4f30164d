using System.ServiceModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ComponentModel;
using TeltaTro.MelsaNex.LibraryServices;


namespace TeltaTro.MelsaNex.LibraryServices
{    
    [MessageContractAttribute(IsWrapped=false)]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    public class updateRecordByIdRequest1
    {
        
        [MessageBodyMemberAttribute(Namespace="http://www.vendor.example/mimgr/library/v1", Order=0)]
        [XmlElementAttribute(Namespace="http://www.vendor.example/mimgr/library/v1")]
        public TeltaTro.MelsaNex.LibraryServices.UpdateRecordByIdRequest UpdateRecordByIdRequest;
        
        public updateRecordByIdRequest1()
        {
        }
        
        public updateRecordByIdRequest1(TeltaTro.MelsaNex.LibraryServices.UpdateRecordByIdRequest UpdateRecordByIdRequest)
        {
            this.UpdateRecordByIdRequest = UpdateRecordByIdRequest;
        }
    }
}
