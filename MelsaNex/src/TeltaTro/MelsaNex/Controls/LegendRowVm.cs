using System.ComponentModel;
using System.Windows.Media;

namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// One row of a legend: its label, record count, style and the swatch drawn of the style, as a
    /// bitmap or, when DisplayAsDrawing, as a vector drawing.
    /// </summary>
    public class LegendRowVm : INotifyPropertyChanged
    {
        private readonly uint _hStyleDefs;
        private System.Drawing.Bitmap _styleSwatch;
        private SwatchDrawing _swatchDrawing;
        private double _swatchWidth;
        private double _swatchHeight;
        private string _text;
        private bool _visible = true;

        /// <param name="hStyleDefs">The row's style (TOOL_SETTINGS handle).</param>
        /// <param name="styleType">eSTYLE_TYPE, or 5 for a collection of the parts in collectionFlags.</param>
        public LegendRowVm(string text, int recordCount, uint hStyleDefs, int styleType, int collectionFlags)
        {
            Text = text;
            RecordCount = recordCount;
            _hStyleDefs = hStyleDefs;
            StyleType = styleType;
            CollectionFlags = collectionFlags;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Text
        {
            get { return _text; }
            set { _text = value; Changed("Text"); }
        }

        /// <summary>
        /// Whether the legend shows the row.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; Changed("Visible"); }
        }

        public int RecordCount { get; private set; }

        public int StyleType { get; private set; }

        public int CollectionFlags { get; private set; }

        public bool DisplayAsDrawing { get; set; }

        public TeltaTro.MelsaNex.Interop.ToolSettingsWrapper GetStyleDefs()
        {
            return _hStyleDefs != 0 ? new TeltaTro.MelsaNex.Interop.ToolSettingsWrapper((System.UIntPtr)_hStyleDefs) : null;
        }

        public System.Drawing.Bitmap StyleSwatch
        {
            get { return _styleSwatch; }
            set { _styleSwatch = value; Changed("Swatch"); }
        }

        public SwatchDrawing SwatchDrawing
        {
            get { return _swatchDrawing; }
            set { _swatchDrawing = value; Changed("Swatch"); }
        }

        public double SwatchWidth
        {
            get { return _swatchWidth; }
            set { _swatchWidth = value; Changed("SwatchWidth"); }
        }

        public double SwatchHeight
        {
            get { return _swatchHeight; }
            set { _swatchHeight = value; Changed("SwatchHeight"); }
        }

        /// <summary>
        /// What the legend shows as the row's swatch.
        /// </summary>
        public ImageSource Swatch
        {
            get
            {
                if (DisplayAsDrawing && _swatchDrawing != null)
                {
                    return new DrawingImage(_swatchDrawing.Drawing);
                }
                return _styleSwatch != null ? WpfHelper.ToBitmapSource(_styleSwatch) : null;
            }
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
