/*
 * Declares the handler signature for events that carry LibraryServiceEventArgs.
 */
namespace TeltaTro.MelsaNex
{
    public delegate void LibraryServiceEventHandler(object sender, LibraryServiceEventArgs e);
}
