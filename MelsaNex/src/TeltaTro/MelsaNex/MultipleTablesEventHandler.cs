/*
 * Declares the callback shape for events that pass MultipleTableEventArgs to subscribers.
 */
namespace TeltaTro.MelsaNex
{
    public delegate void MultipleTablesEventHandler(object sender, MultipleTableEventArgs e);
}
