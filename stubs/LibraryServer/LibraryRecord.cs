// A stand-in of the maker's catalogue (library) server: one catalogue record, made from a table
// file uploaded into a library folder.
namespace LibraryServer
{
    public class LibraryRecord
    {
        public string GUID { get; set; }
        public string Folder { get; set; }
        public string Location { get; set; }
        public string Metadata { get; set; }
    }
}
