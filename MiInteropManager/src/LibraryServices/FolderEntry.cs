/*
 * A folder listing item: Name is written first, then its FolderType, and the Order values fix that
 * element sequence.
 */
using System.Xml.Serialization;

namespace TeltaTro.MelsaNex.LibraryServices
{
    [XmlType(Namespace = "http://www.vendor.example/mimgr/library/v1")]
    public class FolderEntry
    {
        [XmlElement(Order = 0)]
        public string Name { get; set; }

        [XmlElement(Order = 1)]
        public FolderType Type { get; set; }
    }
}
