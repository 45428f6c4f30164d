/*
 * Keeps the legend frames a MapLegendProvider builds from the host's legend designer document,
 * plus the text frames added beside them, and answers the host's many per-frame queries and edits.
 * Each legend is paired in _frames with a LegendDesignerFrame holding its fonts, column, label and
 * its rows in the layer's style order, while the LegendControl holds the rows in the order shown;
 * text frames keep their fonts in _textFonts. With a view, the frames in _shown are on the page,
 * and their page position wins over the stored one; without a view only stored positions count.
 * Most edits end with RefreshAutoArrange, which lays everything out again unless the document's
 * layout is -1. Positions are stored in inches and scaled by WpfHelper.GetWpfDeviceIndPixel on the
 * page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using TeltaTro.MelsaNex.Controls;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// A legend designer: the legend frames its provider makes of the host's legend designer
    /// document and the text frames added to them, shown on the designer window's page (when it has
    /// one) and laid out, edited, queried and written to a workspace for the host. Legend frames
    /// are known by their provider key, text frames by their place among the text frames;
    /// positions and sizes are in inches.
    /// </summary>
    public unsafe class LegendDesignerController : ILegendDesignerController, IDisposable
    {
        /// <summary>
        /// Inches from the page's top-left corner where automatic layout starts, and where a text
        /// frame with no legend above it is put.
        /// </summary>
        private const double Margin = 0.25;
        /// <summary>
        /// Inches left between frames in automatic layout, and also how far above its legend a new
        /// title frame is placed.
        /// </summary>
        private const double Gap = 0.25;
        /// <summary>
        /// The workspace version a legend clause needs once it writes Row lines; GetFrameClause
        /// raises the caller's version to at least this.
        /// </summary>
        private const int RowSettingsWorVersion = 1500;
        /// <summary>
        /// Designers by window id, shared by all instances and filled by RegisterWindow; an entry
        /// stays until UnregisterWindow removes it, even after its designer is disposed.
        /// </summary>
        private static readonly Dictionary<int, LegendDesignerController> s_controllers = new Dictionary<int, LegendDesignerController>();
        /// <summary>
        /// The designer's window id; AddFrames activates it before running the host's add-frames
        /// command.
        /// </summary>
        private readonly int _win;
        /// <summary>
        /// Null for a designer made by the layout-only constructor; when set, it is disposed with
        /// the designer.
        /// </summary>
        private readonly HwndSource _hwndSource;
        /// <summary>
        /// Null when the designer has no page; almost every method that touches the page checks it
        /// first and then does nothing or reports false or 0.
        /// </summary>
        private readonly ILegendDesignerView _view;
        private readonly MapLegendProvider _provider;
        /// <summary>
        /// Per legend, what the designer keeps beside the LegendControl: its fonts, column, label,
        /// and Rows in the layer's style order, which is the order that RowID and styleID index
        /// into when default ordering is used. The keys are the provider's LegendInfo objects;
        /// CreateFrames drops the entries of legends the provider no longer has.
        /// </summary>
        private readonly Dictionary<LegendInfo, LegendDesignerFrame> _frames = new Dictionary<LegendInfo, LegendDesignerFrame>();
        /// <summary>
        /// The font of each text frame, since the provider's text frame is only handed a font when
        /// its text or font is set. AddTextFrame adds the entry, RemoveSelectedTitlesFrames drops
        /// it, and the lookups index the dictionary directly.
        /// </summary>
        private readonly Dictionary<TextFrameInfo, XFONT> _textFonts = new Dictionary<TextFrameInfo, XFONT>();
        /// <summary>
        /// Text frames whose font was once set to a different one; TextFrameTextFontEdited answers
        /// from this set.
        /// </summary>
        private readonly HashSet<TextFrameInfo> _textFontsEdited = new HashSet<TextFrameInfo>();
        /// <summary>
        /// Host handles of the style copies made by SetFrameSwatchStyle with falloc2; rows draw
        /// from these copies, and Dispose frees them.
        /// </summary>
        private readonly List<uint> _styleCopies = new List<uint>();
        /// <summary>
        /// Frames currently on the view's page. Show, Hide and Place act only through this list,
        /// and Position reads the page only for frames that are in it.
        /// </summary>
        private readonly List<FrameworkElement> _shown = new List<FrameworkElement>();
        /// <summary>
        /// These page settings are kept even without a view, so InitializeView can apply them
        /// later; the colours are native values, converted with NativeToClrColor when applied.
        /// </summary>
        private bool _guidelinesVisible = true;
        private uint _guidelineColor = 0xff0000;
        private bool _gridVisible;
        private bool _snapToGrid;
        private uint _gridColor = 0xc0c0c0;
        private bool _toolBarVisible = true;

        /// <summary>
        /// The designer of a window: view is the window's page, whose frames InitializeView makes.
        /// </summary>
        public LegendDesignerController(HwndSource hwndSource, ILegendDesignerView view, MapLegendProvider provider)
        {
            // The window id comes from the provider; no frames are made here, since InitializeView
            // makes them once the page is ready.
            _win = provider.GetLegendDesignerWindow();
            _hwndSource = hwndSource;
            _view = view;
            _provider = provider;
            // Links the view back to this controller; Dispose clears the link again.
            _view.Controller = this;
        }

        /// <summary>
        /// A designer without a window of its own (its legends go to a layout): its frames are made
        /// at once.
        /// </summary>
        public LegendDesignerController(int win, MapLegendProvider provider)
        {
            _win = win;
            _provider = provider;
            // Without a page the frames are made at once from the document's spec, so a layout can
            // show the provider's legends; nothing is shown or laid out.
            CreateFrames(Document->spec);
        }

        private LEGEND_DESIGNER_DOC* Document
        {
            // Read from the provider on every access rather than kept; the spec, map window,
            // default frame and layout setting all live in this native document.
            get { return (LEGEND_DESIGNER_DOC*)_provider.GetLegendDesignerDoc(); }
        }

        #region The designers of the windows

        public static void RegisterWindow(int win, LegendDesignerController controller)
        {
            // Replaces any designer already registered for the window.
            s_controllers[win] = controller;
        }

        public static void UnregisterWindow(int win)
        {
            // A window with no entry is simply ignored.
            s_controllers.Remove(win);
        }

        public static LegendDesignerController GetController(int win)
        {
            LegendDesignerController controller;
            // Null when no designer is registered for the window.
            s_controllers.TryGetValue(win, out controller);
            return controller;
        }

        #endregion

        /// <summary>
        /// Makes the frames of the document and puts them on the page, laid out as the document
        /// says; false without a page.
        /// </summary>
        public bool InitializeView()
        {
            // A layout-only designer has no page, so it is never initialized here.
            if (_view == null)
            {
                return false;
            }
            // Order matters here: the frames must exist before ShowFrames puts them on the page,
            // and they must be on the page before RefreshAutoArrange, so the layout can read and
            // set their page positions.
            CreateFrames(Document->spec);
            // The guideline, grid and toolbar settings kept before the view existed are applied
            // now.
            _view.ShowGuidelines(_guidelinesVisible, InteropUtility.NativeToClrColor(_guidelineColor));
            _view.SetGrid(InteropUtility.NativeToClrColor(_gridColor), _gridVisible, _snapToGrid);
            _view.ShowToolBar(_toolBarVisible);
            ShowFrames();
            RefreshAutoArrange();
            return true;
        }

        public ILegendDesignerView GetLegendDesignerView()
        {
            return _view;
        }

        /// <summary>
        /// The provider of the designer's frames, which a layout shows when the designer has no page.
        /// </summary>
        public MapLegendProvider GetLegendProvider()
        {
            return _provider;
        }

        /// <summary>
        /// Gives the legends of another provider of the designer's document (a layout's, as the
        /// designer's own frames are on its page) the designer's edits: those it removed go, the
        /// others take its places, visibility, titles, fonts, columns, height, order and rows (their
        /// order, text and hiding); and it gets copies of the designer's text frames.
        /// </summary>
        public void CopyFrames(MapLegendProvider provider)
        {
            // Only the designer's legends that have a LegendDesignerFrame take part, and each can
            // match at most one target legend, since it is taken out of this list once used.
            List<LegendInfo> designed = Enumerable.Range(0, _provider.NumLegends()).Select(i => _provider.GetLegendInfo(i)).Where(_frames.ContainsKey).ToList();
            // The target's legends are listed before the loop, so the legends destroyed inside it
            // cannot shift the indexes still to be read.
            foreach (LegendInfo info in Enumerable.Range(0, provider.NumLegends()).Select(i => provider.GetLegendInfo(i)).ToList())
            {
                // Legends are matched by map layer, and a target legend with no unused designed
                // legend of its layer is destroyed. For example, with designer layers A and B and
                // target layers A, A and C, the first A is matched, while the second A and C are
                // destroyed.
                LegendInfo source = designed.FirstOrDefault(candidate => candidate.hMapLayer == info.hMapLayer);
                if (source == null)
                {
                    provider.DestroyLegendInfo(info);
                    continue;
                }
                designed.Remove(source);
                LegendDesignerFrame frame = _frames[source];
                LegendControl from = source.pLegendControl, to = info.pLegendControl;
                // Position takes the frame's place on the designer's page when it is shown there,
                // so the target gets the place the user dragged the frame to.
                DPNT position = Position(from, source.posX, source.posY);
                info.posX = position.x;
                info.posY = position.y;
                to.Visibility = from.Visibility;
                to.Title = from.Title;
                to.Subtitle = from.Subtitle;
                // Fonts come from the designer's LegendDesignerFrame and are handed to the
                // provider by the address of local copies.
                XFONT titleFont = frame.TitleFont, subtitleFont = frame.SubtitleFont, rowsFont = frame.RowsFont;
                provider.SetTitleFont(to, &titleFont);
                provider.SetSubtitleFont(to, &subtitleFont);
                provider.SetRowsFont(to, &rowsFont);
                to.ColumnsRequested = from.ColumnsRequested;
                to.ContainerHeightRequested = from.ContainerHeightRequested;
                to.LabelOrder = from.LabelOrder;
                // Both legends' rows were made in the order of the layer's styles (frame.Rows).
                List<LegendRowVm> rows = to.LegendRows.ToList();
                // Rows are copied only when both legends have the same count; otherwise the target
                // keeps its rows as they were made. For each designer row in shown order, the
                // target's row at the same style index is reused with the designer's text and
                // visibility. For example, a designer showing styles 2, 0, 1 leaves the target
                // holding its rows 2, 0 and 1 in that order.
                if (rows.Count == frame.Rows.Count)
                {
                    to.LegendRows.Clear();
                    foreach (LegendRowVm row in from.LegendRows)
                    {
                        LegendRowVm copy = rows[frame.Rows.IndexOf(row)];
                        copy.Text = row.Text;
                        copy.Visible = row.Visible;
                        to.LegendRows.Add(copy);
                    }
                }
            }
            // Each designer text frame is made anew in the target provider at its current page
            // position, with its kept font; every copy is made as a title frame.
            for (int i = 0; i < _provider.NumOfTextLegends(); i++)
            {
                TextFrameInfo text = _provider.GetTextFrameInfo(i);
                DPNT position = Position(text.pLegendTitle, text.posX, text.posY);
                NewTextFrame(provider, text.pLegendTitle.Text, _textFonts[text], position.x, position.y);
            }
        }

        /// <summary>
        /// The map window whose layers the legends show.
        /// </summary>
        public IntPtr GetLegendMapWindow()
        {
            // winMap is the host's int window id, wrapped as an IntPtr.
            return new IntPtr(Document->winMap);
        }

        #region ILegendDesignerController

        public virtual bool UpdateSwatches(UIntPtr hParentVL)
        {
            // The UIntPtr layer handle is narrowed to uint for the provider; QuickRefresh passes
            // zero.
            return _provider.UpdateLegendSwatches((uint)hParentVL);
        }

        public virtual bool UpdateReferenceSamples()
        {
            return _provider.UpdateLegendReferenceSamples();
        }

        /// <summary>
        /// Delete removes the frames selected; the designer has no other edit command.
        /// </summary>
        public virtual bool OnCommand(RoutedCommand command)
        {
            // Only Delete is handled, and only with a page, since the selection lives in the view;
            // any other command returns false with nothing done.
            if (command != ApplicationCommands.Delete || _view == null)
            {
                return false;
            }
            // The selected legend frames go first, then every selected text frame, title frames or
            // not.
            RemoveSelectedLegendFrames();
            RemoveSelectedTitlesFrames(true);
            return true;
        }

        /// <summary>
        /// Reads anew the styles of the legends of the layer hParentVL.
        /// </summary>
        public virtual bool RefreshStyles(UIntPtr hParentVL)
        {
            // True when at least one legend of the layer was reloaded; a legend whose styles
            // cannot be read does not count.
            return ReloadRows(info => info.hMapLayer == (uint)hParentVL) > 0;
        }

        /// <summary>
        /// Reads anew the styles of the legends that follow their layer (refreshable).
        /// </summary>
        public virtual bool RefreshStyles()
        {
            // True when any refreshable legend was reloaded; legends flagged not refreshable keep
            // their rows.
            return ReloadRows(info => info.bRefreshable) > 0;
        }

        #endregion

        #region Frames and text frames

        public int GetFramesCount()
        {
            return _provider.NumLegends();
        }

        public int GetTitleFramesCount()
        {
            return _provider.NumOfTextLegends();
        }

        public int GetAllFramesCount()
        {
            return GetFramesCount() + GetTitleFramesCount();
        }

        public bool IsMapLayerInLegend(uint hMapLayer)
        {
            // The uint argument picks the provider's lookup by map layer, not its lookup by frame
            // id.
            return _provider.GetLegendInfo(hMapLayer) != null;
        }

        public int GetLegendFrameId(uint hMapLayer)
        {
            return _provider.GetLegendFrameId(hMapLayer);
        }

        /// <summary>
        /// The settings a new frame of the document starts with.
        /// </summary>
        public uint GetDefFrameSpec()
        {
            // The default frame pointer is handed to the host as a uint, which is 0 when the
            // document has none.
            return (uint)Document->defaultFrame;
        }

        /// <summary>
        /// Adds the frames of the spec (which stays the caller's) to the designer.
        /// </summary>
        public void SetLgndSpec(LegendSpec* pLgndSpec)
        {
            // A null spec changes nothing.
            if (pLgndSpec == null)
            {
                return;
            }
            // The caller's spec stands in the document only while CreateFrames runs, and the
            // finally puts the old spec back even if it throws, so the document never keeps the
            // caller's pointer.
            LegendSpec* spec = Document->spec;
            Document->spec = pLgndSpec;
            try
            {
                CreateFrames(pLgndSpec);
            }
            finally
            {
                Document->spec = spec;
            }
            // The new frames are then put on the page and laid out.
            ShowFrames();
            RefreshAutoArrange();
        }

        /// <summary>
        /// Runs the host's command that asks which frames to add; the host hands them in with
        /// SetLgndSpec.
        /// </summary>
        public void AddFrames()
        {
            LcModelOps.ActivateWindow(_win);
            LcModelOps.RunMenuCommand((int)e_menucmd.M_LEGEND_ADD_FRAMES);
        }

        /// <summary>
        /// Adds a title frame holding the map window's name and selects it.
        /// </summary>
        public void AddTitleFrame()
        {
            // With no legend given, the frame goes to the top-left margin in the default frame's
            // title font.
            TextFrameInfo frame = AddTextFrame(InteropUtility.GetCaption(Document->winMap), null);
            if (_view != null)
            {
                _view.SelectFrame(frame.pLegendTitle);
            }
        }

        /// <summary>
        /// Adds a title frame above each legend frame selected, holding the legend's title.
        /// </summary>
        public void AddTitleFrames()
        {
            foreach (LegendInfo info in SelectedLegends())
            {
                // A legend with a null title gets an empty title frame rather than none.
                AddTextFrame(info.pLegendControl.Title ?? string.Empty, info);
            }
        }

        public void RemoveLegendFrame(uint hMapLayer)
        {
            LegendInfo info = _provider.GetLegendInfo(hMapLayer);
            // An unknown layer does nothing and skips the relayout.
            if (info != null)
            {
                RemoveFrame(info);
                RefreshAutoArrange();
            }
        }

        public void RemoveSelectedLegendFrames()
        {
            // SelectedLegends returns a fresh list, so destroying frames inside the loop does not
            // change what is being walked.
            foreach (LegendInfo info in SelectedLegends())
            {
                RemoveFrame(info);
            }
            RefreshAutoArrange();
        }

        /// <summary>
        /// Removes the title frames selected, and the plain text frames selected too when
        /// removeTextFrames.
        /// </summary>
        public void RemoveSelectedTitlesFrames(bool removeTextFrames)
        {
            // The selection is listed before the loop, so destroying frames does not disturb it; a
            // plain text frame, with bTitleFrame false, stays unless removeTextFrames is true.
            foreach (TextFrameInfo frame in SelectedTextFrames().Where(frame => frame.bTitleFrame || removeTextFrames))
            {
                Hide(frame.pLegendTitle);
                // Its kept font and edited mark go with it, so both collections only hold live
                // text frames.
                _textFonts.Remove(frame);
                _textFontsEdited.Remove(frame);
                _provider.DestroyTextFrameInfo(frame);
            }
            RefreshAutoArrange();
        }

        /// <summary>
        /// Removes all the legend frames.
        /// </summary>
        public void RemoveAllLegends()
        {
            // The count is read anew on each pass and the first legend removed, so the loop ends
            // once the provider has none left; unlike the other removals, it does not lay the page
            // out again.
            while (_provider.NumLegends() > 0)
            {
                RemoveFrame(_provider.GetLegendInfo(0));
            }
        }

        /// <summary>
        /// Shows or hides the frame of the layer; false when it already was so or there is none.
        /// </summary>
        public bool SetLegendFrameVisibility(uint hMapLayer, bool bVisible)
        {
            LegendInfo info = _provider.GetLegendInfo(hMapLayer);
            // Returning false for an unchanged state also skips the relayout.
            if (info == null || info.bVisible == bVisible)
            {
                return false;
            }
            info.bVisible = bVisible;
            // Collapsed rather than Hidden, so the frame takes no room; automatic layout also
            // skips legends that are not visible.
            info.pLegendControl.Visibility = bVisible ? Visibility.Visible : Visibility.Collapsed;
            RefreshAutoArrange();
            return true;
        }

        public bool IsThemeFrame(int frameID)
        {
            // These frame queries answer false or 0 for an unknown frame id rather than failing.
            LegendInfo info = _provider.GetLegendInfo(frameID);
            return info != null && info.bThemeLegend;
        }

        public uint GetFrameMapLayerHandle(int frameID)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            return info != null ? info.hMapLayer : 0;
        }

        public bool IsFrameVisible(int frameID)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            return info != null && info.bVisible;
        }

        public bool IsFrameRefreshable(int frameID)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            return info != null && info.bRefreshable;
        }

        public short SelectTitleFrame(int frameID)
        {
            TextFrameInfo frame = _provider.GetTextFrameInfo(frameID);
            // The host gets 1 or 0 as a short; without a page there is nothing to select.
            if (frame == null || _view == null)
            {
                return 0;
            }
            _view.SelectFrame(frame.pLegendTitle);
            return 1;
        }

        public void InvalidateLegend(int frameID, bool bInvalidateRowDisplay)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            if (info == null)
            {
                return;
            }
            // ShowRows rebuilds the shown rows only when asked; otherwise the legend is just
            // repainted.
            if (bInvalidateRowDisplay)
            {
                info.pLegendControl.ShowRows();
            }
            info.pLegendControl.InvalidateVisual();
        }

        public void InvalidateTextFrame(int frameID)
        {
            TextFrameInfo frame = _provider.GetTextFrameInfo(frameID);
            if (frame != null)
            {
                frame.pLegendTitle.InvalidateVisual();
            }
        }

        #endregion

        #region A legend frame's titles, fonts and rows

        public bool GetFrameTitle(int frameID, sbyte* title, int lenBuf)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            // Copies the title into the caller's buffer of lenBuf bytes. The result is false for
            // an unknown frame or when StringToChar reports failure, and a null title is written
            // as an empty string.
            return info != null && InteropUtility.StringToChar(info.pLegendControl.Title ?? string.Empty, title, (uint)lenBuf);
        }

        public bool GetFrameSubtitle(int frameID, sbyte* subtitle, int lenBuf)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            return info != null && InteropUtility.StringToChar(info.pLegendControl.Subtitle ?? string.Empty, subtitle, (uint)lenBuf);
        }

        public short SetFrameTitle(int frameID, sbyte* title)
        {
            // Frame needs both the provider's LegendInfo and a designer record, so a legend the
            // designer does not track gets 0.
            LegendDesignerFrame frame = Frame(frameID);
            if (frame == null)
            {
                return 0;
            }
            // The title is set with the frame's kept title font; fixed pins the field, because the
            // frame record is an object on the managed heap.
            fixed (XFONT* font = &frame.TitleFont)
            {
                _provider.SetTitle(_provider.GetLegendControl(frameID), title, font);
            }
            // The title's new length can change the frame's size, so the page is laid out again.
            RefreshAutoArrange();
            return 1;
        }

        public short SetFrameSubtitle(int frameID, sbyte* subtitle)
        {
            LegendDesignerFrame frame = Frame(frameID);
            if (frame == null)
            {
                return 0;
            }
            fixed (XFONT* font = &frame.SubtitleFont)
            {
                _provider.SetSubtitle(_provider.GetLegendControl(frameID), subtitle, font);
            }
            RefreshAutoArrange();
            return 1;
        }

        public bool GetFrameTitleFont(XFONT* font, int frameID)
        {
            LegendDesignerFrame frame = Frame(frameID);
            if (frame == null)
            {
                return false;
            }
            *font = frame.TitleFont;
            return true;
        }

        public bool GetFrameSubtitleFont(XFONT* font, int frameID)
        {
            LegendDesignerFrame frame = Frame(frameID);
            if (frame == null)
            {
                return false;
            }
            *font = frame.SubtitleFont;
            return true;
        }

        public bool GetFrameStyleFont(XFONT* font, int frameID)
        {
            LegendDesignerFrame frame = Frame(frameID);
            if (frame == null)
            {
                return false;
            }
            *font = frame.RowsFont;
            return true;
        }

        public short SetFrameTitleFont(int frameID, XFONT* pFont)
        {
            LegendDesignerFrame frame = Frame(frameID);
            if (frame == null)
            {
                return 0;
            }
            // The edited mark is sticky: once a different font is set, it stays set even if the
            // first font is set back later. The comparison runs byte by byte over the whole XFONT.
            frame.TitleFontEdited |= !SameFont(frame.TitleFont, pFont);
            // The font is kept before the provider is told, so later reads and the workspace
            // clause use the new one.
            frame.TitleFont = *pFont;
            _provider.SetTitleFont(_provider.GetLegendControl(frameID), pFont);
            RefreshAutoArrange();
            return 1;
        }

        public short SetFrameSubtitleFont(int frameID, XFONT* pFont)
        {
            LegendDesignerFrame frame = Frame(frameID);
            if (frame == null)
            {
                return 0;
            }
            // Same sticky edited mark as for the title font.
            frame.SubtitleFontEdited |= !SameFont(frame.SubtitleFont, pFont);
            frame.SubtitleFont = *pFont;
            _provider.SetSubtitleFont(_provider.GetLegendControl(frameID), pFont);
            RefreshAutoArrange();
            return 1;
        }

        /// <summary>
        /// The rows' font; the swatches are sized to it anew.
        /// </summary>
        public short SetFrameRowsFont(int frameID, XFONT* pFont)
        {
            LegendDesignerFrame frame = Frame(frameID);
            if (frame == null)
            {
                return 0;
            }
            // The rows font has no edited mark; RedrawSwatches redraws the swatches and ends with
            // a relayout.
            frame.RowsFont = *pFont;
            _provider.SetRowsFont(_provider.GetLegendControl(frameID), pFont);
            RedrawSwatches(_provider.GetLegendInfo(frameID));
            return 1;
        }

        /// <summary>
        /// 1 when the title's font was changed since the frame was made.
        /// </summary>
        public short TitleFontEdited(int frameID)
        {
            LegendDesignerFrame frame = Frame(frameID);
            // Gives 0 for an unknown frame as well as for an unedited font.
            return (short)(frame != null && frame.TitleFontEdited ? 1 : 0);
        }

        public short SubtitleFontEdited(int frameID)
        {
            LegendDesignerFrame frame = Frame(frameID);
            return (short)(frame != null && frame.SubtitleFontEdited ? 1 : 0);
        }

        public bool GetFrameColumn(int frameID, sbyte* column, int lenBuf)
        {
            LegendDesignerFrame frame = Frame(frameID);
            // Column and Label are read from the frame's record when the frame is made, and are
            // null when it had none; null is written as an empty string.
            return frame != null && InteropUtility.StringToChar(frame.Column ?? string.Empty, column, (uint)lenBuf);
        }

        public bool GetFrameLabelExpression(int frameID, sbyte* label, int lenBuf)
        {
            LegendDesignerFrame frame = Frame(frameID);
            return frame != null && InteropUtility.StringToChar(frame.Label ?? string.Empty, label, (uint)lenBuf);
        }

        /// <summary>
        /// The rows of the legend, the styles it shows.
        /// </summary>
        public int GetFrameStylesCount(int frameID)
        {
            // The provider's LegendInfo is checked first, so GetLegendControl is only asked about
            // a known frame; -1 marks an unknown one.
            LegendControl legend = _provider.GetLegendInfo(frameID) != null ? _provider.GetLegendControl(frameID) : null;
            return legend != null ? legend.LegendRows.Count : -1;
        }

        /// <summary>
        /// The lines the visible rows take in the legend's columns.
        /// </summary>
        public int GetFrameRowsCount(int frameID)
        {
            LegendControl legend = _provider.GetLegendInfo(frameID) != null ? _provider.GetLegendControl(frameID) : null;
            if (legend == null)
            {
                return -1;
            }
            // Visible rows fill the columns evenly, rounding up, and a column count below 1 counts
            // as 1. For example, 7 visible rows in 3 columns give (7 + 2) / 3 = 3 lines.
            int columns = Math.Max(1, legend.ColumnsRequested);
            return (legend.LegendRows.Count(row => row.Visible) + columns - 1) / columns;
        }

        public int GetFrameVisibleRowCount(int frameID)
        {
            LegendControl legend = _provider.GetLegendInfo(frameID) != null ? _provider.GetLegendControl(frameID) : null;
            return legend != null ? legend.LegendRows.Count(row => row.Visible) : -1;
        }

        public int GetFrameColumnsNumber(int frameID)
        {
            LegendControl legend = _provider.GetLegendInfo(frameID) != null ? _provider.GetLegendControl(frameID) : null;
            return legend != null ? legend.ColumnsRequested : -1;
        }

        public short SetFrameColumnsNumber(int frameID, int columnsNumber)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            // A column count below 1 is refused with 0, and nothing changes.
            if (info == null || columnsNumber < 1)
            {
                return 0;
            }
            info.pLegendControl.ColumnsRequested = columnsNumber;
            RefreshAutoArrange();
            return 1;
        }

        /// <summary>
        /// The height of the legend's rows, in inches; 0 lets the rows take what they need.
        /// </summary>
        public short SetFrameHeight(int frameID, double height)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            if (info == null || height < 0)
            {
                return 0;
            }
            // Negative heights are refused. The inches are stored in page units by multiplying by
            // GetWpfDeviceIndPixel, and GetFrameClause and EditLegend divide by the same factor to
            // get inches back.
            info.pLegendControl.ContainerHeightRequested = height * WpfHelper.GetWpfDeviceIndPixel;
            RefreshAutoArrange();
            return 1;
        }

        public short SetFrameOrder(int frameID, LegendOrder orderType)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            Order order;
            // Gives 0 for an unknown frame or for a LegendOrder the interop cannot map to an
            // Order.
            if (info == null || !LegendDesignerInterop.ConvertLegendOrderToLDOrder(orderType, &order))
            {
                return 0;
            }
            info.pLegendControl.LabelOrder = order;
            return 1;
        }

        /// <summary>
        /// Shows the row RowID (in the order of the layer's styles) at DisplayIndex; the legend's
        /// order becomes custom.
        /// </summary>
        public short SetFrameRowDisplayIndex(int frameID, int RowID, int DisplayIndex)
        {
            // legend is null for an unknown frame, but Row then also returns null, so the check
            // below returns before legend is used.
            LegendControl legend = _provider.GetLegendInfo(frameID) != null ? _provider.GetLegendControl(frameID) : null;
            LegendRowVm row = Row(frameID, RowID, true);
            // DisplayIndex must fall within LegendRows, hidden rows included.
            if (row == null || DisplayIndex < 0 || DisplayIndex >= legend.LegendRows.Count)
            {
                return 0;
            }
            // On the first switch to custom order, LegendRows is first rebuilt as currently shown,
            // so moving one row keeps the others where the user saw them. For example, with rows
            // A, B, C sorted and shown as C, A, B, the list becomes C, A, B, and moving B to index
            // 0 then gives B, C, A.
            if (legend.LabelOrder != Order.LD_SORT_CUSTOM)
            {
                List<LegendRowVm> shown = legend.DisplayRows.ToList();
                legend.LegendRows.Clear();
                shown.ForEach(legend.LegendRows.Add);
                legend.LabelOrder = Order.LD_SORT_CUSTOM;
            }
            // RowID is looked up in style order, but the move happens in LegendRows, the custom
            // order.
            legend.LegendRows.Move(legend.LegendRows.IndexOf(row), DisplayIndex);
            return 1;
        }

        public bool GetFrameStyleText(int frameID, int styleID, bool useDefaultOrdering, sbyte* text, int lenBuf)
        {
            // useDefaultOrdering decides whether styleID counts in style order (frame.Rows) or in
            // shown order (DisplayRows).
            LegendRowVm row = Row(frameID, styleID, useDefaultOrdering);
            return row != null && InteropUtility.StringToChar(row.Text ?? string.Empty, text, (uint)lenBuf);
        }

        public short SetFrameStyleText(int frameID, int styleID, sbyte* text)
        {
            LegendRowVm row = Row(frameID, styleID, true);
            if (row == null)
            {
                return 0;
            }
            // A null text pointer clears the row's text.
            row.Text = text != null ? new string(text) : string.Empty;
            RefreshAutoArrange();
            return 1;
        }

        public uint GetFrameStyleDefsHandle(int frameID, int styleID, bool useDefaultOrdering)
        {
            LegendRowVm row = Row(frameID, styleID, useDefaultOrdering);
            ToolSettingsWrapper style = row != null ? row.GetStyleDefs() : null;
            // The style's handle is returned as a uint; 0 means there is no such row or it has no
            // style defs.
            return style != null ? (uint)style.FHandle : 0;
        }

        /// <summary>
        /// The row's eSTYLE_TYPE (5 for a collection); -1 for no such row.
        /// </summary>
        public int GetFrameStyleType(int frameID, int styleID, bool useDefaultOrdering)
        {
            LegendRowVm row = Row(frameID, styleID, useDefaultOrdering);
            return row != null ? row.StyleType : -1;
        }

        /// <summary>
        /// The object the row stands for: one of its style type drawn in its style.
        /// </summary>
        public bool GetFrameStyleObj(int frameID, int styleID, bool useDefaultOrdering, OBJECT* obj)
        {
            LegendRowVm row = Row(frameID, styleID, useDefaultOrdering);
            // The row is looked up again through GetFrameStyleDefsHandle with the same id and
            // ordering; the result is true only when StyleSampleObject returns non-zero.
            return row != null && Module1.StyleSampleObject(GetFrameStyleDefsHandle(frameID, styleID, useDefaultOrdering), row.StyleType, obj) != 0;
        }

        public bool IsFrameRowVisible(int frameID, int styleID, bool useDefaultOrdering)
        {
            LegendRowVm row = Row(frameID, styleID, useDefaultOrdering);
            return row != null && row.Visible;
        }

        public short SetFrameRowVisible(int frameID, int styleID, bool bVisible)
        {
            LegendRowVm row = Row(frameID, styleID, true);
            if (row == null)
            {
                return 0;
            }
            row.Visible = bVisible;
            // ShowRows rebuilds the shown rows, so the row drops out or comes back before the
            // relayout.
            _provider.GetLegendControl(frameID).ShowRows();
            RefreshAutoArrange();
            return 1;
        }

        /// <summary>
        /// Draws the row's swatch in a copy of the style given.
        /// </summary>
        public short SetFrameSwatchStyle(int frameID, int styleID, TOOL_SETTINGS* pToolSettings)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            LegendRowVm row = Row(frameID, styleID, true);
            uint hCopy;
            void* copy;
            // The checks run in order: a bad row, a null style or a failed allocation all give 0,
            // and nothing is allocated for a bad row.
            if (row == null || pToolSettings == null || Module1.falloc2((uint)sizeof(TOOL_SETTINGS), &hCopy, &copy) == 0)
            {
                return 0;
            }
            *(TOOL_SETTINGS*)copy = *pToolSettings;
            _styleCopies.Add(hCopy);
            // The row is replaced rather than changed: a new LegendRowVm built on the copy's
            // address carries over the old text, record count, type, flags, drawing mode and
            // visibility.
            LegendRowVm styled = new LegendRowVm(row.Text, row.RecordCount, (uint)copy, row.StyleType, row.CollectionFlags)
            {
                DisplayAsDrawing = row.DisplayAsDrawing,
                Visible = row.Visible
            };
            // The new row takes the old row's place in both lists, at styleID in style order and
            // at the old row's place in LegendRows, so both orders point at the same row.
            Frame(frameID).Rows[styleID] = styled;
            info.pLegendControl.LegendRows[info.pLegendControl.LegendRows.IndexOf(row)] = styled;
            RedrawSwatches(info);
            return 1;
        }

        public int GetFrameStyleOverrideCount(int frameID)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            if (info == null)
            {
                return -1;
            }
            // Gives -1 for an unknown frame and 0 when the frame has no override list.
            return info.pStyleOverride != null ? info.pStyleOverride.Count : 0;
        }

        public uint GetFrameStyleOverrideHandle(int frameID, int index)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            if (info == null || info.pStyleOverride == null || index < 0 || index >= info.pStyleOverride.Count)
            {
                return 0;
            }
            // An index outside the list, or a frame without overrides, gives 0.
            return info.pStyleOverride[index];
        }

        /// <summary>
        /// The styles the frame's layer is drawn with over its own, one pass each; false when it has
        /// none.
        /// </summary>
        public bool GetMultiPassStyle(int frameID, MultiPassStyle* pMultiPassStyle)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            if (info == null || info.pStyleOverride == null || info.pStyleOverride.Count == 0)
            {
                return false;
            }
            // At most MultiPassStyle.MaxPasses handles are copied, and any further overrides are
            // left out.
            pMultiPassStyle->count = Math.Min(info.pStyleOverride.Count, MultiPassStyle.MaxPasses);
            for (int i = 0; i < pMultiPassStyle->count; i++)
            {
                pMultiPassStyle->hStyles[i] = info.pStyleOverride[i];
            }
            return true;
        }

        /// <summary>
        /// The least size of the frame's swatches in points; the font setting of its symbols.
        /// </summary>
        public short SetFrameStyleSwatchSize(int frameID, int rgnWidth, int rgnHeight, int lnLength, FontAutoSizeSetting autoFontSizeSetting)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            if (info == null)
            {
                return 0;
            }
            // The sizes are stored on the info so the getters below can answer without the
            // provider; the provider then resizes the control, and the swatches are redrawn and
            // the page laid out.
            info.ptsMinSwatchWidth = rgnWidth;
            info.ptsMinSwatchHeight = rgnHeight;
            info.ptsMinLineLength = lnLength;
            info.LgdInfoFontAutoSize = autoFontSizeSetting;
            _provider.SetSwatchSize(info.pLegendControl, rgnWidth, rgnHeight, lnLength);
            RedrawSwatches(info);
            return 1;
        }

        public double GetFrameMinLineLength(int frameID)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            // These size getters give -1 for an unknown frame.
            return info != null ? info.ptsMinLineLength : -1;
        }

        public double GetFrameMinSwatchHeight(int frameID)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            return info != null ? info.ptsMinSwatchHeight : -1;
        }

        public double GetFrameMinSwatchWidth(int frameID)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            return info != null ? info.ptsMinSwatchWidth : -1;
        }

        public FontAutoSizeSetting GetFrameAutoSizeSetting(int frameID)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            // An unknown frame reports None.
            return info != null ? info.LgdInfoFontAutoSize : FontAutoSizeSetting.None;
        }

        /// <summary>
        /// The paper units the frame's dialog shows its height in.
        /// </summary>
        public short SetFramePrefUnits(int frameID, int units)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            if (info == null)
            {
                return 0;
            }
            // Stored as a short; EditLegend reads it to show the height in these units and to
            // convert it back.
            info.prefUnits = (short)units;
            return 1;
        }

        /// <summary>
        /// Reads anew the rows of the legends of the theme hMapLayer; the number of legends.
        /// </summary>
        public int UpdateThemeLegend(uint hMapLayer)
        {
            // Only the theme legends of that layer are reloaded; legends whose styles cannot be
            // read are not counted.
            return ReloadRows(info => info.bThemeLegend && info.hMapLayer == hMapLayer);
        }

        #endregion

        #region A text frame

        public bool GetTextFrameText(int frameID, sbyte* text, int lenBuf)
        {
            TextFrameInfo frame = _provider.GetTextFrameInfo(frameID);
            // A null text is written as an empty string; the result is false for an unknown frame
            // or a failed copy.
            return frame != null && InteropUtility.StringToChar(frame.pLegendTitle.Text ?? string.Empty, text, (uint)lenBuf);
        }

        public short SetTextFrameText(int frameID, sbyte* text)
        {
            TextFrameInfo frame = _provider.GetTextFrameInfo(frameID);
            if (frame == null)
            {
                return 0;
            }
            // The provider's setter takes the text and the font together, so the kept font goes
            // along.
            XFONT font = _textFonts[frame];
            _provider.SetTextFrameText(frame.pLegendTitle, text, &font);
            RefreshAutoArrange();
            return 1;
        }

        public bool GetTextFrameTextFont(XFONT* font, int frameID)
        {
            TextFrameInfo frame = _provider.GetTextFrameInfo(frameID);
            if (frame == null)
            {
                return false;
            }
            *font = _textFonts[frame];
            return true;
        }

        public short SetTextFrameTextFont(int frameID, XFONT* pFont)
        {
            TextFrameInfo frame = _provider.GetTextFrameInfo(frameID);
            if (frame == null)
            {
                return 0;
            }
            XFONT font = _textFonts[frame];
            // Same sticky edited mark as for legend titles: it is set when a different font is
            // given, and only removing the frame clears it.
            if (!SameFont(font, pFont))
            {
                _textFontsEdited.Add(frame);
            }
            // The font is kept here before the provider applies it.
            _textFonts[frame] = *pFont;
            _provider.SetTextFrameTextFont(frame.pLegendTitle, pFont);
            RefreshAutoArrange();
            return 1;
        }

        public short TextFrameTextFontEdited(int frameID)
        {
            TextFrameInfo frame = _provider.GetTextFrameInfo(frameID);
            return (short)(frame != null && _textFontsEdited.Contains(frame) ? 1 : 0);
        }

        public double GetTextFrameWidth(int frameID)
        {
            TextFrameInfo frame = _provider.GetTextFrameInfo(frameID);
            // The size in inches, measured if the frame has not been laid out yet; -1 for an
            // unknown frame.
            return frame != null ? FrameSize(frame.pLegendTitle).Width : -1;
        }

        public double GetTextFrameHeight(int frameID)
        {
            TextFrameInfo frame = _provider.GetTextFrameInfo(frameID);
            return frame != null ? FrameSize(frame.pLegendTitle).Height : -1;
        }

        public bool GetTextFramePosition(int frameID, DPNT* pPosition)
        {
            TextFrameInfo frame = _provider.GetTextFrameInfo(frameID);
            if (frame == null)
            {
                return false;
            }
            *pPosition = Position(frame.pLegendTitle, frame.posX, frame.posY);
            return true;
        }

        /// <summary>
        /// Places the text frame; the designer's layout becomes custom.
        /// </summary>
        public short SetTitleFramePosition(int frameID, DPNT* pPosition)
        {
            TextFrameInfo frame = _provider.GetTextFrameInfo(frameID);
            if (frame == null)
            {
                return 0;
            }
            // The stored place changes even without a page; Place moves the element only if it is
            // shown.
            frame.posX = pPosition->x;
            frame.posY = pPosition->y;
            Place(frame.pLegendTitle, frame.posX, frame.posY);
            // Any explicit placement switches the document to hand layout (-1), so later edits
            // stop laying the page out again.
            Document->layout = -1;
            return 1;
        }

        /// <summary>
        /// 1 when the text holds more than spaces.
        /// </summary>
        public bool CheckStringForamt(uint hText)
        {
            // Only spaces are trimmed, so a text of tabs or line breaks still counts as holding
            // something; a zero handle counts as no text.
            return hText != 0 && new string((sbyte*)hText).Trim(' ').Length > 0;
        }

        #endregion

        #region Places and sizes

        public double GetFrameWidth(int frameID)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            return info != null ? FrameSize(info.pLegendControl).Width : -1;
        }

        public double GetFrameHeight(int frameID)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            return info != null ? FrameSize(info.pLegendControl).Height : -1;
        }

        public bool GetFramePosition(int frameID, DPNT* pPosition)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            if (info == null)
            {
                return false;
            }
            *pPosition = Position(info.pLegendControl, info.posX, info.posY);
            return true;
        }

        /// <summary>
        /// Places the legend frame; the designer's layout becomes custom.
        /// </summary>
        public short SetFramePosition(int frameID, DPNT* pPosition)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            if (info == null)
            {
                return 0;
            }
            // As for text frames, the stored place changes first, and the element moves only if it
            // is on the page.
            info.posX = pPosition->x;
            info.posY = pPosition->y;
            Place(info.pLegendControl, info.posX, info.posY);
            Document->layout = -1;
            return 1;
        }

        /// <summary>
        /// The size of the part of the page the window shows, in WPF units.
        /// </summary>
        public bool GetVisibleSize(int* plWidth, int* plHeight)
        {
            if (_view == null)
            {
                return false;
            }
            // The size is truncated to whole units.
            Size size = _view.VisibleSize;
            *plWidth = (int)size.Width;
            *plHeight = (int)size.Height;
            return true;
        }

        /// <summary>
        /// -1 when the frames are placed by hand, else the orientation they are laid out in (0 down
        /// the page, 1 across it).
        /// </summary>
        public int GetLayout()
        {
            return Document->layout;
        }

        /// <summary>
        /// Lays the visible frames out down the page (0) or across it (1), the text frames first; -1
        /// leaves them where they are from now on.
        /// </summary>
        public void ArrangeLegendWindowLayout(int orientation)
        {
            // The setting is stored first, so -1 only records hand layout and leaves every frame
            // where it is.
            Document->layout = orientation;
            if (orientation == -1)
            {
                return;
            }
            // Text frames come first, then visible legends, each in the provider's order; hidden
            // legends keep their stored place. Each frame starts where the last one ended plus
            // Gap. For example, down the page with a 0.5 in text frame and then a 2 in legend, the
            // text goes to (0.25, 0.25), the legend to (0.25, 1.0), and a third frame would start
            // at y 3.25.
            double x = Margin, y = Margin;
            List<Tuple<FrameworkElement, Action<double, double>>> frames = new List<Tuple<FrameworkElement, Action<double, double>>>();
            for (int i = 0; i < _provider.NumOfTextLegends(); i++)
            {
                TextFrameInfo frame = _provider.GetTextFrameInfo(i);
                // Each entry pairs the element with a setter for its stored place, so the stored
                // inches follow the layout even without a page.
                frames.Add(Tuple.Create<FrameworkElement, Action<double, double>>(frame.pLegendTitle, (px, py) => { frame.posX = px; frame.posY = py; }));
            }
            for (int i = 0; i < _provider.NumLegends(); i++)
            {
                LegendInfo info = _provider.GetLegendInfo(i);
                if (info.bVisible)
                {
                    frames.Add(Tuple.Create<FrameworkElement, Action<double, double>>(info.pLegendControl, (px, py) => { info.posX = px; info.posY = py; }));
                }
            }
            foreach (Tuple<FrameworkElement, Action<double, double>> frame in frames)
            {
                frame.Item2(x, y);
                Place(frame.Item1, x, y);
                // Read after placing; a frame not yet laid out gets its measured desired size
                // instead (see FrameSize).
                Size size = FrameSize(frame.Item1);
                if (orientation == 0)
                {
                    y += size.Height + Gap;
                }
                else
                {
                    x += size.Width + Gap;
                }
            }
        }

        /// <summary>
        /// Lays the frames out again when the designer lays them out itself.
        /// </summary>
        public void RefreshAutoArrange()
        {
            // -1 means hand layout; any other value is treated as an orientation and applied
            // again.
            int layout = GetLayout();
            if (layout != -1)
            {
                ArrangeLegendWindowLayout(layout);
            }
        }

        /// <summary>
        /// Redraws the swatches whose layer or window draws otherwise now.
        /// </summary>
        public void QuickRefresh()
        {
            // The swatches are updated with a zero layer handle, then every frame on the page is
            // repainted; nothing is reloaded or laid out again.
            UpdateSwatches(UIntPtr.Zero);
            foreach (FrameworkElement frame in _shown)
            {
                frame.InvalidateVisual();
            }
        }

        /// <summary>
        /// The map changed: the legends that follow it read their styles anew and are laid out again.
        /// </summary>
        public void NotifyWinContentsChanged()
        {
            // Only refreshable legends are reloaded, but the relayout runs even when none were.
            RefreshStyles();
            RefreshAutoArrange();
        }

        #endregion

        #region Guidelines, grid, toolbar

        public void SetGuidelines(uint color)
        {
            // The colour is kept even without a page, and InitializeView shows it later.
            _guidelineColor = color;
            if (_view != null)
            {
                _view.ShowGuidelines(_guidelinesVisible, InteropUtility.NativeToClrColor(color));
            }
        }

        public void ShowHideGuidelines(bool show)
        {
            _guidelinesVisible = show;
            // Applies the kept colour again with the new visibility.
            SetGuidelines(_guidelineColor);
        }

        public bool GetGuidelineVisibility()
        {
            return _guidelinesVisible;
        }

        public void AddHorizontalGuideline()
        {
            if (_view != null)
            {
                // Adding a guideline also turns guidelines on, so a new one is never added hidden.
                ShowHideGuidelines(true);
                _view.AddGuideline(true);
            }
        }

        public void AddVerticalGuideline()
        {
            if (_view != null)
            {
                ShowHideGuidelines(true);
                _view.AddGuideline(false);
            }
        }

        public void RemoveAllGuidelines()
        {
            if (_view != null)
            {
                _view.RemoveAllGuidelines();
            }
        }

        public int CanRemoveAllGuideLines()
        {
            // Counts both directions, so any positive value allows removing them all; without a
            // page it is 0.
            return _view != null ? _view.GetGuidelines(true).Count + _view.GetGuidelines(false).Count : 0;
        }

        /// <summary>
        /// Whether frames are selected and there are shown guidelines (horizontal ones, or vertical
        /// ones) to move them to.
        /// </summary>
        public bool CanSnapToGuideline(bool bHorizontal)
        {
            return _view != null && _guidelinesVisible && _view.SelectedFrames.Count > 0 && _view.GetGuidelines(bHorizontal).Count > 0;
        }

        public void SnapToTopGuideline()
        {
            // Top and left snap the frame's near edge; bottom and right snap its far edge, its
            // position plus its size.
            SnapToGuideline(true, false);
        }

        public void SnapToBottomGuideline()
        {
            SnapToGuideline(true, true);
        }

        public void SnapToLeftGuideline()
        {
            SnapToGuideline(false, false);
        }

        public void SnapToRightGuideline()
        {
            SnapToGuideline(false, true);
        }

        public void SetGrid(uint color, bool showGrid, bool snapToGrid)
        {
            // All three are kept before the view is told, so InitializeView can apply them if the
            // page comes later.
            _gridColor = color;
            _gridVisible = showGrid;
            _snapToGrid = snapToGrid;
            if (_view != null)
            {
                _view.SetGrid(InteropUtility.NativeToClrColor(color), showGrid, snapToGrid);
            }
        }

        public void ToggleGrid()
        {
            SetGrid(_gridColor, !_gridVisible, _snapToGrid);
        }

        public void ToggleGridSnap()
        {
            SetGrid(_gridColor, _gridVisible, !_snapToGrid);
        }

        public void ShowHideToolBar(bool show)
        {
            _toolBarVisible = show;
            if (_view != null)
            {
                _view.ShowToolBar(show);
            }
        }

        public bool IsToolBarVisible()
        {
            return _toolBarVisible;
        }

        #endregion

        #region Selection commands

        public int CanRemoveFrames()
        {
            // The selection count doubles as an enable flag, where 0 disables removal.
            return _view != null ? _view.SelectedFrames.Count : 0;
        }

        public int CanEditProperties()
        {
            // Exactly one frame selected, of either kind.
            return _view != null && _view.SelectedFrames.Count == 1 ? 1 : 0;
        }

        public int CanModifyTheme()
        {
            List<LegendInfo> selected = SelectedLegends();
            // Needs one selected frame that is a known legend flagged as a theme legend; a
            // selected text frame makes the legend list empty.
            return CanEditProperties() == 1 && selected.Count == 1 && selected[0].bThemeLegend ? 1 : 0;
        }

        /// <summary>
        /// Edits the frame selected in its dialog: a legend's titles, columns, height and order (a
        /// theme's legend settings go to the theme too), or a text frame's text.
        /// </summary>
        public void FrameProperties()
        {
            if (CanEditProperties() != 1)
            {
                return;
            }
            List<LegendInfo> legends = SelectedLegends();
            // A selected legend opens the legend dialog; otherwise the single selected frame must
            // be a text frame.
            if (legends.Count == 1)
            {
                EditLegend(legends[0]);
                return;
            }
            TextFrameInfo text = SelectedTextFrames().FirstOrDefault();
            if (text == null)
            {
                return;
            }
            LegendTextFrameProperties properties = new LegendTextFrameProperties { Text = text.pLegendTitle.Text };
            if (new LegendTextFramePropertiesController().ShowDialog(properties))
            {
                // The dialog's text goes to SetTextFrameText as an ANSI copy that is freed
                // afterwards; the frame's id is its index among the provider's text frames, found
                // by identity.
                IntPtr value = Marshal.StringToHGlobalAnsi(properties.Text);
                try
                {
                    SetTextFrameText(Enumerable.Range(0, _provider.NumOfTextLegends()).First(i => _provider.GetTextFrameInfo(i) == text), (sbyte*)value);
                }
                finally
                {
                    Marshal.FreeHGlobal(value);
                }
            }
        }

        /// <summary>
        /// Has the host modify the theme of the legend selected, in its map window.
        /// </summary>
        public void ModifyTheme()
        {
            if (CanModifyTheme() == 1)
            {
                // The map window is activated and the host's modify-thematic command run there;
                // the outcome is not read back here.
                LcModelOps.ActivateWindow(Document->winMap);
                LcModelOps.RunMenuCommand((int)e_menucmd.M_MAP_MODIFY_THEMATIC);
            }
        }

        #endregion

        #region Workspace

        /// <summary>
        /// Writes the workspace clause of the legend frame to the file; raises *worVersion to the
        /// version the clause needs. 0 for no such frame.
        /// </summary>
        public short GetFrameClause(int frameIndex, _iobuf* buf, int* worVersion)
        {
            LegendInfo info = _provider.GetLegendInfo(frameIndex);
            LegendDesignerFrame frame = Frame(frameIndex);
            // Both the provider's info and the designer's record are needed, since the fonts and
            // rows come from the record.
            if (info == null || frame == null)
            {
                return 0;
            }
            LegendControl legend = info.pLegendControl;
            // A layer without a name writes an empty quoted name.
            sbyte* layer = Module1.ViewLayer_GetName(info.hMapLayer);
            DPNT position = Position(legend, info.posX, info.posY);
            StringBuilder clause = new StringBuilder();
            // Numbers are formatted invariantly, so decimals are written with a dot whatever the
            // locale; for example, a frame at 0.25, 1.5 inches writes Position (0.25, 1.5) Units
            // "in".
            clause.AppendFormat(CultureInfo.InvariantCulture, "  Frame From Layer {0}\r\n    Position ({1}, {2}) Units \"in\"\r\n",
                Quote(layer != null ? new string(layer) : string.Empty), position.x, position.y);
            // These lines format only strings, since FontClause formats its own numbers
            // invariantly.
            clause.AppendFormat("    Title {0} Font {1}\r\n", Quote(legend.Title), FontClause(frame.TitleFont));
            clause.AppendFormat("    SubTitle {0} Font {1}\r\n", Quote(legend.Subtitle), FontClause(frame.SubtitleFont));
            // The height is written back in inches; NoRefresh and Hide are added only for legends
            // that do not follow their layer or are hidden.
            clause.AppendFormat(CultureInfo.InvariantCulture, "    Columns {0} Height {1} Style Font {2}{3}{4}\r\n", legend.ColumnsRequested,
                legend.ContainerHeightRequested / WpfHelper.GetWpfDeviceIndPixel, FontClause(frame.RowsFont),
                info.bRefreshable ? string.Empty : " NoRefresh", info.bVisible ? string.Empty : " Hide");
            // Row lines are written only when the order is custom or some row is hidden, and only
            // then is the version raised. They follow the shown order with 1-based style indexes,
            // so showing style 2 before style 0 writes Row 3 before Row 1.
            if (legend.LabelOrder == Order.LD_SORT_CUSTOM || legend.LegendRows.Any(row => !row.Visible))
            {
                *worVersion = Math.Max(*worVersion, RowSettingsWorVersion);
                foreach (LegendRowVm row in legend.DisplayRows)
                {
                    clause.AppendFormat("    Row {0} Text {1}{2}\r\n", frame.Rows.IndexOf(row) + 1, Quote(row.Text), row.Visible ? string.Empty : " Hide");
                }
            }
            // 1 when fputs wrote the clause, and 0 when it reported an error.
            return (short)(Write(buf, clause.ToString()) ? 1 : 0);
        }

        /// <summary>
        /// Writes the workspace clause of the text frame to the file. 0 for no such frame.
        /// </summary>
        public short GetTextFrameClause(int textIndex, _iobuf* buf, int* worVersion)
        {
            TextFrameInfo frame = _provider.GetTextFrameInfo(textIndex);
            if (frame == null)
            {
                return 0;
            }
            // The kept font of this designer's text frame is written with it.
            XFONT font = _textFonts[frame];
            DPNT position = Position(frame.pLegendTitle, frame.posX, frame.posY);
            // Laid out like a legend's clause: the text and font on one line, then the position in
            // inches, with invariant numbers.
            string clause = string.Format(CultureInfo.InvariantCulture, "  Text {0} Font {1}\r\n    Position ({2}, {3}) Units \"in\"\r\n",
                Quote(frame.pLegendTitle.Text), FontClause(font), position.x, position.y);
            return (short)(Write(buf, clause) ? 1 : 0);
        }

        #endregion

        public void Dispose()
        {
            // Frames are taken off the page from a copy of _shown, since Hide removes them from
            // the list itself.
            foreach (FrameworkElement frame in _shown.ToList())
            {
                Hide(frame);
            }
            if (_view != null)
            {
                // Unlinks the view, so it no longer reaches this controller.
                _view.Controller = null;
            }
            // The provider's legends hold rows drawn from the style copies, so the provider is
            // disposed before the copies are freed.
            _provider.Dispose();
            foreach (uint hCopy in _styleCopies)
            {
                Module1.free(hCopy);
            }
            _styleCopies.Clear();
            // Null for the layout-only designer.
            if (_hwndSource != null)
            {
                _hwndSource.Dispose();
            }
        }

        #region Private

        private LegendDesignerFrame Frame(int frameID)
        {
            LegendInfo info = _provider.GetLegendInfo(frameID);
            LegendDesignerFrame frame;
            // Null both for an unknown id and for a legend the designer has no record of.
            return info != null && _frames.TryGetValue(info, out frame) ? frame : null;
        }

        /// <summary>
        /// The row styleID of the legend: in the order of the layer's styles, or as shown.
        /// </summary>
        private LegendRowVm Row(int frameID, int styleID, bool useDefaultOrdering)
        {
            LegendDesignerFrame frame = Frame(frameID);
            if (frame == null)
            {
                return null;
            }
            // For shown order the provider's control is asked again by id; either list is
            // range-checked, so an id outside it gives null.
            IList<LegendRowVm> rows = useDefaultOrdering ? frame.Rows : _provider.GetLegendControl(frameID).DisplayRows;
            return styleID >= 0 && styleID < rows.Count ? rows[styleID] : null;
        }

        /// <summary>
        /// Has the provider make the legends of the spec's frames and keeps what the frames say of
        /// their fonts and rows; reports what could not be made.
        /// </summary>
        private void CreateFrames(LegendSpec* spec)
        {
            _provider.CreateLegends();
            _provider.SetErrors();
            // Records whose LegendInfo no longer has a provider key (a key below 0) are dropped;
            // they are listed first, since the dictionary changes inside the loop.
            foreach (LegendInfo gone in _frames.Keys.Where(info => _provider.GetLegendKey(info) < 0).ToList())
            {
                _frames.Remove(gone);
            }
            // With no spec the existing records stay, but no new legend gets one, so Frame and Row
            // return null for such legends.
            if (spec == null)
            {
                return;
            }
            // The spec's frames form a host queue, walked from its first element until QueueNext
            // gives 0.
            for (uint element = Module1.GetQueueElement(&spec->frames, 0); element != 0; element = Module1.QueueNext(element))
            {
                LEGEND_FRAME* record = (LEGEND_FRAME*)element;
                // Each record claims the first legend of its layer that has no record yet, so two
                // records for one layer go to two legends in provider order; a record with no free
                // legend is skipped.
                LegendInfo info = Enumerable.Range(0, _provider.NumLegends()).Select(i => _provider.GetLegendInfo(i))
                    .FirstOrDefault(candidate => candidate.hMapLayer == record->hMapLayer && !_frames.ContainsKey(candidate));
                if (info == null)
                {
                    continue;
                }
                LegendDesignerFrame frame = new LegendDesignerFrame
                {
                    TitleFont = record->titleFont,
                    SubtitleFont = record->subtitleFont,
                    RowsFont = record->rowsFont,
                    Column = record->hColumn != 0 ? new string((sbyte*)record->hColumn) : null,
                    Label = record->hLabel != 0 ? new string((sbyte*)record->hLabel) : null
                };
                // The rows are taken in the order the provider made them, which becomes the style
                // order that RowID and styleID index.
                frame.Rows.AddRange(info.pLegendControl.LegendRows);
                // The control's visibility is set from bVisible, so hidden legends are collapsed
                // from the start.
                info.pLegendControl.Visibility = info.bVisible ? Visibility.Visible : Visibility.Collapsed;
                _frames.Add(info, frame);
            }
        }

        /// <summary>
        /// Puts the frames not yet on the page there, at their places, and takes away those the
        /// provider let go of.
        /// </summary>
        private void ShowFrames()
        {
            if (_view == null)
            {
                return;
            }
            // frames collects what the provider still has, and anything on the page that is not in
            // it is taken off. Show skips frames already shown, so calling this again only adds
            // new ones and leaves moved frames where they are.
            List<FrameworkElement> frames = new List<FrameworkElement>();
            for (int i = 0; i < _provider.NumLegends(); i++)
            {
                LegendInfo info = _provider.GetLegendInfo(i);
                frames.Add(info.pLegendControl);
                Show(info.pLegendControl, info.posX, info.posY);
            }
            for (int i = 0; i < _provider.NumOfTextLegends(); i++)
            {
                TextFrameInfo frame = _provider.GetTextFrameInfo(i);
                frames.Add(frame.pLegendTitle);
                Show(frame.pLegendTitle, frame.posX, frame.posY);
            }
            foreach (FrameworkElement gone in _shown.Except(frames).ToList())
            {
                Hide(gone);
            }
        }

        private void Show(FrameworkElement frame, double x, double y)
        {
            if (_view != null && !_shown.Contains(frame))
            {
                _shown.Add(frame);
                // The stored inches are scaled to page units when the frame is added.
                _view.AddFrame(frame, new Point(x * WpfHelper.GetWpfDeviceIndPixel, y * WpfHelper.GetWpfDeviceIndPixel));
            }
        }

        private void Hide(FrameworkElement frame)
        {
            // List.Remove returns false for a frame not shown, so hiding a frame twice does
            // nothing the second time.
            if (_view != null && _shown.Remove(frame))
            {
                _view.RemoveFrame(frame);
            }
        }

        private void Place(FrameworkElement frame, double x, double y)
        {
            // Frames not on the page are not moved; the callers still change their stored place.
            if (_view != null && _shown.Contains(frame))
            {
                _view.SetFramePosition(frame, new Point(x * WpfHelper.GetWpfDeviceIndPixel, y * WpfHelper.GetWpfDeviceIndPixel));
            }
        }

        /// <summary>
        /// Where the frame is on the page (where the user put it), or where it was put.
        /// </summary>
        private DPNT Position(FrameworkElement frame, double x, double y)
        {
            // A shown frame may have been dragged, so its page position is read and scaled back to
            // inches; otherwise the stored place passed in is returned as it is.
            if (_view != null && _shown.Contains(frame))
            {
                Point point = _view.GetFramePosition(frame);
                x = point.X / WpfHelper.GetWpfDeviceIndPixel;
                y = point.Y / WpfHelper.GetWpfDeviceIndPixel;
            }
            return new DPNT { x = x, y = y };
        }

        /// <summary>
        /// The size of the frame in inches, as laid out or as it would be.
        /// </summary>
        private static Size FrameSize(FrameworkElement frame)
        {
            // A frame not yet laid out has an ActualWidth of 0, so it is measured with no limit
            // and its desired size is used instead; a newly added text frame thus still gets a
            // real size for automatic layout.
            if (frame.ActualWidth <= 0)
            {
                frame.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                return new Size(frame.DesiredSize.Width / WpfHelper.GetWpfDeviceIndPixel, frame.DesiredSize.Height / WpfHelper.GetWpfDeviceIndPixel);
            }
            return new Size(frame.ActualWidth / WpfHelper.GetWpfDeviceIndPixel, frame.ActualHeight / WpfHelper.GetWpfDeviceIndPixel);
        }

        private void RemoveFrame(LegendInfo info)
        {
            // The frame is taken off the page first, then its record is dropped, and then the
            // provider destroys it; callers do the relayout.
            Hide(info.pLegendControl);
            _frames.Remove(info);
            _provider.DestroyLegendInfo(info);
        }

        private TextFrameInfo AddTextFrame(string text, LegendInfo above)
        {
            LegendDesignerFrame legend = null;
            if (above != null)
            {
                _frames.TryGetValue(above, out legend);
            }
            // The font is the title font of the legend above, else the document's default frame
            // title font, else an empty XFONT value.
            XFONT font = legend != null ? legend.TitleFont : Document->defaultFrame != null ? Document->defaultFrame->titleFont : new XFONT();
            // The frame goes at the legend's x and Gap inches above its stored y, clamped at 0;
            // for example, a legend at y 0.1 gives the title y 0 rather than -0.15.
            TextFrameInfo frame = NewTextFrame(_provider, text, font, above != null ? above.posX : Margin, above != null ? Math.Max(0, above.posY - Gap) : Margin);
            // Only this designer's own text frames get a kept font here; NewTextFrame alone, as
            // used for copies, keeps none.
            _textFonts[frame] = font;
            Show(frame.pLegendTitle, frame.posX, frame.posY);
            RefreshAutoArrange();
            return frame;
        }

        /// <summary>
        /// Adds a title frame of the text in the font at (x, y) inches to the provider's text frames.
        /// </summary>
        private static TextFrameInfo NewTextFrame(MapLegendProvider provider, string text, XFONT font, double x, double y)
        {
            TextFrameInfo frame = new TextFrameInfo
            {
                bVisible = true,
                bTitleFrame = true,
                posX = x,
                posY = y,
                pLegendTitle = new LegendTextFrame()
            };
            IntPtr value = Marshal.StringToHGlobalAnsi(text);
            try
            {
                // The ANSI copy of the text lives only for this call; the provider sets the text
                // and the font together.
                provider.SetTextFrameText(frame.pLegendTitle, (sbyte*)value, &font);
            }
            finally
            {
                Marshal.FreeHGlobal(value);
            }
            provider.AddTextFrameInfo(frame);
            return frame;
        }

        private List<LegendInfo> SelectedLegends()
        {
            // Only LegendControl elements in the selection count, and only those the provider
            // knows.
            return _view == null ? new List<LegendInfo>()
                : _view.SelectedFrames.OfType<LegendControl>().Select(legend => _provider.GetLegendInfo(legend)).Where(info => info != null).ToList();
        }

        private List<TextFrameInfo> SelectedTextFrames()
        {
            if (_view == null)
            {
                return new List<TextFrameInfo>();
            }
            IList<FrameworkElement> selected = _view.SelectedFrames;
            // Text frames are matched by the identity of their element in the selection and come
            // back in the provider's order.
            return Enumerable.Range(0, _provider.NumOfTextLegends()).Select(i => _provider.GetTextFrameInfo(i))
                .Where(frame => selected.Contains(frame.pLegendTitle)).ToList();
        }

        /// <summary>
        /// Moves the selected frames' top (bottom) edges to the horizontal guideline nearest to each,
        /// or their left (right) edges to the nearest vertical one.
        /// </summary>
        private void SnapToGuideline(bool horizontal, bool farEdge)
        {
            if (!CanSnapToGuideline(horizontal))
            {
                return;
            }
            IList<double> guidelines = _view.GetGuidelines(horizontal);
            foreach (FrameworkElement frame in _view.SelectedFrames)
            {
                Point position = _view.GetFramePosition(frame);
                double extent = horizontal ? frame.ActualHeight : frame.ActualWidth;
                double edge = (horizontal ? position.Y : position.X) + (farEdge ? extent : 0);
                double guideline = guidelines.OrderBy(g => Math.Abs(g - edge)).First();
                double moved = guideline - (farEdge ? extent : 0);
                // Only the page position moves; the stored posX and posY stay, but Position reads
                // the page for shown frames.
                _view.SetFramePosition(frame, horizontal ? new Point(position.X, moved) : new Point(moved, position.Y));
            }
            // Hand layout stops the next relayout from undoing the snap.
            Document->layout = -1;
        }

        /// <summary>
        /// Reads anew the rows of the legends chosen from their layer's (or theme's) styles and
        /// draws their swatches; the number of legends read.
        /// </summary>
        private int ReloadRows(Func<LegendInfo, bool> chosen)
        {
            int count = 0;
            // Only legends with a designer record are candidates, listed first; the provider's
            // legends without a record are never reloaded.
            foreach (KeyValuePair<LegendInfo, LegendDesignerFrame> entry in _frames.Where(entry => chosen(entry.Key)).ToList())
            {
                LegendInfo info = entry.Key;
                // Theme legends read the theme's styles; others read the layer's styles through
                // their cache spec, passing 1 when the legend has an override list.
                uint hStyles = info.bThemeLegend ? Module1.Theme_GetStyles(info.hMapLayer)
                    : Module1.ViewLayer_GetStylesEx(info.hMapLayer, info.hCacheSpec, (short)(info.pStyleOverride != null ? 1 : 0));
                // A legend whose styles cannot be read keeps its rows and is not counted.
                if (hStyles == 0)
                {
                    continue;
                }
                if (!info.bThemeLegend && info.pStyleOverride != null)
                {
                    // Only the first override is applied to the style cache.
                    Module1.OverrideStyleCache(hStyles, (TOOL_SETTINGS*)info.pStyleOverride[0]);
                }
                STYLE_CACHE* cache = (STYLE_CACHE*)hStyles;
                LegendControl legend = info.pLegendControl;
                // Both row lists are rebuilt from the cache, so custom order, edited text and
                // hidden rows are replaced by what the styles give.
                legend.LegendRows.Clear();
                entry.Value.Rows.Clear();
                for (int i = 0; i < cache->count; i++)
                {
                    LEGEND_STYLE_ROW* style = cache->rows + i;
                    // Styles the host flags are left out of the legend.
                    if (style->hStyle != 0 && Module1.IsFlagged(style->hStyle) == 1)
                    {
                        continue;
                    }
                    LegendRowVm row = new LegendRowVm(new string(style->text), style->recordCount, style->hStyle, style->styleType, style->collectionFlags);
                    // Point styles and collections (type 5) get DisplayAsDrawing.
                    row.DisplayAsDrawing = style->styleType == (int)eSTYLE_TYPE.STTYPE_POINT || style->styleType == 5;
                    legend.LegendRows.Add(row);
                    entry.Value.Rows.Add(row);
                }
                RedrawSwatches(info);
                count++;
            }
            return count;
        }

        private void RedrawSwatches(LegendInfo info)
        {
            // The provider updates this legend's swatches, centres the swatches, and then the page
            // is laid out again.
            _provider.UpdateLegendSwatches(info);
            _provider.CenterSwatches();
            RefreshAutoArrange();
        }

        private void EditLegend(LegendInfo info)
        {
            LegendControl legend = info.pLegendControl;
            // The height is shown in the frame's preferred paper units, as stored inches times
            // units per inch; for example, 2 in at 10 units per inch shows 20.
            double perInch = Module1.PaperUnitsPerInch(info.prefUnits);
            LegendFrameProperties properties = new LegendFrameProperties
            {
                Title = legend.Title,
                Subtitle = legend.Subtitle,
                Columns = legend.ColumnsRequested,
                Height = legend.ContainerHeightRequested / WpfHelper.GetWpfDeviceIndPixel * perInch,
                PaperUnits = info.prefUnits,
                Order = legend.LabelOrder
            };
            LegendFramePropertiesController dialog = new LegendFramePropertiesController();
            // A theme legend's dialog is also given the layer handle; cancelling leaves everything
            // unchanged.
            bool ok = info.bThemeLegend ? dialog.ShowDialog(properties, (UIntPtr)info.hMapLayer) : dialog.ShowDialog(properties);
            if (!ok)
            {
                return;
            }
            // The frame's provider key is the id the setters below take.
            int frameID = _provider.GetLegendKey(info);
            IntPtr title = Marshal.StringToHGlobalAnsi(properties.Title);
            IntPtr subtitle = Marshal.StringToHGlobalAnsi(properties.Subtitle);
            try
            {
                // The title setters each lay the page out again.
                SetFrameTitle(frameID, (sbyte*)title);
                SetFrameSubtitle(frameID, (sbyte*)subtitle);
            }
            finally
            {
                Marshal.FreeHGlobal(title);
                Marshal.FreeHGlobal(subtitle);
            }
            // The order is set directly on the control, without the LegendOrder conversion
            // SetFrameOrder uses.
            info.prefUnits = properties.PaperUnits;
            legend.LabelOrder = properties.Order;
            SetFrameColumnsNumber(frameID, properties.Columns);
            // The height is converted back from the chosen units to inches, so 20 at 10 units per
            // inch gives 2 in; a column count below 1 is refused by SetFrameColumnsNumber.
            SetFrameHeight(frameID, properties.Height / Module1.PaperUnitsPerInch(properties.PaperUnits));
        }

        private static bool SameFont(XFONT a, XFONT* b)
        {
            // Compares the raw bytes of both structs over sizeof(XFONT), padding included.
            byte* x = (byte*)&a, y = (byte*)b;
            for (int i = 0; i < sizeof(XFONT); i++)
            {
                if (x[i] != y[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A workspace's font: ("name", style, size, colour).
        /// </summary>
        private static string FontClause(XFONT font)
        {
            // The fields go in as stored, without conversion; the font name is read up to its
            // terminating zero and quoted.
            return string.Format(CultureInfo.InvariantCulture, "({0},{1},{2},{3})", Quote(new string(font.szFontName)), font.b1s.bits, font.itsPointsHigh, font.col);
        }

        private static string Quote(string text)
        {
            // Quotes inside are doubled and null becomes an empty quoted string, so Say "hi" is
            // written as "Say ""hi""".
            return "\"" + (text ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        private static bool Write(_iobuf* buf, string text)
        {
            // The clause becomes an ANSI copy for fputs that is freed afterwards, even if fputs
            // throws; a negative fputs result means failure.
            IntPtr value = Marshal.StringToHGlobalAnsi(text);
            try
            {
                return Module1.fputs((sbyte*)value, buf) >= 0;
            }
            finally
            {
                Marshal.FreeHGlobal(value);
            }
        }

        #endregion
    }
}
