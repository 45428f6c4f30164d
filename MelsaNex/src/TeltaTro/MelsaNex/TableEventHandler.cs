/*
 * Declares the callback shape for events that pass TableEventArgs to subscribers.
 */
namespace TeltaTro.MelsaNex
{
    public delegate void TableEventHandler(object sender, TableEventArgs e);
}
