// A stand-in of the SevenZipSharp library: its base, which knows where 7-Zip's native library
// lies. The stand-in zips without it, so the path is only kept.
namespace SevenZip
{
    public abstract class SevenZipBase
    {
        /// <summary>
        /// The native library set last, or null.
        /// </summary>
        public static string LibraryPath { get; private set; }

        public static void SetLibraryPath(string libraryPath)
        {
            LibraryPath = libraryPath;
        }
    }
}
