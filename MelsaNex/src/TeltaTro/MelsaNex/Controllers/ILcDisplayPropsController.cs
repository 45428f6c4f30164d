/*
 * Contract for a display-properties dialog shown over a parent window and opened on a given tab.
 */
using System;

namespace TeltaTro.MelsaNex.Controllers
{
    public interface ILcDisplayPropsController
    {
        bool InvokeView(IntPtr hWndParent, int nActiveTab);
    }
}
