/*
 * Declares the callback shape for events that pass MultipleWindowEventArgs to subscribers.
 */
namespace TeltaTro.MelsaNex
{
    public delegate void MultipleWindowEventHandler(object sender, MultipleWindowEventArgs e);
}
