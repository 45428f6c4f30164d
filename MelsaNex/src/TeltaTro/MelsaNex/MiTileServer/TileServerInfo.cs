/*
 * Describes a map tile server that is read from or written to an XML file, builds the request URL
 * of a tile from its level, column and row, and downloads tiles into a cache folder on first use.
 * Instances come only from the static factories, which both pass through Create to reject unknown
 * types and missing URLs. TileServerInfoFactory then overrides the constructor defaults with
 * whatever the file holds. GetTile uses GetUrl for both the download address and the cached file's
 * extension. WriteXml writes every setting in the layout the factory reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.MiGeometry;

namespace TeltaTro.MelsaNex.MiTileServer
{
    /// <summary>
    /// A tile server described by the program's tile server file (XML). Its URL template names a
    /// tile by {LEVEL}, {COL} and {ROW} (type "LevelRowColumn") or by {QUADKEY} (type "QuadKey").
    /// Tiles are kept in a folder of the temporary folder named after the server.
    /// </summary>
    public class TileServerInfo : ITileServerInfo
    {
        /// <summary>
        /// The file's type attribute must match one of these exactly, including case, or no server
        /// is created.
        /// </summary>
        private const string LevelRowColumn = "LevelRowColumn";
        private const string QuadKey = "QuadKey";

        /// <summary>
        /// One attribution line, shown for levels MinLevel to MaxLevel inclusive, where Rect is
        /// empty or meets the viewed area.
        /// </summary>
        private class Attribution
        {
            public string Text;
            public int MinLevel;
            public int MaxLevel;
            public DRect Rect;
        }

        /// <summary>
        /// Kept in the order added, which is the order of the lines in the joined attribution text
        /// and in the saved file.
        /// </summary>
        private readonly List<Attribution> _attributions = new List<Attribution>();
        private readonly string _tileFolder;
        private readonly TsUtilityController _utility;

        private TileServerInfo(string type, string url, string tileFolder, TsUtilityController utility)
        {
            TileServerType = type;
            TileServerUrl = url;
            _tileFolder = tileFolder;
            _utility = utility;
            // These defaults stand unless the file overrides them; MinLevel, StartTileNum and both
            // timeouts start at 0.
            MaxLevel = 19;
            TileSize = new Size(256, 256);
            Origin = "NW";
        }

        public string TileServerType { get; set; }
        public string TileServerUrl { get; set; }
        public int MinLevel { get; set; }
        public int MaxLevel { get; set; }
        public Size TileSize { get; set; }
        public int StartTileNum { get; set; }
        public string Origin { get; set; }
        public int RequestTimeout { get; set; }
        public int ReadTimeout { get; set; }
        public bool IgnoreExceptions { get; set; }
        public string AttributionFont { get; set; }
        public string AttributionLogoFile { get; private set; }

        /// <summary>
        /// The test tile is always column 0, row 0 at MinLevel.
        /// </summary>
        public int TestLevel
        {
            get { return MinLevel; }
        }

        public int TestColumn
        {
            get { return 0; }
        }

        public int TestRow
        {
            get { return 0; }
        }

        /// <summary>
        /// The tile server of a tile server file; serverName names its tile folder in tempDir.
        /// </summary>
        public static ITileServerInfo TileServerInfoFactory(IntPtr owner, string xmlPath, string serverName, string tempDir, TsUtilityController utility)
        {
            XElement root;
            try
            {
                root = XDocument.Load(xmlPath).Root;
            }
            catch (XmlException e)
            {
                // Only malformed XML is wrapped here; a missing or unreadable file throws its own
                // I/O exception.
                throw new TileServerLoadException(xmlPath + ": " + e.Message);
            }
            // The URL and type are checked before the root name, but either failure throws the
            // same exception.
            TileServerInfo info = Create((string)root.Attribute("type"), (string)root.Attribute("url"), Path.Combine(tempDir, serverName), utility);
            if (root.Name != "TileServer" || info == null)
            {
                throw new TileServerLoadException(xmlPath + ": not a tile server file of a known type");
            }
            XElement levels = root.Element("Levels");
            if (levels != null)
            {
                // An absent attribute casts to null, so the constructor default is kept.
                info.MinLevel = (int?)levels.Attribute("min") ?? info.MinLevel;
                info.MaxLevel = (int?)levels.Attribute("max") ?? info.MaxLevel;
            }
            XElement tileSize = root.Element("TileSize");
            if (tileSize != null)
            {
                // Both attributes are required once TileSize is present; a missing one throws
                // ArgumentNullException and a non-number throws FormatException, and neither is
                // wrapped.
                info.TileSize = new Size((int)tileSize.Attribute("width"), (int)tileSize.Attribute("height"));
            }
            info.StartTileNum = (int?)root.Element("StartTileNum") ?? 0;
            info.Origin = (string)root.Element("Origin") ?? info.Origin;
            XElement timeouts = root.Element("Timeouts");
            if (timeouts != null)
            {
                // If Timeouts is present but an attribute is missing, that timeout becomes 0, the
                // same as when the element is absent.
                info.RequestTimeout = (int?)timeouts.Attribute("request") ?? 0;
                info.ReadTimeout = (int?)timeouts.Attribute("read") ?? 0;
            }
            info.IgnoreExceptions = (bool?)root.Element("IgnoreExceptions") ?? false;
            XElement attribution = root.Element("Attribution");
            if (attribution != null)
            {
                info.AttributionFont = (string)attribution.Attribute("font");
                info.AttributionLogoFile = (string)attribution.Attribute("logo");
                foreach (XElement text in attribution.Elements("Text"))
                {
                    // Every attribute of a Text element is required, and the element's text is the
                    // attribution shown.
                    info.SetAttributionText(text.Value, (int)text.Attribute("minLevel"), (int)text.Attribute("maxLevel"),
                        new DRect((double)text.Attribute("x1"), (double)text.Attribute("y1"), (double)text.Attribute("x2"), (double)text.Attribute("y2")));
                }
            }
            return info;
        }

        /// <summary>
        /// A tile server of the given type and URL template with default settings; null for an
        /// unknown type.
        /// </summary>
        public static ITileServerInfo TileServerInfoFactoryByType(string type, string url, string tempDir, TsUtilityController utility)
        {
            // Here tempDir becomes the tile folder itself, with no server-name subfolder.
            return Create(type, url, tempDir, utility);
        }

        private static TileServerInfo Create(string type, string url, string tileFolder, TsUtilityController utility)
        {
            // && binds tighter than ||, so a null URL or any type other than the two known ones,
            // null included, returns null.
            if (type != LevelRowColumn && type != QuadKey || url == null)
            {
                return null;
            }
            return new TileServerInfo(type, url, tileFolder, utility);
        }

        public void SetAttributionText(string text, int minLevel, int maxLevel, DRect rect)
        {
            _attributions.Add(new Attribution { Text = text, MinLevel = minLevel, MaxLevel = maxLevel, Rect = rect });
        }

        public string GetAttributionText(int level, DRect mbr)
        {
            StringBuilder text = new StringBuilder();
            foreach (Attribution attribution in _attributions)
            {
                if (level >= attribution.MinLevel && level <= attribution.MaxLevel
                    && (attribution.Rect.IsEmpty || attribution.Rect.Intersects(mbr)))
                {
                    // Matches are joined by newlines in list order; for example, two matching
                    // lines "A" and "B" give "A\nB".
                    text.Append(text.Length > 0 ? "\n" : "").Append(attribution.Text);
                }
            }
            // Returns null, not an empty string, when no attribution applies.
            return text.Length > 0 ? text.ToString() : null;
        }

        public string GetUrl(int level, int column, int row)
        {
            if (Origin == "SW")
            {
                // Flips rows for a bottom-left origin; at level 3 there are 8 rows, so row 0
                // becomes row 7. The flipped row is also the one used for the quadkey.
                row = (1 << level) - 1 - row;
            }
            if (TileServerType == QuadKey)
            {
                StringBuilder quadKey = new StringBuilder();
                // Each level adds one digit, high bit first: column bit plus twice the row bit.
                // Column 3 and row 5 at level 3 give "213", and level 0 gives an empty key.
                for (int i = level; i > 0; i--)
                {
                    int mask = 1 << (i - 1);
                    quadKey.Append((char)('0' + ((column & mask) != 0 ? 1 : 0) + ((row & mask) != 0 ? 2 : 0)));
                }
                return TileServerUrl.Replace("{QUADKEY}", quadKey.ToString());
            }
            // StartTileNum offsets only the column and row, never the level; with a value of 1,
            // column 0 is requested as 1. The invariant culture keeps the digits plain in any
            // locale.
            return TileServerUrl.Replace("{LEVEL}", level.ToString(CultureInfo.InvariantCulture))
                .Replace("{COL}", (column + StartTileNum).ToString(CultureInfo.InvariantCulture))
                .Replace("{ROW}", (row + StartTileNum).ToString(CultureInfo.InvariantCulture));
        }

        public string GetTile(int level, int column, int row)
        {
            string url = GetUrl(level, column, row);
            // The cache path is level/column_row plus the URL path's extension, using the
            // unflipped row and no StartTileNum. A URL template that is not an absolute URI throws
            // here.
            string file = Path.Combine(_tileFolder, level.ToString(CultureInfo.InvariantCulture),
                column.ToString(CultureInfo.InvariantCulture) + "_" + row.ToString(CultureInfo.InvariantCulture) + Path.GetExtension(new Uri(url).AbsolutePath));
            // A cached file is reused without being checked again; only a missing file is
            // downloaded.
            if (!File.Exists(file))
            {
                _utility.DownloadFile(new Uri(url), file, RequestTimeout, ReadTimeout);
            }
            return file;
        }

        public bool WriteXml(string path)
        {
            // The Attribution element is always written, even when empty.
            XElement attribution = new XElement("Attribution");
            if (AttributionFont != null)
            {
                attribution.Add(new XAttribute("font", AttributionFont));
            }
            if (AttributionLogoFile != null)
            {
                attribution.Add(new XAttribute("logo", AttributionLogoFile));
            }
            foreach (Attribution text in _attributions)
            {
                // Coordinates are written as well, because the loader requires all four.
                attribution.Add(new XElement("Text", new XAttribute("minLevel", text.MinLevel), new XAttribute("maxLevel", text.MaxLevel),
                    new XAttribute("x1", text.Rect.X1), new XAttribute("y1", text.Rect.Y1), new XAttribute("x2", text.Rect.X2), new XAttribute("y2", text.Rect.Y2),
                    text.Text));
            }
            new XDocument(new XElement("TileServer", new XAttribute("type", TileServerType), new XAttribute("url", TileServerUrl),
                new XElement("Levels", new XAttribute("min", MinLevel), new XAttribute("max", MaxLevel)),
                new XElement("TileSize", new XAttribute("width", TileSize.Width), new XAttribute("height", TileSize.Height)),
                new XElement("StartTileNum", StartTileNum),
                new XElement("Origin", Origin),
                new XElement("Timeouts", new XAttribute("request", RequestTimeout), new XAttribute("read", ReadTimeout)),
                new XElement("IgnoreExceptions", IgnoreExceptions),
                attribution)).Save(path);
            // Always returns true; a failed save throws instead.
            return true;
        }

        /// <summary>
        /// A tile server file that can't be read as one.
        /// </summary>
        public class TileServerLoadException : Exception
        {
            /// <summary>
            /// The factory's messages begin with the file path.
            /// </summary>
            public TileServerLoadException(string message)
                : base(message)
            {
            }
        }
    }
}
