// A stand-in of the maker's catalogue (library) server: its start. It serves the library service
// over SOAP 1.1 on 127.0.0.1 until it is stopped.
// usage: LibraryServer <port> [--folder /path]... [--readonly-folder /path]... [--catalog url]... [--store dir]
using System;
using System.IO;
using System.Threading;

namespace LibraryServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length == 0 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: LibraryServer <port> [--folder /path]... [--readonly-folder /path]... [--catalog url]... [--store dir]");
                return 1;
            }
            string store = Path.Combine(Path.GetTempPath(), "LibraryServer-" + port);
            Library library = new Library(store);
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--folder":
                        library.AddFolder(args[i + 1], false);
                        break;
                    case "--readonly-folder":
                        library.AddFolder(args[i + 1], true);
                        break;
                    case "--catalog":
                        library.Catalogs.Add(args[i + 1]);
                        break;
                    case "--store":
                        library.Store = args[i + 1];
                        break;
                }
            }
            CatalogServer server = new CatalogServer(library, port);
            server.Start();
            Console.WriteLine("Library service stand-in at " + server.Url + " (files in " + library.Store + ")");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
