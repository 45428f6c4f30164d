// A stand-in of the SevenZipSharp library: the archive formats it can write (here only zip).
namespace SevenZip
{
    public enum OutArchiveFormat
    {
        Zip
    }
}
