// A stand-in of the maker's catalogue (library) server: a request it refuses, sent back as a SOAP
// fault whose detail is TeltaTroManagerException (code and message).
using System;

namespace LibraryServer
{
    public class LibraryFault : Exception
    {
        public LibraryFault(string code, string message)
            : base(message)
        {
            Code = code;
        }

        public string Code { get; private set; }
    }
}
