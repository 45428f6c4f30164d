using System.Collections.Generic;
using TeltaTro.MelsaNex.Controls;

namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// What a legend designer keeps of one legend frame besides its legend: its fonts as the host
    /// gave them and whether they were changed since, the column and label expression its rows were
    /// made by, and its rows in the order of the layer's styles.
    /// </summary>
    public class LegendDesignerFrame
    {
        public XFONT TitleFont;
        public XFONT SubtitleFont;
        public XFONT RowsFont;
        public bool TitleFontEdited;
        public bool SubtitleFontEdited;
        public string Column;
        public string Label;
        public List<LegendRowVm> Rows = new List<LegendRowVm>();
    }
}
