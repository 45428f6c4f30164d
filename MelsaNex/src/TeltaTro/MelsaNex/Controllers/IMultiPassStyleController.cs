namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// The stacked style dialog's controller as its view calls it.
    /// </summary>
    public interface IMultiPassStyleController
    {
        int GetPassCount();

        bool IsLineStyle();

        bool IsRegionStyle();

        void OnMoveUpClicked();

        void OnMoveDownClicked();

        void OnAddClicked();

        void OnRemoveClicked();

        bool OnStyleButtonClicked(int styleIndex);

        void OnOK();

        void ShowHelp();
    }
}
