using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// The stacked style dialog's controller as its view calls it.
    /// </summary>
    public interface IMultiPassStyleController
    {
        ToolSettingsWrapperList GetToolSettings();

        int GetPassCount();

        bool IsSymbolStyle();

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
