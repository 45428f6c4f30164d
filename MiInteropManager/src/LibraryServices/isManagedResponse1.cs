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
    public class isManagedResponse1
    {
        
        [MessageBodyMemberAttribute(Namespace="http://www.vendor.example/mimgr/library/v1", Order=0)]
        [XmlElementAttribute(Namespace="http://www.vendor.example/mimgr/library/v1")]
        public TeltaTro.MelsaNex.LibraryServices.IsManagedResponse IsManagedResponse;
        
        public isManagedResponse1()
        {
        }
        
        public isManagedResponse1(TeltaTro.MelsaNex.LibraryServices.IsManagedResponse IsManagedResponse)
        {
            this.IsManagedResponse = IsManagedResponse;
        }
    }
}
