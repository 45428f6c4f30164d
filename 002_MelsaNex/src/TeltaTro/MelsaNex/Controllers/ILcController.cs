namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// The layer control's controller as its view calls it.
    /// </summary>
    public interface ILcController
    {
    }
}
