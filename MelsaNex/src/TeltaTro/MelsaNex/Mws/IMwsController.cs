namespace TeltaTro.MelsaNex.Mws
{
    /// <summary>
    /// The controller a workspace reader works for.
    /// </summary>
    public interface IMwsController
    {
    }
}
