using System.Windows.Input;

namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// The commands of a layout's context menu, and the frame the menu is for.
    /// </summary>
    public interface ILayoutCommand
    {
        ICommand PageSetupCommand { get; }

        ICommand FitLayoutInWindowCommand { get; }

        ICommand ToggleActiveStateCommand { get; }

        ICommand BringToFrontCommand { get; }

        ICommand SendToBackCommand { get; }

        ICommand FramePropertiesCommand { get; }

        ICommand TextStyleCommand { get; }

        ICommand AddLegendsCommand { get; }

        ICommand RefreshLegendsCommand { get; }

        ICommand ModifyThematicCommand { get; }

        object ContextMenuTarget { get; }
    }
}
