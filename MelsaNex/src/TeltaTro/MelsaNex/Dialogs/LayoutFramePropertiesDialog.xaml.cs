/*
 * Edits a layout frame's name, origin and size as text in the current culture, and previews its
 * fill and border in a shape. The boxes are filled from the properties object at construction. The
 * style picker writes into that same object, and ShowStyle then repaints the preview. OK parses
 * all four numbers and writes back only when every one reads, so a failed parse leaves the name,
 * place and size untouched.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using TeltaTro.MelsaNex.Base;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.Controls;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// Edits a layout frame's name, place and size; its style goes through the controller's style
    /// picker (into the properties at once). OK writes the rest into the properties.
    /// </summary>
    public partial class LayoutFramePropertiesDialog : WpfModalDialog, IDisposable
    {
        private readonly ILayoutFramePropertiesController _controller;
        private readonly LayoutFrameProperties _properties;

        public LayoutFramePropertiesDialog(ILayoutFramePropertiesController controller, LayoutFrameProperties properties, IFrame frame)
        {
            InitializeComponent();
            _controller = controller;
            _properties = properties;
            _name.Text = properties.Name;
            _x.Text = properties.X1.ToString(CultureInfo.CurrentCulture);
            _y.Text = properties.Y1.ToString(CultureInfo.CurrentCulture);
            _width.Text = properties.Width.ToString(CultureInfo.CurrentCulture);
            _height.Text = properties.Height.ToString(CultureInfo.CurrentCulture);
            ShowStyle();
        }

        /// <summary>
        /// The window keeps nothing to release once closed; the controller scopes it with using.
        /// </summary>
        public void Dispose()
        {
        }

        private void ShowStyle()
        {
            _style.Fill = _properties.BackgroundColor;
            _style.Stroke = _properties.BorderColor;
            _style.StrokeThickness = _properties.BorderPenWidth;
        }

        /// <summary>
        /// Parses with the current culture, the same one the boxes were filled with. On failure the
        /// box gets focus so the user lands on the bad value, and the &amp;&amp; chain in OnOk
        /// stops at the first box that fails.
        /// </summary>
        private static bool Read(TextBox box, out double value)
        {
            if (double.TryParse(box.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                return true;
            }
            box.Focus();
            return false;
        }

        private void OnStyle(object sender, RoutedEventArgs e)
        {
            // The preview repaints only when the picker reports a change.
            if (_controller.ShowStylePicker(_properties))
            {
                ShowStyle();
            }
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            double x, y, width, height;
            if (Read(_x, out x) && Read(_y, out y) && Read(_width, out width) && Read(_height, out height))
            {
                _properties.Name = _name.Text;
                _properties.X1 = x;
                _properties.Y1 = y;
                _properties.Width = width;
                _properties.Height = height;
                DialogResult = true;
            }
        }

        private void OnHelp(object sender, RoutedEventArgs e)
        {
            _controller.ShowDialogHelp();
        }
    }
}
