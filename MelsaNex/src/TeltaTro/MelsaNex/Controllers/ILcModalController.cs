namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// The modal layer control dialog's controller.
    /// </summary>
    public interface ILcModalController : ILcController
    {
        void OnOK();
    }
}
