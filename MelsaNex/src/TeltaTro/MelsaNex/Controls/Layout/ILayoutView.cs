using System;
using System.Collections.Generic;

namespace TeltaTro.MelsaNex.Controls.Layout
{
    /// <summary>
    /// The page of a layout window as its controller drives it: the frames in z-order (a frame's
    /// id is its place), the page and its zoom, and what the user does with the frames.
    /// </summary>
    public interface ILayoutView
    {
        /// <summary>
        /// Draws frame id again; true when it is shown.
        /// </summary>
        bool RefreshItem(int id);

        IList<DesignerItem> Frames { get; }

        /// <summary>
        /// Shows these frames, in this order, in place of those shown.
        /// </summary>
        void ShowItems(IList<LayoutItem> items);

        void AddItem(LayoutItem item, int index);

        void RemoveItem(LayoutItem item);

        void MoveItem(LayoutItem item, int index);

        /// <summary>
        /// Shows what changed of the frame: place, size, rotation, style, state or content.
        /// </summary>
        void UpdateItem(LayoutItem item);

        void SetPage(double width, double height, double leftMargin, double topMargin, double rightMargin, double bottomMargin);

        /// <summary>
        /// Shows the page at zoom percent; false for a zoom of 0 or less.
        /// </summary>
        bool SetZoom(double zoom);

        /// <summary>
        /// Scrolls the page point (inches) to the middle of the window; false for a point off the
        /// page.
        /// </summary>
        bool CenterOn(double x, double y);

        void FitPage();

        /// <summary>
        /// The size (inches) the frame's content takes; false for a frame whose content has no size
        /// of its own.
        /// </summary>
        bool MeasureContent(LayoutItem item, out double width, out double height);

        void FocusItem(LayoutItem item);

        /// <summary>
        /// A frame was clicked (with Ctrl when the flag is set).
        /// </summary>
        event Action<LayoutItem, bool> ItemClicked;

        event Action<LayoutItem> ItemDoubleClicked;

        /// <summary>
        /// A frame was dragged by (dx, dy) inches.
        /// </summary>
        event Action<LayoutItem, double, double> ItemDragged;

        /// <summary>
        /// The context menu was asked for on a frame, or on the page (null).
        /// </summary>
        event Action<LayoutItem> ContextMenuRequested;
    }
}
