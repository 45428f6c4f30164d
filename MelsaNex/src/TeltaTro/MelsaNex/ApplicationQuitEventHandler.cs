/*
 * Delegate type for a quit handler, given the sender and the interactive flag.
 */
namespace TeltaTro.MelsaNex
{
    public delegate void ApplicationQuitEventHandler(object sender, bool interactive);
}
