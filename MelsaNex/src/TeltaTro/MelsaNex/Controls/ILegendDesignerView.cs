using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// The legend designer window: its legend and text frames placed on a page (positions in WPF
    /// units), the frames selected, the guidelines, grid and toolbar.
    /// </summary>
    public interface ILegendDesignerView
    {
        LegendDesignerController Controller { get; set; }

        /// <summary>
        /// The page with the frames, as it prints.
        /// </summary>
        FrameworkElement FramesVisual { get; }

        /// <summary>
        /// The size of the part of the page the window shows.
        /// </summary>
        Size VisibleSize { get; }

        IList<FrameworkElement> SelectedFrames { get; }

        void AddFrame(FrameworkElement frame, Point position);

        void RemoveFrame(FrameworkElement frame);

        Point GetFramePosition(FrameworkElement frame);

        void SetFramePosition(FrameworkElement frame, Point position);

        /// <summary>
        /// Makes the frame the only one selected.
        /// </summary>
        void SelectFrame(FrameworkElement frame);

        /// <summary>
        /// Adds a guideline across the middle of the part shown; the user drags it where it goes.
        /// </summary>
        void AddGuideline(bool horizontal);

        /// <summary>
        /// The guidelines' places: the y of the horizontal ones or the x of the vertical ones.
        /// </summary>
        IList<double> GetGuidelines(bool horizontal);

        void RemoveAllGuidelines();

        void ShowGuidelines(bool show, Color color);

        void SetGrid(Color color, bool show, bool snap);

        void ShowToolBar(bool show);

        /// <summary>
        /// Shows or hides what only the designer shows (selection, guidelines, grid), as for
        /// printing.
        /// </summary>
        void ShowDesignMarks(bool show);
    }
}
