// A stand-in of the Bing Maps Locations service: its start. It serves the places of a file on
// 127.0.0.1 until it is stopped.
// usage: BingMaps <port> <places file>
using System;
using System.IO;
using System.Threading;

namespace BingMaps
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 2 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: BingMaps <port> <places file>");
                return 1;
            }
            LocationServer server = new LocationServer(File.ReadAllLines(args[1]), port);
            server.Start();
            Console.WriteLine("Bing Maps Locations stand-in at " + server.Url + "REST/v1/Locations");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
