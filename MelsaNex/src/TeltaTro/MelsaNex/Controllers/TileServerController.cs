using System;
using System.Collections.Generic;
using TeltaTro.MelsaNex.Interop;
using TeltaTro.MelsaNex.MiGeometry;
using TeltaTro.MelsaNex.MiTileServer;

namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// Serves the host's tile server layers: the tiles of a view and their attribution.
    /// </summary>
    public class TileServerController
    {
        /// <summary>
        /// The tile servers of the host's tile server tables, by the table's geometry handle.
        /// </summary>
        public static Dictionary<uint, TileServerController> _tileServerCollection = new Dictionary<uint, TileServerController>();

        private readonly ITileServerInfo _tileServerInfo;

        public TileServerController(ITileServerInfo tileServerInfo)
        {
            _tileServerInfo = tileServerInfo;
        }

        public static Uri CreateUri(string url)
        {
            return new Uri(url, UriKind.Absolute);
        }

        public unsafe string GetAttributionText(int level, DRECT* mbr)
        {
            return _tileServerInfo.GetAttributionText(level, new DRect(mbr->x1, mbr->y1, mbr->x2, mbr->y2));
        }

        public string GetAttributionLogoFile()
        {
            return _tileServerInfo.AttributionLogoFile;
        }

        /// <summary>
        /// Fetches the tiles of level from column minX, row minY to column maxX, row maxY, at most
        /// maxTiles of them, into pTileServerDrawTiles, their count into the view layer. A tile
        /// that can't be had fails the request (setting the error) unless the server ignores
        /// exceptions, when it is left out.
        /// </summary>
        public unsafe bool RequestTiles(int level, int minX, int minY, int maxX, int maxY, TileServerViewLayer* pTSViewLayer, int maxTiles, TileServerDrawTile* pTileServerDrawTiles)
        {
            int count = 0;
            for (int row = minY; row <= maxY; row++)
            {
                for (int column = minX; column <= maxX && count < maxTiles; column++)
                {
                    string file;
                    try
                    {
                        file = _tileServerInfo.GetTile(level, column, row);
                    }
                    catch (Exception e)
                    {
                        if (_tileServerInfo.IgnoreExceptions)
                        {
                            continue;
                        }
                        InteropUtility.SetMIMBError(4, 1782, e.Message, null);
                        pTSViewLayer->TileCount = count;
                        return false;
                    }
                    TileServerDrawTile* tile = pTileServerDrawTiles + count++;
                    tile->Level = level;
                    tile->Column = column;
                    tile->Row = row;
                    InteropUtility.StringToChar(file, tile->FileName, 260);
                }
            }
            pTSViewLayer->TileCount = count;
            return true;
        }
    }
}
