/*
 * Asks for a named resource by Name, and the reply's Location field carries the result.
 */
using System.Xml.Serialization;

namespace TeltaTro.MelsaNex.LibraryServices
{
    [XmlType(Namespace = "http://www.vendor.example/mimgr/library/v1")]
    public class GetNamedResourceRequest : Request
    {
        [XmlElement(Order = 0)]
        public string Name { get; set; }
    }
}
