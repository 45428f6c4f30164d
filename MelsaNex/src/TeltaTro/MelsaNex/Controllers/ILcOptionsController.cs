/*
 * Contract for an options dialog shown over a parent window, whose settings are read back
 * afterwards with GetOptionsInfo.
 */
using System;
using TeltaTro.MelsaNex.Dialogs;

namespace TeltaTro.MelsaNex.Controllers
{
    public interface ILcOptionsController
    {
        bool InvokeView(IntPtr hWndParent);

        LcOptionsInfo GetOptionsInfo();

        void ShowHelp();
    }
}
