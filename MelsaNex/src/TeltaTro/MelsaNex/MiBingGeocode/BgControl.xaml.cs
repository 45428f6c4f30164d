/*
 * Code-behind for the geocode pane, which passes user actions to the IBgController in BgController
 * and shows the locations that controller returns. Find resets the controller, hands it the typed
 * address and binds the resulting locations. Opening the address drop-down loads earlier requests
 * that match the current text. The best-view check box and the chosen location are written
 * straight to the controller.
 */
using System.Windows;
using System.Windows.Controls;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.MiBingGeocode
{
    /// <summary>
    /// The geocode pane: an address (with the ones asked before), the locations found for it and
    /// whether to zoom to a location's best view.
    /// </summary>
    public partial class BgControl : UserControl, IBgView
    {
        public BgControl()
        {
            InitializeComponent();
        }

        public IBgController BgController { get; set; }

        public bool BestView
        {
            get { return chkBestView.IsChecked == true; }
            set { chkBestView.IsChecked = value; }
        }

        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            // Reset runs before the new address is assigned, and the list is bound last, so it
            // shows Locations as they stand after that assignment.
            BgController.Reset();
            BgController.CurrentAddress = cmbAddress.Text;
            lstLocations.ItemsSource = BgController.ViewInfo.Locations;
        }

        private void cmbAddress_DropDownOpened(object sender, System.EventArgs e)
        {
            // The history list is fetched each time the drop-down opens, so it follows the text
            // typed so far.
            cmbAddress.ItemsSource = BgController.GetHistoryRequests(cmbAddress.Text);
        }

        private void chkBestView_Changed(object sender, RoutedEventArgs e)
        {
            // Unlike the other handlers, this one can run before a controller is assigned, so it
            // checks for null first.
            if (BgController != null)
            {
                BgController.Type = BestView ? ViewType.BestView : ViewType.Default;
            }
        }

        private void lstLocations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstLocations.SelectedItem != null)
            {
                // SelectedItem is null when the selection is cleared, for example after Find
                // rebinds the list; every item must be a MiLocation for this cast to succeed.
                BgController.CurrentLocation = (MiLocation)lstLocations.SelectedItem;
            }
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            BgController.ShowHelp();
        }
    }
}
