/*
 * Declares the handler signature for events that carry LayerEventArgs.
 */
namespace TeltaTro.MelsaNex
{
    public delegate void LayerEventHandler(object sender, LayerEventArgs e);
}
