/*
 * An empty request that asks the service to list its catalogs and declares no fields.
 */
using System.Xml.Serialization;

namespace TeltaTro.MelsaNex.LibraryServices
{
    [XmlType(Namespace = "http://www.vendor.example/mimgr/library/v1")]
    public class GetCatalogsRequest : Request
    {
    }
}
