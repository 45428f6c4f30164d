namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// Win32 values the panes' window hooks compare with.
    /// </summary>
    public static class MiRawConstants
    {
        public const int WM_SIZE = 0x0005;
    }
}
