using System.Drawing;

namespace TeltaTro.MelsaNex.Controls
{
    public static class SwatchHelper
    {
        /// <summary>
        /// The swatch of a collection row: its symbol, line and region swatches side by side, in
        /// that order, bottom-aligned; the missing ones are left out. Null when all are missing.
        /// </summary>
        public static Bitmap CreateCollectionStyleSwatch(Bitmap symbol, Bitmap line, Bitmap region)
        {
            Bitmap[] parts = { symbol, line, region };
            int width = 0;
            int height = 0;
            foreach (Bitmap part in parts)
            {
                if (part != null)
                {
                    width += part.Width;
                    height = System.Math.Max(height, part.Height);
                }
            }
            if (width == 0)
            {
                return null;
            }
            Bitmap swatch = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(swatch))
            {
                int x = 0;
                foreach (Bitmap part in parts)
                {
                    if (part != null)
                    {
                        graphics.DrawImage(part, x, height - part.Height, part.Width, part.Height);
                        x += part.Width;
                    }
                }
            }
            return swatch;
        }
    }
}
