using System.Windows;

namespace TeltaTro.MelsaNex.Base
{
    /// <summary>
    /// The base of the program's modal WPF dialogs; they are shown over the host's window with the
    /// ShowModalDialog extension and end with Close or by setting DialogResult.
    /// </summary>
    public class WpfModalDialog : Window
    {
    }
}
