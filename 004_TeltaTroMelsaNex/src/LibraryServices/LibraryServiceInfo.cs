using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace TeltaTro.MelsaNex.LibraryServices
{
    public enum AvailabilityMode
    {
        UNKNOWN,
        AVAILABLE,
        UNAVAILABLE
    }

    [GeneratedCode("svcutil", "4.0.30319.1")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace = "http://www.library-vendor.example/mimgr/library/v1")]
    public enum FolderType
    {
        FileHarvestRequest,
        RDBHarvestRequest,
        SubFolder
    }
}
