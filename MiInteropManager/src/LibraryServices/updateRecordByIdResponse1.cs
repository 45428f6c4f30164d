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
    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class updateRecordByIdResponse1
    {
        
        [MessageBodyMemberAttribute(Namespace="http://www.vendor.example/mimgr/library/v1", Order=0)]
        [XmlElementAttribute(Namespace="http://www.vendor.example/mimgr/library/v1")]
        public TeltaTro.MelsaNex.LibraryServices.UpdateRecordByIdResponse UpdateRecordByIdResponse;
        
        public updateRecordByIdResponse1()
        {
        }
        
        public updateRecordByIdResponse1(TeltaTro.MelsaNex.LibraryServices.UpdateRecordByIdResponse UpdateRecordByIdResponse)
        {
            this.UpdateRecordByIdResponse = UpdateRecordByIdResponse;
        }
    }
}
