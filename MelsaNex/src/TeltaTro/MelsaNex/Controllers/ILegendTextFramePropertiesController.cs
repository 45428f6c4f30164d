namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// What the legend text frame properties dialog asks of its controller.
    /// </summary>
    public interface ILegendTextFramePropertiesController
    {
        int GetTextFrameTextMaxLen();

        void ShowDialogHelp();
    }
}
