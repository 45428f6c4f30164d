/*
 * Declares the handler signature for events that carry MapDrawEventArgs.
 */
namespace TeltaTro.MelsaNex
{
    public delegate void MapDrawEventHandler(object sender, MapDrawEventArgs e);
}
