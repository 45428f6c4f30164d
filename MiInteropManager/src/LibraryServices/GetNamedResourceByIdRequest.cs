/*
 * Looks up a named resource by its GUID instead of by name and is answered with
 * GetNamedResourceResponse.
 */
using System.Xml.Serialization;

namespace TeltaTro.MelsaNex.LibraryServices
{
    [XmlType(Namespace = "http://www.vendor.example/mimgr/library/v1")]
    public class GetNamedResourceByIdRequest : Request
    {
        [XmlElement(Order = 0)]
        public string GUID { get; set; }
    }
}
