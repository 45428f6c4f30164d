using TeltaTro.MelsaNex.MiGeometry;

namespace TeltaTro.MelsaNex.MiTileServer
{
    /// <summary>
    /// A tile server: how its tile URLs are made, its levels, tiles and attribution.
    /// </summary>
    public interface ITileServerInfo
    {
        string TileServerType { get; set; }

        /// <summary>
        /// The URL template of a tile.
        /// </summary>
        string TileServerUrl { get; set; }

        int MinLevel { get; set; }

        int MaxLevel { get; set; }

        Size TileSize { get; set; }

        /// <summary>
        /// The number the server gives the first column and row.
        /// </summary>
        int StartTileNum { get; set; }

        /// <summary>
        /// The corner the server counts rows from: "NW" (the default) or "SW".
        /// </summary>
        string Origin { get; set; }

        /// <summary>
        /// Seconds to wait for the server's answer (0: the default).
        /// </summary>
        int RequestTimeout { get; set; }

        /// <summary>
        /// Seconds to wait while reading a tile (0: the default).
        /// </summary>
        int ReadTimeout { get; set; }

        /// <summary>
        /// Whether a tile that can't be had is left out rather than failing the request.
        /// </summary>
        bool IgnoreExceptions { get; set; }

        string AttributionFont { get; set; }

        string AttributionLogoFile { get; }

        /// <summary>
        /// The tile that tells whether the server answers.
        /// </summary>
        int TestLevel { get; }

        int TestColumn { get; }

        int TestRow { get; }

        /// <summary>
        /// Attribution text for the levels minLevel to maxLevel within rect (an empty rect: everywhere).
        /// </summary>
        void SetAttributionText(string text, int minLevel, int maxLevel, DRect rect);

        /// <summary>
        /// The attribution texts that apply at level within mbr, one a line; null when none does.
        /// </summary>
        string GetAttributionText(int level, DRect mbr);

        /// <summary>
        /// The URL of a tile; column and row count from 0 at the north-west corner.
        /// </summary>
        string GetUrl(int level, int column, int row);

        /// <summary>
        /// The file of a tile in the tile cache, fetched from the server when not there yet.
        /// </summary>
        string GetTile(int level, int column, int row);

        bool WriteXml(string path);
    }
}
