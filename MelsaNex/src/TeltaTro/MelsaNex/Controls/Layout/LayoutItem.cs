using System;

namespace TeltaTro.MelsaNex.Controls.Layout
{
    /// <summary>
    /// A frame of a layout: what it shows, its place, size and rotation on the page (inches,
    /// degrees), its name, z-order, style and state. Colours are the host's (0x00BBGGRR; null
    /// draws nothing).
    /// </summary>
    public class LayoutItem
    {
        public LayoutItem()
        {
            LegendFrameId = -1;
        }

        public LayoutItemType Type { get; set; }

        /// <summary>
        /// The host window the frame shows (zero: none); a clone is the frame's own copy of it.
        /// </summary>
        public IntPtr Window { get; set; }

        public bool IsClone { get; set; }

        /// <summary>
        /// The host's spec of a shape, text or image frame.
        /// </summary>
        public UIntPtr Spec { get; set; }

        /// <summary>
        /// The control the frame shows (a grid, a legend, a text frame); null for the others.
        /// </summary>
        public object Content { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double Angle { get; set; }

        public string Name { get; set; }

        public int ZIndex { get; set; }

        public bool IsSelected { get; set; }

        public bool IsActive { get; set; }

        public uint? FillColor { get; set; }

        public uint? BorderColor { get; set; }

        public double BorderWidth { get; set; }

        public LayoutShapeKind Shape { get; set; }

        public XFONT Font;

        public string Text { get; set; }

        public string ImagePath { get; set; }

        public bool FlipX { get; set; }

        public int LegendDesignerWin { get; set; }

        public int LegendFrameId { get; set; }

        public int LegendMapWin { get; set; }

        /// <summary>
        /// The frame takes the size of its content (a legend's "shrink to text").
        /// </summary>
        public bool IsAutoSized { get; set; }

        /// <summary>
        /// A frame that shows nothing (a container frame before or after its content).
        /// </summary>
        public bool IsEmpty
        {
            get { return Window == IntPtr.Zero && Content == null && Spec == UIntPtr.Zero; }
        }

        /// <summary>
        /// Width over height; null for a frame without height.
        /// </summary>
        public double? AspectRatio
        {
            get { return Height > 0 ? Width / Height : null; }
        }

        public LayoutItem Copy()
        {
            return (LayoutItem)MemberwiseClone();
        }
    }
}
