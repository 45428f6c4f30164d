/*
 * Declares the callback shape for events that pass WindowEventArgs to subscribers.
 */
namespace TeltaTro.MelsaNex
{
    public delegate void WindowEventHandler(object sender, WindowEventArgs e);
}
