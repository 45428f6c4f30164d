using System;
using System.Windows.Controls;
using System.Windows.Input;
using TeltaTro.MelsaNex.Controls;

namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// What the host asks of the controller of a layout window. A frame's id is its place in the
    /// layout's z-order (0 at the back); frames of host windows are named by the window.
    /// </summary>
    public interface ILayoutController
    {
        bool OnCommand(RoutedCommand command);

        bool AddShape(UIntPtr hLayoutShapeFrameSpec);

        bool AddFrame(IntPtr frameWin, bool bClone, LayoutFrameProperties frameProps);

        bool AddFrame(UserControl control, LayoutFrameProperties frameProps);

        bool ReplaceFrame(int frameId, UserControl control);

        void ActivateFrame(IntPtr frameWin, bool bActivate);

        void MakeAllInactive(object except);

        void DeselectAll();

        void SelectAll();

        void SelectFrame(int frameWin, bool bFrameActive);

        void SelectOnlyLastItem();

        void InvalidateContent(IntPtr itemWin);

        int NumItems { get; }

        double? GetItemAspectRatio(int itemId);

        bool SetItemPosition(int itemId, ref double x, ref double y);

        bool SetItemWidthAndHeight(int itemId, ref double width, ref double height);

        bool SetItemWidth(int itemId, double width);

        bool SetItemHeight(int itemId, double height);

        bool ItemUpdate(int itemId);

        IntPtr GetItemWin(int itemId);

        IntPtr GetItemLegendDesignerWin(int itemId);

        int GetItemLegendFrameId(int itemId);

        int GetItemType(int itemId);

        unsafe bool GetFrameName(int frameId, sbyte* szNameBuf, int nBufLen);

        unsafe bool SetFrameName(int frameId, sbyte* szName);
    }
}
