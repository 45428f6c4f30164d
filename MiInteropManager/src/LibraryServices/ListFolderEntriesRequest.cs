/*
 * XML-serializable request carrying one path string, written as the first child element.
 */
using System.Xml.Serialization;

namespace TeltaTro.MelsaNex.LibraryServices
{
    [XmlType(Namespace = "http://www.vendor.example/mimgr/library/v1")]
    public class ListFolderEntriesRequest : Request
    {
        [XmlElement(Order = 0)]
        public string Path { get; set; }
    }
}
