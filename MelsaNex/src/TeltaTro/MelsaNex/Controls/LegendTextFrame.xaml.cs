using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// A text frame of a legend designer (a title frame or free text).
    /// </summary>
    public partial class LegendTextFrame : UserControl
    {
        public LegendTextFrame()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return _text.Text; }
            set { _text.Text = value; }
        }

        public void SetTitleFont(string fontFamily, double size, bool italic, bool underline, Color color)
        {
            WpfHelper.ApplyFont(_text, fontFamily, size, italic, color);
            _text.TextDecorations = underline ? TextDecorations.Underline : null;
        }
    }
}
