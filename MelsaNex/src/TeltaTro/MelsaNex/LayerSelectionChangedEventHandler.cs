/*
 * Declares the handler signature for events that carry LayerSelectionChangedEventArgs.
 */
namespace TeltaTro.MelsaNex
{
    public delegate void LayerSelectionChangedEventHandler(object sender, LayerSelectionChangedEventArgs e);
}
