using System;
using System.Windows.Input;

namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// What the host asks of any legend designer: to redraw its swatches or reference samples, to
    /// read its styles anew and to run an edit command.
    /// </summary>
    public interface ILegendDesignerController
    {
        bool UpdateSwatches(UIntPtr hParentVL);

        bool UpdateReferenceSamples();

        bool OnCommand(RoutedCommand command);

        bool RefreshStyles(UIntPtr hParentVL);

        bool RefreshStyles();
    }
}
