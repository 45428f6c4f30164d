using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The callback object that TeltaTroApplication registers with the host; it forwards each host
    /// notification to the application's events.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class TeltaTroCallBack : ITeltaTroCallback
    {
        public TeltaTroApplication TeltaTroApplication { get; set; }

        public int WindowContentsChanged(uint windowID)
        {
            TeltaTroApplication.OnWindowContentsChanged(windowID);
            return 0;
        }

        public int SetStatusText(string text)
        {
            TeltaTroApplication.OnStatusBarTextChanged(text);
            return 0;
        }

        /// <summary>
        /// The host sends the id of the clicked menu item as the command-info string.
        /// </summary>
        public void MenuItemHandler(string commandInfo)
        {
            uint id;
            if (uint.TryParse(commandInfo, out id))
            {
                TeltaTroApplication.OnMenuItemClick(id);
            }
        }
    }
}
