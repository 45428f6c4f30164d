namespace TeltaTro.MelsaNex
{
    /// <summary>
    /// How the program works with the library service: not at all, or connected to it.
    /// </summary>
    public enum eLibServiceMode
    {
        eLibServiceModeNone,
        eElaborate,

        Connected = eElaborate
    }
}
