/*
 * Builds one drawing from symbols and bitmaps laid left to right, with Width the sum of the part
 * widths and Height that of the tallest part. Every addition records the part with its bounds and
 * alignment and then rebuilds the whole drawing, because a taller new part changes where earlier
 * parts sit vertically.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// The vector swatch of a legend row: symbols and bitmaps side by side, left to right, each
    /// aligned vertically in the swatch's height.
    /// </summary>
    public class SwatchDrawing
    {
        /// <summary>
        /// Each part with its own bounds and vertical alignment, in the order added.
        /// </summary>
        private readonly List<Tuple<Drawing, Rect, VerticalAlignment>> _parts = new List<Tuple<Drawing, Rect, VerticalAlignment>>();
        /// <summary>
        /// When false, edges are aliased and bitmaps scaled by nearest neighbour so pixels stay
        /// crisp.
        /// </summary>
        private readonly bool _smooth;

        public SwatchDrawing(bool smooth)
        {
            _smooth = smooth;
            // Starts empty, with zero width and height.
            Drawing = new DrawingGroup();
        }

        public double Width { get; private set; }

        public double Height { get; private set; }

        public DrawingGroup Drawing { get; private set; }

        /// <summary>
        /// Adds the text in the font, size (WPF pixels), fill, rotation (degrees counter-clockwise),
        /// halo and shadow given. False when there is nothing to draw.
        /// </summary>
        public bool AddSymbol(string text, string fontFamily, double size, Color fillColor, double angle, bool halo, Color haloColor,
            bool italic, bool bold, bool shadow, Color shadowColor, VerticalAlignment alignment)
        {
            if (string.IsNullOrEmpty(text) || size <= 0.0)
            {
                return false;
            }
            Typeface typeface = new Typeface(new FontFamily(fontFamily), italic ? FontStyles.Italic : FontStyles.Normal,
                bold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal);
            FormattedText formatted = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, size, Brushes.Black);
            // The text becomes outline geometry so it can be filled, stroked and rotated as a
            // shape.
            Geometry glyph = formatted.BuildGeometry(new Point(0.0, 0.0));
            if (angle != 0.0)
            {
                Rect bounds = glyph.Bounds;
                // The angle is negated because a positive WPF rotation turns clockwise on screen;
                // turning about the glyph's centre keeps it in place.
                glyph.Transform = new RotateTransform(-angle, bounds.X + bounds.Width / 2.0, bounds.Y + bounds.Height / 2.0);
            }
            DrawingGroup symbol = new DrawingGroup();
            if (shadow)
            {
                Geometry shade = glyph.Clone();
                // The shadow repeats the rotation and then shifts 1 pixel right and 1 pixel down.
                shade.Transform = new TransformGroup { Children = { glyph.Transform, new TranslateTransform(1.0, 1.0) } };
                symbol.Children.Add(new GeometryDrawing(new SolidColorBrush(shadowColor), null, shade));
            }
            if (halo)
            {
                // Children draw in order, so the fill covers the inner half of the 2-pixel halo
                // stroke and the shadow stays underneath both.
                symbol.Children.Add(new GeometryDrawing(null, new Pen(new SolidColorBrush(haloColor), 2.0), glyph));
            }
            symbol.Children.Add(new GeometryDrawing(new SolidColorBrush(fillColor), null, glyph));
            // The symbol's bounds include the halo and the shadow, so its place in the swatch
            // accounts for them.
            Add(symbol, symbol.Bounds, alignment);
            return true;
        }

        public void AddBitmap(System.Drawing.Bitmap bitmap)
        {
            AddBitmap(bitmap, VerticalAlignment.Center);
        }

        public void AddBitmap(System.Drawing.Bitmap bitmap, VerticalAlignment alignment)
        {
            if (bitmap != null)
            {
                // A bitmap's pixel size becomes its size in the swatch.
                Rect bounds = new Rect(0.0, 0.0, bitmap.Width, bitmap.Height);
                Add(new ImageDrawing(WpfHelper.ToBitmapSource(bitmap), bounds), bounds, alignment);
            }
        }

        private void Add(Drawing part, Rect bounds, VerticalAlignment alignment)
        {
            _parts.Add(Tuple.Create(part, bounds, alignment));
            Width += bounds.Width;
            Height = Math.Max(Height, bounds.Height);
            DrawingGroup drawing = new DrawingGroup();
            RenderOptions.SetEdgeMode(drawing, _smooth ? EdgeMode.Unspecified : EdgeMode.Aliased);
            RenderOptions.SetBitmapScalingMode(drawing, _smooth ? BitmapScalingMode.HighQuality : BitmapScalingMode.NearestNeighbor);
            double x = 0.0;
            foreach (Tuple<Drawing, Rect, VerticalAlignment> item in _parts)
            {
                // The part's vertical place within the current height: with heights 20 and 10, a
                // centred 10-high part sits at y 5 and a bottom-aligned one at y 10.
                double y = item.Item3 == VerticalAlignment.Top ? 0.0
                    : item.Item3 == VerticalAlignment.Bottom ? Height - item.Item2.Height
                    : (Height - item.Item2.Height) / 2.0;
                DrawingGroup placed = new DrawingGroup();
                // Subtracting the part's own bounds origin, which need not be zero for glyphs,
                // puts its left and top edges at x and y.
                placed.Transform = new TranslateTransform(x - item.Item2.X, y - item.Item2.Y);
                placed.Children.Add(item.Item1);
                drawing.Children.Add(placed);
                x += item.Item2.Width;
            }
            Drawing = drawing;
        }
    }
}
