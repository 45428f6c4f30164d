/*
 * Declares the handler signature taking a sender and StatusBarTextChangedEventArgs.
 */
namespace TeltaTro.MelsaNex.Interop
{
  public delegate void StatusBarTextChangedEventHandler(object sender, StatusBarTextChangedEventArgs e);
}
