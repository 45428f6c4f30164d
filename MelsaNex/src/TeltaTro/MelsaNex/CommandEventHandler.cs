/*
 * Delegate type for command handlers, given the sender and a CommandEventArgs.
 */
namespace TeltaTro.MelsaNex
{
    public delegate void CommandEventHandler(object sender, CommandEventArgs e);
}
