/*
 * Runs a tile server layer end to end: TileServerWriteXML describes the server in an XML file,
 * RequestTileServerInfo loads it for a geometry handle, RequestTileServer downloads tiles into the
 * layer's folder, and RemoveTileServerInfo releases the handle. A local HttpListener on a
 * background thread answers every request with its own URL path, so each tile file's content shows
 * which URL was asked for.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Xunit;

namespace MelsaNex.Tests
{
    /// <summary>
    /// A tile server layer as the host runs it: the server described, loaded and asked for tiles,
    /// which a server on a free loopback port answers with their paths.
    /// </summary>
    public unsafe class TileServerTests
    {
        private static sbyte* Text(string text)
        {
            // Copies the text into unmanaged memory as a null-terminated ANSI string, the form the
            // tileserver fields and host functions take.
            return (sbyte*)Marshal.StringToHGlobalAnsi(text);
        }

        [Fact]
        public void TilesOfADescribedServerAreFetchedIntoItsFolder()
        {
            // Port 0 lets the system choose a free loopback port; the probe is stopped so the
            // HttpListener can take it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string folder = Path.Combine(Path.GetTempPath(), "tiles-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string xml = Path.Combine(folder, "streets.xml");
            // Allocated below 4 GB so its address fits the uint handle; the layer name "streets"
            // is copied at offset 16, and the tiles land in a folder of that name.
            byte* geometry = (byte*)DataGridHost.AllocBelow4GB(32);
            Marshal.Copy(Encoding.ASCII.GetBytes("streets\0"), 0, (IntPtr)(geometry + 16), 8);
            uint fHandle = (uint)geometry;
            TileServerViewLayer layer;
            TileServerDrawTile* tiles = stackalloc TileServerDrawTile[4];
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        byte[] body = Encoding.ASCII.GetBytes(context.Request.Url.AbsolutePath);
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
                {
                }
            }) { IsBackground = true }.Start();
            try
            {
                tileserver server = new tileserver { pUrl = Text("http://127.0.0.1:" + port + "/{LEVEL}/{COL}/{ROW}.png"), pType = Text("LevelRowColumn"), Levels = 5, Columns = 256, Rows = 256 };
                Assert.True(Module1.TileServerWriteXML(Text(xml), Text(folder), &server));
                Assert.True(Module1.RequestTileServerInfo(Text(xml), Text(folder), fHandle));
                Assert.True(Module1.RequestTileServer(2, 1, 3, 2, 3, &layer, fHandle, 4, tiles));
            }
            finally
            {
                Module1.RemoveTileServerInfo(fHandle);
                listener.Close();
            }

            Assert.Equal(2, layer.TileCount);
            // The template {LEVEL}/{COL}/{ROW} gives the URL /2/2/3.png for level 2, column 2, row
            // 3, and the file is saved as level/column_row.png under the layer folder.
            Assert.Equal(Path.Combine(folder, "streets", "2", "2_3.png"), new string(tiles[1].FileName));
            Assert.Equal("/2/2/3.png", File.ReadAllText(new string(tiles[1].FileName)));
            Directory.Delete(folder, true);
        }
    }
}
