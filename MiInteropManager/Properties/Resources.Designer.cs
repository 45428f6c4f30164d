using System.Resources;

namespace MiInteropManager.Properties
{
    /// <summary>
    /// The assembly's strings (Resources.resx), as static properties so XAML can name them with
    /// x:Static.
    /// </summary>
    public class Resources
    {
        private static readonly ResourceManager _resourceManager = new ResourceManager("MiInteropManager.Properties.Resources", typeof(Resources).Assembly);

        public static string LS_MsgBox_ValueBetween
        {
            get { return _resourceManager.GetString("LS_MsgBox_ValueBetween"); }
        }

        public static string LS_MsgBox_ValueGreater
        {
            get { return _resourceManager.GetString("LS_MsgBox_ValueGreater"); }
        }

        public static string LS_MsgBox_ValueLesser
        {
            get { return _resourceManager.GetString("LS_MsgBox_ValueLesser"); }
        }

        public static string LS_MsgBoxTitle_LSException
        {
            get { return _resourceManager.GetString("LS_MsgBoxTitle_LSException"); }
        }

        public static string LS_TxtMsg_ServerStatusAvailable
        {
            get { return _resourceManager.GetString("LS_TxtMsg_ServerStatusAvailable"); }
        }

        public static string LS_TxtMsg_ServerStatusUnavailable
        {
            get { return _resourceManager.GetString("LS_TxtMsg_ServerStatusUnavailable"); }
        }

        public static string LS_TxtMsg_ServerStatusUnknown
        {
            get { return _resourceManager.GetString("LS_TxtMsg_ServerStatusUnknown"); }
        }

        public static string LS_MsgBox_ReadOnlyFolder
        {
            get { return _resourceManager.GetString("LS_MsgBox_ReadOnlyFolder"); }
        }

        public static string LS_MsgBox_InsufficentUserRights
        {
            get { return _resourceManager.GetString("LS_MsgBox_InsufficentUserRights"); }
        }

        public static string LS_SelectLibraryFolder
        {
            get { return _resourceManager.GetString("LS_SelectLibraryFolder"); }
        }
    }
}
