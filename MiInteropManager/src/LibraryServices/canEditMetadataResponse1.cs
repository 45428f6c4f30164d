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
    public class canEditMetadataResponse1
    {
        
        [MessageBodyMemberAttribute(Namespace="http://www.vendor.example/mimgr/library/v1", Order=0)]
        [XmlElementAttribute(Namespace="http://www.vendor.example/mimgr/library/v1")]
        public TeltaTro.MelsaNex.LibraryServices.CanEditMetadataResponse CanEditMetadataResponse;
        
        public canEditMetadataResponse1()
        {
        }
        
        public canEditMetadataResponse1(TeltaTro.MelsaNex.LibraryServices.CanEditMetadataResponse CanEditMetadataResponse)
        {
            this.CanEditMetadataResponse = CanEditMetadataResponse;
        }
    }
}
