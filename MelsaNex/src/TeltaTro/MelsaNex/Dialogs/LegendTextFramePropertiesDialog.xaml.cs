using System;
using System.Windows;
using TeltaTro.MelsaNex.Base;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.Controls;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// Edits a legend text frame's text, up to the length the controller allows; OK writes it into
    /// the properties.
    /// </summary>
    public partial class LegendTextFramePropertiesDialog : WpfModalDialog, IDisposable
    {
        private readonly ILegendTextFramePropertiesController _controller;
        private readonly LegendTextFrameProperties _properties;

        public LegendTextFramePropertiesDialog(ILegendTextFramePropertiesController controller, LegendTextFrameProperties properties)
        {
            InitializeComponent();
            _controller = controller;
            _properties = properties;
            _text.MaxLength = controller.GetTextFrameTextMaxLen();
            _text.Text = properties.Text;
        }

        /// <summary>
        /// The window keeps nothing to release once closed; the controller scopes it with using.
        /// </summary>
        public void Dispose()
        {
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            _properties.Text = _text.Text;
            DialogResult = true;
        }

        private void OnHelp(object sender, RoutedEventArgs e)
        {
            _controller.ShowDialogHelp();
        }
    }
}
