using System.Windows.Interop;
using TeltaTro.MelsaNex;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Interop;

internal partial class Module1
{
    /// <summary>
    /// Shows the table list pane (dock window 29). The first call makes the pane's view in a
    /// window of its own, its controller, and registers the window with the docking manager, as
    /// ShowBgDialog does for the geocode pane.
    /// </summary>
    unsafe static internal void ShowTlvDialog(short bReparent)
    {
        if (!DialogControllers.bTlvStarted)
        {
            InteropUtility.ShowWaitCursor();

            if (0 == bReparent)
            {
                HwndSource source = new HwndSource(new HwndSourceParameters("TableList"));
                TlvControl view = new TlvControl();
                source.RootVisual = view;
                DialogControllers.TlvController = new TlvController(EventBroker.GetEventBroker(), source, view);
                RegisterDockWindow((HWND__*)source.Handle.ToPointer(), 29, 1, 1);
                DialogControllers.bTlvStarted = true;
            }
        }

        ShowDockWindow(29);
    }
}
