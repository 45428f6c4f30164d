using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TeltaTro.MelsaNex.Controls
{
    public static class WpfHelper
    {
        /// <summary>
        /// WPF's device-independent pixels per inch.
        /// </summary>
        public static double GetWpfDeviceIndPixel
        {
            get { return 96.0; }
        }

        public static double PointsToWpfPixels(double points)
        {
            return points * GetWpfDeviceIndPixel / 72.0;
        }

        /// <summary>
        /// Sets the text font (size in points) of the element and of the text inside it.
        /// </summary>
        public static void ApplyFont(DependencyObject element, string fontFamily, double size, bool italic, Color color)
        {
            TextElement.SetFontFamily(element, new FontFamily(fontFamily));
            TextElement.SetFontSize(element, PointsToWpfPixels(size));
            TextElement.SetFontStyle(element, italic ? FontStyles.Italic : FontStyles.Normal);
            TextElement.SetForeground(element, new SolidColorBrush(color));
        }

        /// <summary>
        /// A GDI+ bitmap as a frozen WPF image of the same pixels.
        /// </summary>
        public static BitmapSource ToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
