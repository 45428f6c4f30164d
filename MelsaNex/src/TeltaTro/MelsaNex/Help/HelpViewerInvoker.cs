using System;
using System.ComponentModel;
using System.Diagnostics;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Help
{
    /// <summary>
    /// The help viewer (Qt's help browser, "assistant") that shows the program's help: a program in
    /// the application's folder.
    /// </summary>
    public static class HelpViewerInvoker
    {
        private const string ViewerName = "assistant";

        /// <summary>
        /// Asks the application's open help viewers to close.
        /// </summary>
        public static void CloseHelp()
        {
            string folder = InteropUtility.GetApplicationDirectory();
            foreach (Process viewer in Process.GetProcessesByName(ViewerName))
            {
                using (viewer)
                {
                    try
                    {
                        if (viewer.MainModule.FileName.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                        {
                            viewer.CloseMainWindow();
                        }
                    }
                    catch (Win32Exception)
                    {
                        // A viewer the program may not look into is not the program's.
                    }
                }
            }
        }
    }
}
