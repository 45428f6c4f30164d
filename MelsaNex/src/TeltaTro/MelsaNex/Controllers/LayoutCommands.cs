/*
 * Builds the ICommand objects for a layout's context menu from the actions handed in, and keeps
 * them by the host's menu ids so the host's items can be enabled. The page setup and fit-in-window
 * commands ignore their target and can always run. Every other command runs only on a LayoutItem
 * target that passes its own check. ContextMenuTarget must be set before UpdateMenuState, which
 * asks each command's CanExecute with that target and enables or disables the matching menu item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using TeltaTro.MelsaNex.Controls;
using TeltaTro.MelsaNex.Controls.Layout;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// The commands of a layout's context menu over its controller's actions: page setup and fit
    /// take no frame; the others act on a frame of the kind they are for.
    /// </summary>
    public class LayoutCommands : ILayoutCommand
    {
        /// <summary>
        /// The host's menu ids of the commands (those it runs them by).
        /// </summary>
        private const int PageSetup = 2903, FitLayout = 2904, ToggleActive = 2905, BringToFront = 2906, SendToBack = 2907,
                  FrameProperties = 2908, TextStyle = 2909, AddLegends = 2910, RefreshLegends = 2911, MapProperties = 2912;

        /// <summary>
        /// Menu id to command, filled once in the constructor; UpdateMenuState walks exactly these
        /// entries.
        /// </summary>
        private readonly Dictionary<int, ICommand> _menuCommands;

        public LayoutCommands(Action pageSetup, Action fitLayoutInWindow, Action<LayoutItem> toggleActiveState,
            Action<LayoutItem> bringToFront, Action<LayoutItem> sendToBack, Action<LayoutItem> frameProperties,
            Action<LayoutItem> textStyle, Action<LayoutItem> addLegends, Action<LayoutItem> refreshLegends,
            Action<LayoutItem> modifyThematic)
        {
            // The page commands drop their target, so they stay enabled even when
            // ContextMenuTarget is null, which stands for the page.
            PageSetupCommand = new LayoutActionCommand(target => pageSetup(), target => true);
            FitLayoutInWindowCommand = new LayoutActionCommand(target => fitLayoutInWindow(), target => true);
            // Toggling the active state needs a frame with a native window; a frame whose Window
            // is IntPtr.Zero leaves the item disabled.
            ToggleActiveStateCommand = FrameCommand(toggleActiveState, item => item.Window != IntPtr.Zero);
            BringToFrontCommand = FrameCommand(bringToFront, item => true);
            SendToBackCommand = FrameCommand(sendToBack, item => true);
            FramePropertiesCommand = FrameCommand(frameProperties, item => true);
            TextStyleCommand = FrameCommand(textStyle, item => item.Type == LayoutItemType.Text);
            // Adding legends and changing the thematic both need a frame that shows a map window
            // (see IsMapFrame); the thematic command is listed under the MapProperties menu id.
            AddLegendsCommand = FrameCommand(addLegends, IsMapFrame);
            RefreshLegendsCommand = FrameCommand(refreshLegends, item => item.Type == LayoutItemType.Legend);
            ModifyThematicCommand = FrameCommand(modifyThematic, IsMapFrame);
            _menuCommands = new Dictionary<int, ICommand>
            {
                { PageSetup, PageSetupCommand }, { FitLayout, FitLayoutInWindowCommand }, { ToggleActive, ToggleActiveStateCommand },
                { BringToFront, BringToFrontCommand }, { SendToBack, SendToBackCommand }, { FrameProperties, FramePropertiesCommand },
                { TextStyle, TextStyleCommand }, { AddLegends, AddLegendsCommand }, { RefreshLegends, RefreshLegendsCommand },
                { MapProperties, ModifyThematicCommand }
            };
        }

        public ICommand PageSetupCommand { get; private set; }

        public ICommand FitLayoutInWindowCommand { get; private set; }

        public ICommand ToggleActiveStateCommand { get; private set; }

        public ICommand BringToFrontCommand { get; private set; }

        public ICommand SendToBackCommand { get; private set; }

        public ICommand FramePropertiesCommand { get; private set; }

        public ICommand TextStyleCommand { get; private set; }

        public ICommand AddLegendsCommand { get; private set; }

        public ICommand RefreshLegendsCommand { get; private set; }

        public ICommand ModifyThematicCommand { get; private set; }

        /// <summary>
        /// The frame the context menu is for (a LayoutItem); null for the page.
        /// </summary>
        public object ContextMenuTarget { get; set; }

        /// <summary>
        /// Enables the host's menu items of the commands that can act on the menu's frame.
        /// </summary>
        public void UpdateMenuState()
        {
            foreach (KeyValuePair<int, ICommand> command in _menuCommands)
            {
                // The host takes 1 to enable and 0 to disable; for example, with a text frame as
                // the target, TextStyle gets 1 while RefreshLegends and AddLegends get 0.
                InteropUtility.EnableMenu(command.Key, (short)(command.Value.CanExecute(ContextMenuTarget) ? 1 : 0));
            }
        }

        private static ICommand FrameCommand(Action<LayoutItem> action, Predicate<LayoutItem> canAct)
        {
            // The type test runs before canAct, so the per-command predicates never see a null
            // target or one that is not a LayoutItem.
            return new LayoutActionCommand(target => action((LayoutItem)target), target => target is LayoutItem && canAct((LayoutItem)target));
        }

        private static bool IsMapFrame(LayoutItem item)
        {
            // A map frame is a window-type item with a native window that the host reports as
            // WIN_MAPPER; the handle is tested first, so the host is never asked about a zero
            // handle.
            return item.Type == LayoutItemType.Window && item.Window != IntPtr.Zero
                && InteropUtility.GetWindowType(item.Window.ToInt32()) == Win_Types.WIN_MAPPER;
        }
    }
}
