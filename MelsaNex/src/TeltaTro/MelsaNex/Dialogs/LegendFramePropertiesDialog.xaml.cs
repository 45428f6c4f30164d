/*
 * Code-behind for a modal WPF dialog that loads a LegendFrameProperties object into its fields and
 * takes the paper unit names and the index mapping from the controller. On OK it checks the
 * entries before writing them all back. Numbers are shown and parsed in the current culture. The
 * order selector is visible only for theme frames.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using TeltaTro.MelsaNex.Base;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.Controls;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// Edits a legend frame's titles, columns and height (in a paper unit of the list the
    /// controller gives); a theme's frame also its rows' order. OK writes them into the properties.
    /// </summary>
    public partial class LegendFramePropertiesDialog : WpfModalDialog, IDisposable
    {
        private readonly ILegendFramePropertiesController _controller;
        private readonly LegendFrameProperties _properties;

        public LegendFramePropertiesDialog(ILegendFramePropertiesController controller, LegendFrameProperties properties, bool isTheme)
        {
            InitializeComponent();
            _controller = controller;
            _properties = properties;
            _title.Text = properties.Title;
            _subtitle.Text = properties.Subtitle;
            _columns.Text = properties.Columns.ToString(CultureInfo.CurrentCulture);
            _height.Text = properties.Height.ToString(CultureInfo.CurrentCulture);
            List<string> units = controller.GetPaperUnitsList().ToList();
            _units.ItemsSource = units;
            int unitIndex = controller.GetPaperUnitIndex(properties.PaperUnits);
            // An index at or past the end of the list leaves no unit selected, and OnOk then keeps
            // the old PaperUnits.
            _units.SelectedIndex = unitIndex < units.Count ? unitIndex : -1;
            // Order is set even when the selector is collapsed, so a non-theme frame writes its
            // own order back unchanged.
            _order.SelectedIndex = (int)properties.Order;
            _orderLabel.Visibility = _order.Visibility = isTheme ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The window keeps nothing to release once closed; the controllers scope it with using.
        /// </summary>
        public void Dispose()
        {
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            int columns;
            double height;
            // Columns must parse as a whole number of at least 1, so "0" or "2.5" keeps the dialog
            // open with the focus on that field.
            if (!int.TryParse(_columns.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out columns) || columns < 1)
            {
                _columns.Focus();
                return;
            }
            // Height accepts any non-negative number in the current culture, zero included. Both
            // checks run before any write, so a rejected entry leaves the properties untouched.
            if (!double.TryParse(_height.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out height) || height < 0.0)
            {
                _height.Focus();
                return;
            }
            _properties.Title = _title.Text;
            _properties.Subtitle = _subtitle.Text;
            _properties.Columns = columns;
            _properties.Height = height;
            if (_units.SelectedIndex >= 0)
            {
                _properties.PaperUnits = _controller.GetPaperUnits(_units.SelectedIndex);
            }
            _properties.Order = (Order)_order.SelectedIndex;
            DialogResult = true;
        }

        private void OnHelp(object sender, RoutedEventArgs e)
        {
            _controller.ShowDialogHelp();
        }
    }
}
