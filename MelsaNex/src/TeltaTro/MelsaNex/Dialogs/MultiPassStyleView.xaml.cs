using System.Windows;
using TeltaTro.MelsaNex.Base;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The passes of a stacked style: each can be edited with the style picker, added, removed
    /// or moved.
    /// </summary>
    public partial class MultiPassStyleView : WpfModalDialog
    {
        private readonly IMultiPassStyleController _controller;

        public MultiPassStyleView(IMultiPassStyleController controller)
        {
            _controller = controller;
            InitializeComponent();
            ShowPasses(0);
        }

        public int SelectedPassIndex
        {
            get { return passList.SelectedIndex; }
        }

        private void ShowPasses(int selected)
        {
            // Line wins over Region; anything else is labelled Symbol.
            string kind = _controller.IsLineStyle() ? "Line" : _controller.IsRegionStyle() ? "Region" : "Symbol";
            passList.Items.Clear();
            for (int i = 0; i < _controller.GetPassCount(); i++)
            {
                passList.Items.Add(kind + " " + (i + 1));
            }
            // Clamps the wanted index into the list: with 3 passes, 5 selects 2 and -1 selects 0.
            // An empty list gives Min(0, -1) = -1, which means no selection.
            passList.SelectedIndex = System.Math.Min(System.Math.Max(selected, 0), passList.Items.Count - 1);
            // With one pass left, Remove is disabled, so the list cannot be emptied from here.
            removeButton.IsEnabled = passList.Items.Count > 1;
        }

        private void Style_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedPassIndex >= 0)
            {
                _controller.OnStyleButtonClicked(SelectedPassIndex);
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            _controller.OnAddClicked();
            // The new pass is the last one, so it becomes the selection.
            ShowPasses(_controller.GetPassCount() - 1);
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            int selected = SelectedPassIndex;
            _controller.OnRemoveClicked();
            ShowPasses(selected);
        }

        private void Up_Click(object sender, RoutedEventArgs e)
        {
            int selected = SelectedPassIndex;
            _controller.OnMoveUpClicked();
            ShowPasses(selected + 1);
        }

        private void Down_Click(object sender, RoutedEventArgs e)
        {
            int selected = SelectedPassIndex;
            _controller.OnMoveDownClicked();
            ShowPasses(selected - 1);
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
