using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace TeltaTro.MelsaNex.Preferences
{
    /// <summary>
    /// Reads and writes preferences in one XML file. A key's backslash path names the nested
    /// elements that hold its value as text, e.g. LayerControl\ShowToolTips is
    /// &lt;Preferences&gt;&lt;LayerControl&gt;&lt;ShowToolTips&gt;True&lt;/ShowToolTips&gt;...
    /// </summary>
    internal class XmlPrefReaderWriter
    {
        private const string ROOT_ELEMENT = "Preferences";

        private readonly string _path;
        private XDocument _document;

        public XmlPrefReaderWriter(string path)
        {
            _path = Path.GetFullPath(path);
        }

        /// <summary>
        /// False when the file is missing or isn't XML.
        /// </summary>
        public bool StartRead()
        {
            try
            {
                _document = XDocument.Load(_path);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is System.Xml.XmlException)
            {
                _document = null;
                return false;
            }
        }

        /// <summary>
        /// The key's value, or null when the file holds none.
        /// </summary>
        public string ReadPref(string key)
        {
            XElement element = _document.Root;
            foreach (string name in key.Split('\\'))
            {
                element = element == null ? null : element.Element(name);
            }
            return element == null ? null : element.Value;
        }

        public void EndRead()
        {
            _document = null;
        }

        /// <summary>
        /// False when the file's folder doesn't exist.
        /// </summary>
        public bool StartWrite()
        {
            if (!Directory.Exists(Path.GetDirectoryName(_path)))
            {
                return false;
            }
            _document = new XDocument(new XElement(ROOT_ELEMENT));
            return true;
        }

        public void WritePref(string key, bool value)
        {
            WritePref(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void WritePref(string key, int value)
        {
            WritePref(key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A null value writes nothing, so reading the key gives null again.
        /// </summary>
        public void WritePref(string key, string value)
        {
            if (value == null)
            {
                return;
            }
            XElement element = _document.Root;
            foreach (string name in key.Split('\\'))
            {
                XElement child = element.Element(name);
                if (child == null)
                {
                    child = new XElement(name);
                    element.Add(child);
                }
                element = child;
            }
            element.Value = value;
        }

        public void EndWrite()
        {
            _document.Save(_path);
            _document = null;
        }
    }
}
