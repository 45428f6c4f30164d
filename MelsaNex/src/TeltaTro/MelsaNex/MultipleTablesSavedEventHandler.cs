/*
 * Declares the callback shape for events that pass MultipleTablesSavedEventArgs to subscribers.
 */
namespace TeltaTro.MelsaNex
{
    public delegate void MultipleTablesSavedEventHandler(object sender, MultipleTablesSavedEventArgs e);
}
