/*
 * Unwrapped message contract; the GetNamedResourceRequest object is written as the body's direct
 * child, with no surrounding operation element.
 */
using System.ServiceModel;
using System.Xml.Serialization;

namespace TeltaTro.MelsaNex.LibraryServices
{
    [MessageContractAttribute(IsWrapped=false)]
    public class getNamedResourceRequest1
    {
        [MessageBodyMemberAttribute(Namespace="http://www.vendor.example/mimgr/library/v1", Order=0)]
        [XmlElementAttribute(Namespace="http://www.vendor.example/mimgr/library/v1")]
        public GetNamedResourceRequest GetNamedResourceRequest;
    }
}
