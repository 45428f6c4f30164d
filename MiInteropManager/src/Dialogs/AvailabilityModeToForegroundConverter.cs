/*
 * Turns a service availability mode into a text brush for WPF bindings: available gives dark
 * green, unavailable gives red, and every other mode gives a fixed RGB colour. It converts one way
 * only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace TeltaTro.MelsaNex.Dialogs
{
    [ValueConversion(typeof(TeltaTro.MelsaNex.LibraryServices.AvailabilityMode), typeof(System.Windows.Media.Brush))]
    public class AvailabilityModeToForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is an unboxing cast, so a null value throws here. Off and FAILURE share
            // UNAVAILABLE's value, so both come out red.
            var currentMode = (MelsaNex.LibraryServices.AvailabilityMode)value;
            var brush = new SolidColorBrush();
            if (currentMode == LibraryServices.AvailabilityMode.AVAILABLE)
            {
                brush.Color = System.Windows.Media.Colors.DarkGreen;
            }
            else if (currentMode == LibraryServices.AvailabilityMode.UNAVAILABLE)
            {
                brush.Color = System.Windows.Media.Colors.Red;
            }
            else
            {
                // Reached for UNKNOWN (and its alias NotSet) and for Never.
                brush.Color = Color.FromRgb(244, 168, 61);
            }
            return brush;
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }    
}
