// A stand-in of the maker's catalogue (library) server: its state. A tree of library folders (some
// read-only), the files uploaded into them (kept under Store) and a record for each uploaded table.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace LibraryServer
{
    public class Library
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, bool> _folders = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, LibraryRecord> _records = new Dictionary<string, LibraryRecord>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _files = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public Library(string store)
        {
            Store = store;
            _folders["/"] = false;
        }

        /// <summary>
        /// The directory the uploaded files are kept in, one subdirectory per library folder.
        /// </summary>
        public string Store { get; set; }

        public List<string> Catalogs { get; } = new List<string>();

        public List<LibraryRecord> Records
        {
            get
            {
                lock (_lock)
                {
                    return _records.Values.ToList();
                }
            }
        }

        /// <summary>
        /// Adds the folder and any missing parents (writable); paths look like /Data/Roads.
        /// </summary>
        public void AddFolder(string path, bool readOnly)
        {
            path = Normalize(path);
            lock (_lock)
            {
                for (string parent = Parent(path); parent != null && !_folders.ContainsKey(parent); parent = Parent(parent))
                {
                    _folders[parent] = false;
                }
                _folders[path] = readOnly;
            }
        }

        public List<string> ListFolders(string path)
        {
            path = Normalize(path);
            lock (_lock)
            {
                // An unknown folder is refused with a fault.
                IsReadOnly(path);
                return _folders.Keys.Where(f => string.Equals(Parent(f), path, StringComparison.OrdinalIgnoreCase))
                    .Select(f => f.Substring(f.LastIndexOf('/') + 1)).OrderBy(n => n).ToList();
            }
        }

        public bool IsReadOnly(string path)
        {
            bool readOnly;
            lock (_lock)
            {
                if (!_folders.TryGetValue(Normalize(path), out readOnly))
                {
                    throw new LibraryFault("NotFound", "There is no library folder " + path + ".");
                }
            }
            return readOnly;
        }

        /// <summary>
        /// Unpacks the zip into the folder; each table (.tab) becomes a record or renews its record,
        /// the other files are only stored. Returns the inserted, updated and skipped counts.
        /// </summary>
        public int[] Upload(string folder, byte[] zip)
        {
            int[] counts = new int[3];
            folder = Normalize(folder);
            lock (_lock)
            {
                if (IsReadOnly(folder))
                {
                    throw new LibraryFault("ReadOnly", "The library folder " + folder + " is read-only.");
                }
                using (ZipArchive archive = new ZipArchive(new MemoryStream(zip)))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries.Where(e => e.Name.Length > 0))
                    {
                        string file = Path.GetFullPath(Path.Combine(Store, folder.TrimStart('/'), entry.FullName));
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
                        entry.ExtractToFile(file, true);
                        _files.Add(file);
                        if (!string.Equals(Path.GetExtension(file), ".tab", StringComparison.OrdinalIgnoreCase))
                        {
                            counts[2]++;
                            continue;
                        }
                        LibraryRecord record = _records.Values.FirstOrDefault(r => string.Equals(r.Location, file, StringComparison.OrdinalIgnoreCase));
                        if (record == null)
                        {
                            record = new LibraryRecord { GUID = Guid.NewGuid().ToString(), Folder = folder, Location = file };
                            _records.Add(record.GUID, record);
                            counts[0]++;
                        }
                        else
                        {
                            counts[1]++;
                        }
                        record.Metadata = Harvest(file);
                    }
                }
            }
            return counts;
        }

        public LibraryRecord GetRecord(string guid)
        {
            LibraryRecord record;
            lock (_lock)
            {
                if (guid == null || !_records.TryGetValue(guid, out record))
                {
                    throw new LibraryFault("NotFound", "There is no record " + guid + ".");
                }
            }
            return record;
        }

        public bool CanEdit(string guid)
        {
            return !IsReadOnly(GetRecord(guid).Folder);
        }

        public void UpdateRecord(string guid, string metadata)
        {
            if (!CanEdit(guid))
            {
                throw new LibraryFault("ReadOnly", "The record " + guid + " is in a read-only folder.");
            }
            GetRecord(guid).Metadata = metadata;
        }

        /// <summary>
        /// Harvests the record's metadata again from its table file.
        /// </summary>
        public void UpdateRecordById(string guid)
        {
            LibraryRecord record = GetRecord(guid);
            record.Metadata = Harvest(record.Location);
        }

        public bool IsManaged(string path)
        {
            lock (_lock)
            {
                return _files.Contains(path);
            }
        }

        public bool IsHarvested(string path)
        {
            return Records.Any(r => string.Equals(r.Location, path, StringComparison.OrdinalIgnoreCase));
        }

        private static string Harvest(string file)
        {
            FileInfo info = new FileInfo(file);
            return new XElement("metadata",
                new XElement("title", Path.GetFileNameWithoutExtension(file)),
                new XElement("size", info.Length),
                new XElement("modified", info.LastWriteTimeUtc)).ToString(SaveOptions.DisableFormatting);
        }

        private static string Normalize(string path)
        {
            return "/" + (path ?? string.Empty).Replace('\\', '/').Trim('/');
        }

        private static string Parent(string path)
        {
            if (path == "/")
            {
                return null;
            }
            int slash = path.LastIndexOf('/');
            return slash == 0 ? "/" : path.Substring(0, slash);
        }
    }
}
