using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace TeltaTro.MelsaNex.Mws
{
    /// <summary>
    /// Reads a workspace file (.mws, XML: a Workspace element with Table elements (File, Alias)
    /// and Map elements of Layer elements (Table)) and gives the MapBasic commands that restore it:
    /// the tables opened, then a map of each Map's layers. Table files are found from the
    /// workspace's folder.
    /// </summary>
    public class MwsWorkSpaceReader
    {
        private readonly string _fileName;
        private XDocument _workspace;

        public MwsWorkSpaceReader(string fileName, IMwsController controller)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// Why the last ReadMwsFileName failed.
        /// </summary>
        public string ErrorMessage { get; private set; }

        public bool ReadMwsFileName()
        {
            try
            {
                _workspace = XDocument.Load(_fileName);
            }
            catch (Exception e) when (e is IOException || e is XmlException || e is UnauthorizedAccessException)
            {
                ErrorMessage = e.Message;
                return false;
            }
            if (_workspace.Root.Name.LocalName != "Workspace")
            {
                ErrorMessage = _fileName + " is not a workspace";
                return false;
            }
            if (_workspace.Root.Elements("Table").Any(table => table.Attribute("File") == null))
            {
                ErrorMessage = _fileName + " has a table without its file";
                return false;
            }
            return true;
        }

        /// <summary>
        /// The commands of the workspace ReadMwsFileName read; null for a map without layers.
        /// </summary>
        public List<string> GenerateMapbasic()
        {
            List<string> commands = new List<string>();
            string folder = Path.GetDirectoryName(Path.GetFullPath(_fileName));
            foreach (XElement table in _workspace.Root.Elements("Table"))
            {
                string alias = (string)table.Attribute("Alias");
                commands.Add(string.Format("Open Table \"{0}\"{1}", Path.Combine(folder, (string)table.Attribute("File")),
                    alias != null ? " As " + alias : ""));
            }
            foreach (XElement map in _workspace.Root.Elements("Map"))
            {
                List<string> layers = map.Elements("Layer").Select(layer => (string)layer.Attribute("Table")).ToList();
                commands.Add(layers.Count > 0 ? "Map From " + string.Join(", ", layers) : null);
            }
            return commands;
        }
    }
}
