/*
 * Declares the callback shape for events that pass TableRenameEventArgs to subscribers.
 */
namespace TeltaTro.MelsaNex
{
    public delegate void TableRenameEventHandler(object sender, TableRenameEventArgs e);
}
