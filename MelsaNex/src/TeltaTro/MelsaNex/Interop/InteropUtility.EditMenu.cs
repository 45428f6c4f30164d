using System.Windows;
using System.Windows.Input;

namespace TeltaTro.MelsaNex.Interop
{
    internal static partial class InteropUtility
    {
        /// <summary>
        /// The host's Edit menu items that WPF commands serve.
        /// </summary>
        private static readonly int[] _editMenuItems = { 201, 202, 203, 204, 205, 209 };

        /// <summary>
        /// Enables each Edit menu item whose WPF command the focused element can run.
        /// </summary>
        internal static void MaintainEditMenuForWpfControl(IInputElement focusedElement)
        {
            foreach (int menuitem in _editMenuItems)
            {
                RoutedUICommand command = Module1.GetWpfCommandFromMenuitem(menuitem);
                bool enable = focusedElement != null && command.CanExecute(null, focusedElement);
                Module1.EnableMenu(menuitem, (short)(enable ? 1 : 0));
            }
        }

        /// <summary>
        /// Gives the WPF command of a host menu item the menu item's accelerator.
        /// </summary>
        internal static void SetKeyGestureForWpfCommand(int menuitem, uint accelkey, int virtualKey)
        {
            RoutedUICommand command = Module1.GetWpfCommandFromMenuitem(menuitem);
            if (command != null)
            {
                command.InputGestures.Add(Module1.CreateKeyGesture(accelkey, virtualKey));
            }
        }
    }
}
