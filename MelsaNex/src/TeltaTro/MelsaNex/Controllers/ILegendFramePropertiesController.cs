using System.Collections.Generic;

namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// What the legend frame properties dialog asks of its controller.
    /// </summary>
    public interface ILegendFramePropertiesController
    {
        IEnumerable<string> GetPaperUnitsList();

        int GetPaperUnitIndex(int curUnit);

        short GetPaperUnits(int index);

        void ShowDialogHelp();
    }
}
