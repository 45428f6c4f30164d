// A stand-in of a WFS service: its start. It serves the features of a file on 127.0.0.1 until it is
// stopped.
// usage: WfsServer <port> <features file>
using System;
using System.IO;
using System.Threading;

namespace WfsServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 2 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: WfsServer <port> <features file>");
                return 1;
            }
            FeatureServer server = new FeatureServer(File.ReadAllLines(args[1]), port);
            server.Start();
            Console.WriteLine("WFS stand-in at " + server.Url);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
