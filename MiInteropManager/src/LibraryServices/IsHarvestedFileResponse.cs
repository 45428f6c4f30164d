/*
 * A reply whose Harvested flag answers the harvested-file question for the Path that was sent.
 */
using System.Xml.Serialization;

namespace TeltaTro.MelsaNex.LibraryServices
{
    [XmlType(Namespace = "http://www.vendor.example/mimgr/library/v1")]
    public class IsHarvestedFileResponse : Response
    {
        [XmlElement(Order = 0)]
        public bool Harvested { get; set; }
    }
}
