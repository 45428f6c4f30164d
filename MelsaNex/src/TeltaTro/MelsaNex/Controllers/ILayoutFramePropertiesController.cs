using TeltaTro.MelsaNex.Controls;

namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// What the layout frame properties dialog asks of its controller.
    /// </summary>
    public interface ILayoutFramePropertiesController
    {
        bool ShowStylePicker(LayoutFrameProperties FrameProperties);

        void ShowDialogHelp();
    }
}
