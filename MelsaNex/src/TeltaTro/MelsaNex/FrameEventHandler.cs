/*
 * Declares the delegate type that handlers of frame events match, receiving the sender and a
 * FrameEventArgs.
 */
namespace TeltaTro.MelsaNex
{
    public delegate void FrameEventHandler(object sender, FrameEventArgs e);
}
