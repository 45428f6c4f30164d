using System.Windows.Media;

namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// A frame of a page layout: its place and size, colours, border, name and z-order, and which
    /// style picker (line or region) its style takes.
    /// </summary>
    public class LayoutFrameProperties
    {
        public double X1 { get; set; }

        public double Y1 { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public Brush BackgroundColor { get; set; }

        public Brush BorderColor { get; set; }

        public double BorderPenWidth { get; set; }

        public string Name { get; set; }

        public int ZIndex { get; set; }

        public bool ShowLinePicker { get; set; }
    }
}
