// A stand-in of the SevenZipSharp library: its compressor, writing zip archives with
// System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace SevenZip
{
    public class SevenZipCompressor : SevenZipBase
    {
        public OutArchiveFormat ArchiveFormat { get; set; }

        /// <summary>
        /// Writes every file under the directory, by its path below it, into a new archive (an
        /// existing file of that name is replaced).
        /// </summary>
        public void CompressDirectory(string directory, string archiveName)
        {
            File.Delete(archiveName);
            ZipFile.CreateFromDirectory(directory, archiveName, CompressionLevel.Optimal, false);
        }
    }
}
