using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// A legend frame: title, subtitle and the visible rows (swatch, label, record count) in the
    /// columns and height requested.
    /// </summary>
    public partial class LegendControl : UserControl, INotifyPropertyChanged
    {
        private int _columnsRequested = 1;
        private double _labelMaxWidth = double.PositiveInfinity;
        private double _bitmapOpacity = 1.0;
        private bool _showRecordCount;
        private Order _labelOrder;
        private TextDecorationCollection _rowsTextDecorations;

        public LegendControl()
        {
            InitializeComponent();
            LegendRows = new ObservableCollection<LegendRowVm>();
            LegendRows.CollectionChanged += delegate
            {
                ShowRows();
            };
            ShowRows();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<LegendRowVm> LegendRows { get; private set; }

        public string Title
        {
            get { return _title.Text; }
            set { SetText(_title, value); }
        }

        public string Subtitle
        {
            get { return _subtitle.Text; }
            set { SetText(_subtitle, value); }
        }

        /// <summary>
        /// The size of a region swatch and the length of a line swatch, in points.
        /// </summary>
        public int RegionSampleWidth { get; set; }

        public int RegionSampleHeight { get; set; }

        public int LineSampleWidth { get; set; }

        public int ColumnsRequested
        {
            get { return _columnsRequested; }
            set { _columnsRequested = value; Changed("ColumnsRequested"); }
        }

        /// <summary>
        /// The height of the rows' area in WPF pixels; 0 lets the rows take what they need.
        /// </summary>
        public double ContainerHeightRequested
        {
            get { return double.IsNaN(_rows.Height) ? 0.0 : _rows.Height; }
            set { _rows.Height = value > 0.0 ? value : double.NaN; }
        }

        public double LabelMaxWidth
        {
            get { return _labelMaxWidth; }
            set { _labelMaxWidth = value; Changed("LabelMaxWidth"); }
        }

        public double BitmapOpacity
        {
            get { return _bitmapOpacity; }
            set { _bitmapOpacity = value; Changed("BitmapOpacity"); }
        }

        public bool ShowRecordCount
        {
            get { return _showRecordCount; }
            set { _showRecordCount = value; Changed("ShowRecordCount"); }
        }

        /// <summary>
        /// The rows come in ascending order; descending shows them the other way round.
        /// </summary>
        public Order LabelOrder
        {
            get { return _labelOrder; }
            set { _labelOrder = value; ShowRows(); }
        }

        public TextDecorationCollection RowsTextDecorations
        {
            get { return _rowsTextDecorations; }
        }

        public void SetTitleFont(string fontFamily, double size, bool italic, bool underline, Color color)
        {
            WpfHelper.ApplyFont(_title, fontFamily, size, italic, color);
            _title.TextDecorations = underline ? TextDecorations.Underline : null;
        }

        public void SetSubtitleFont(string fontFamily, double size, bool italic, bool underline, Color color)
        {
            WpfHelper.ApplyFont(_subtitle, fontFamily, size, italic, color);
            _subtitle.TextDecorations = underline ? TextDecorations.Underline : null;
        }

        public void SetRowsFont(string fontFamily, double size, bool italic, bool underline, Color color)
        {
            WpfHelper.ApplyFont(_rows, fontFamily, size, italic, color);
            _rowsTextDecorations = underline ? TextDecorations.Underline : null;
            Changed("RowsTextDecorations");
        }

        private static void SetText(TextBlock block, string text)
        {
            block.Text = text;
            block.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Lists the visible rows anew, in the order shown.
        /// </summary>
        public void ShowRows()
        {
            _rows.ItemsSource = DisplayRows.Where(row => row.Visible).ToList();
        }

        /// <summary>
        /// The rows in the order the legend shows them.
        /// </summary>
        public IList<LegendRowVm> DisplayRows
        {
            get { return _labelOrder == Order.LD_SORT_NUMERIC_DESCEND ? LegendRows.Reverse().ToList() : LegendRows; }
        }

        private void Changed(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
