namespace TeltaTro.MelsaNex.Interop
{
    internal static partial class InteropUtility
    {
        /// <summary>
        /// A WPF colour as a host colour (0x00BBGGRR); its alpha is dropped.
        /// </summary>
        public static uint ClrToNativeColor(System.Windows.Media.Color color)
        {
            return (uint)(color.R | (color.G << 8) | (color.B << 16));
        }
    }
}
