namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// Which layer control a controller drives.
    /// </summary>
    public enum ControllerIdentifier
    {
        LayerControl = 0
    }
}
