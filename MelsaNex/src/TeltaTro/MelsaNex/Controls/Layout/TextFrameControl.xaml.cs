using System.Windows.Controls;

namespace TeltaTro.MelsaNex.Controls.Layout
{
    /// <summary>
    /// A text frame of a page layout.
    /// </summary>
    public partial class TextFrameControl : UserControl
    {
        public TextFrameControl()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return _text.Text; }
            set { _text.Text = value; }
        }
    }
}
