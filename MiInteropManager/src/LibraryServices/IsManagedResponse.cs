/*
 * A reply whose Managed flag answers whether the Path that was sent is managed by the service.
 */
using System.Xml.Serialization;

namespace TeltaTro.MelsaNex.LibraryServices
{
    [XmlType(Namespace = "http://www.vendor.example/mimgr/library/v1")]
    public class IsManagedResponse : Response
    {
        [XmlElement(Order = 0)]
        public bool Managed { get; set; }
    }
}
