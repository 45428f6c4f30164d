// A stand-in of the SevenZipSharp library: its base, which knows where 7-Zip's native library
// lies. The stand-in zips without it, so the path is not used.
namespace SevenZip
{
    public abstract class SevenZipBase
    {
        public static void SetLibraryPath(string libraryPath)
        {
        }
    }
}
