using System.Windows.Media;

namespace TeltaTro.MelsaNex.Interop
{
    internal static partial class InteropUtility
    {
        /// <summary>
        /// The host's hollow pattern (no fill, no line).
        /// </summary>
        private const int PatternNone = 1;

        /// <summary>
        /// The fill of a host brush as a WPF brush of its foreground colour; transparent for a
        /// hollow brush.
        /// </summary>
        public static Brush GetForegroundBrushFromXBrush(XBRUSH brush)
        {
            return brush.pattern == PatternNone ? Brushes.Transparent : new SolidColorBrush(NativeToClrColor(brush.forecolor));
        }

        /// <summary>
        /// The colour of a host pen as a WPF brush; transparent for a pen that draws nothing.
        /// </summary>
        public static Brush ConvertCPenToWpfBrush(s_cpen pen)
        {
            return pen.pattern == PatternNone ? Brushes.Transparent : new SolidColorBrush(NativeToClrColor(pen.color));
        }

        /// <summary>
        /// The native window handle of a host window.
        /// </summary>
        public static int GetWindowHandle(int win)
        {
            const int MI_CONNECT_OPTION_WINDOWHANDLE = 602;
            return Module1.get_value(win, MI_CONNECT_OPTION_WINDOWHANDLE);
        }
    }
}
