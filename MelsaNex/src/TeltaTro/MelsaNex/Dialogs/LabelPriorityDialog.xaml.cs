/*
 * Lets the user order the map's labeled layers for label placement, or keep the layer order. The
 * controller supplies the collection, and Up and Down move the selected entry within it in place,
 * so that same collection is what GetCustomLayerOrder hands back. OK lets the controller act
 * before the dialog closes with a true result.
 */
using System.Collections.ObjectModel;
using System.Windows;
using TeltaTro.MelsaNex.Base;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The order in which a map's layers get their labels placed: the layer order, or an order of
    /// the user's.
    /// </summary>
    public partial class LabelPriorityDialog : WpfModalDialog
    {
        private readonly LabelPriorityController _controller;
        private readonly ObservableCollection<LabeledLayer> _layers;

        public LabelPriorityDialog(LabelPriorityController controller)
        {
            _controller = controller;
            _layers = controller.GetLabeledLayers();
            InitializeComponent();
            layerList.ItemsSource = _layers;
            // The check box starts from whether the controller already holds a custom order;
            // DefaultOrder_Changed then enables the list and the move buttons only while it is
            // unchecked.
            defaultOrder.IsChecked = !controller.IsCustomLayerOrder();
        }

        /// <summary>
        /// The layers in the order chosen; null for the layer order.
        /// </summary>
        public ObservableCollection<LabeledLayer> GetCustomLayerOrder()
        {
            return defaultOrder.IsChecked == true ? null : _layers;
        }

        private void DefaultOrder_Changed(object sender, RoutedEventArgs e)
        {
            bool custom = defaultOrder.IsChecked != true;
            layerList.IsEnabled = custom;
            moveButtons.IsEnabled = custom;
        }

        private void Up_Click(object sender, RoutedEventArgs e)
        {
            int index = layerList.SelectedIndex;
            if (index > 0)
            {
                _layers.Move(index, index - 1);
            }
        }

        private void Down_Click(object sender, RoutedEventArgs e)
        {
            int index = layerList.SelectedIndex;
            // The last entry can't move down: with three layers, index 2 fails the bound Count - 1
            // = 2, and -1 (no selection) fails the first test.
            if (index >= 0 && index < _layers.Count - 1)
            {
                _layers.Move(index, index + 1);
            }
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            _controller.ShowHelp();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            _controller.OnOK();
            DialogResult = true;
        }
    }
}
