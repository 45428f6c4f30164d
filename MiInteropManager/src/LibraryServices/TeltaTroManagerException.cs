using System.Runtime.Serialization;

namespace TeltaTro.MelsaNex.LibraryServices
{
    /// <summary>
    /// The detail of the service's faults. Faults are read with the data contract serializer.
    /// </summary>
    [DataContract(Namespace = "http://www.vendor.example/mimgr/library/v1")]
    public class TeltaTroManagerException
    {
        [DataMember(Order = 0)]
        public string Code { get; set; }

        [DataMember(Order = 1)]
        public string Message { get; set; }
    }
}
