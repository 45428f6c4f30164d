using System;
using TeltaTro.MelsaNex.Dialogs;

namespace TeltaTro.MelsaNex.Controllers
{
    public interface ILcHotlinkPropsController
    {
        /// <summary>
        /// Set when confirmed hotlinks are to be written into the table's metadata whenever that
        /// can be done.
        /// </summary>
        bool AlwaysWriteMetaData { get; set; }

        bool CanWriteMetaData();

        LcHotlinkPropsInfo GetHotlinkInfo();

        bool InvokeView(IntPtr hWndParent);
    }
}
