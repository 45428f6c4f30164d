/*
 * Response holding folder entries; each array item is written as a repeated Entry element with no
 * wrapper, and a null array writes none.
 */
using System.Xml.Serialization;

namespace TeltaTro.MelsaNex.LibraryServices
{
    [XmlType(Namespace = "http://www.vendor.example/mimgr/library/v1")]
    public class ListFolderEntriesResponse : Response
    {
        [XmlElement("Entry", Order = 0)]
        public FolderEntry[] Entries { get; set; }
    }
}
