using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using TeltaTro.MelsaNex.Controls;
using TeltaTro.MelsaNex.Controls.Layout;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// Drives the page of a layout window: keeps its frames (host windows, controls, legends,
    /// shapes, texts, images) in z-order, shows them in the view, answers the host about them and
    /// carries out what the host, the context menu and the user ask.
    /// </summary>
    public class LayoutController : ILayoutController, IDisposable
    {
        /// <summary>
        /// The resolution (pixels per inch) legend swatches are drawn at.
        /// </summary>
        private const double LegendResolution = 96;

        /// <summary>
        /// Pasted frames are put this far (inches) right of and below the copied ones.
        /// </summary>
        private const double PasteOffset = 0.25;

        private static readonly Dictionary<int, LayoutController> _controllers = new Dictionary<int, LayoutController>();

        private readonly HwndSource _hwndSource;
        private readonly ILayoutView _view;
        private readonly LayoutDocument _document = new LayoutDocument();
        private readonly LayoutProvider _provider = new LayoutProvider();
        private readonly LayoutCommands _commands;
        private readonly Dictionary<int, MapLegendProvider> _legendProviders = new Dictionary<int, MapLegendProvider>();
        private List<LayoutItem> _clipboard = new List<LayoutItem>();
        private int _win;
        private double _paperUnitsPerInch = 1;

        public LayoutController(HwndSource hwndSource, ILayoutView view, int win)
        {
            _hwndSource = hwndSource;
            _view = view;
            _win = win;
            _commands = new LayoutCommands(PageSetup, _view.FitPage, ToggleActiveState, BringToFront, SendToBack,
                ShowFrameProperties, ChooseTextStyle, AddMapLegends, RefreshLegends, ModifyThematic);
            _view.ItemClicked += OnItemClicked;
            _view.ItemDoubleClicked += ToggleActiveState;
            _view.ItemDragged += OnItemDragged;
            _view.ContextMenuRequested += OnContextMenuRequested;
            NotifyPaperUnitsChanged();
        }

        #region Registry

        public static void RegisterWindow(int win, LayoutController controller)
        {
            controller._win = win;
            _controllers[win] = controller;
        }

        public static void UnregisterWindow(int win)
        {
            _controllers.Remove(win);
        }

        public static void UnregisterAll()
        {
            foreach (LayoutController controller in _controllers.Values.ToList())
            {
                controller.Dispose();
            }
            _controllers.Clear();
        }

        public static LayoutController GetController(int win)
        {
            LayoutController controller;
            return _controllers.TryGetValue(win, out controller) ? controller : null;
        }

        #endregion

        public void Dispose()
        {
            _view.ItemClicked -= OnItemClicked;
            _view.ItemDoubleClicked -= ToggleActiveState;
            _view.ItemDragged -= OnItemDragged;
            _view.ContextMenuRequested -= OnContextMenuRequested;
            _view.ShowItems(new List<LayoutItem>());
            foreach (MapLegendProvider provider in _legendProviders.Values)
            {
                provider.Dispose();
            }
            _legendProviders.Clear();
            _hwndSource.Dispose();
        }

        public ILayoutView GetLayoutView()
        {
            return _view;
        }

        public ILayoutCommand LayoutCommands
        {
            get { return _commands; }
        }

        /// <summary>
        /// The layout was made from a layout window of the former kind when its workspace was saved.
        /// </summary>
        public bool LayoutIsConvertedFromClassic { get; set; }

        public int NumItems
        {
            get { return _document.Items.Count; }
        }

        #region Edit commands

        /// <summary>
        /// Undo, cut, copy, paste and delete of the selected frames; false for another command or
        /// when there was nothing to do.
        /// </summary>
        public virtual bool OnCommand(RoutedCommand command)
        {
            List<LayoutItem> selected = _document.Items.Where(i => i.IsSelected).ToList();
            if (command == ApplicationCommands.Undo)
            {
                if (!_document.Undo())
                {
                    return false;
                }
                _view.ShowItems(_document.Items);
            }
            else if (command == ApplicationCommands.Copy || command == ApplicationCommands.Cut)
            {
                List<LayoutItem> copied = selected.Where(CanCopy).ToList();
                if (copied.Count == 0)
                {
                    return false;
                }
                _clipboard = copied.Select(i => i.Copy()).ToList();
                if (command == ApplicationCommands.Cut)
                {
                    _document.SaveState();
                    Remove(copied);
                }
            }
            else if (command == ApplicationCommands.Paste)
            {
                if (_clipboard.Count == 0)
                {
                    return false;
                }
                _document.SaveState();
                DeselectAll();
                foreach (LayoutItem copy in _clipboard)
                {
                    LayoutItem item = copy.Copy();
                    item.X += PasteOffset;
                    item.Y += PasteOffset;
                    item.IsActive = false;
                    item.IsSelected = true;
                    if (item.Type == LayoutItemType.Text)
                    {
                        item.Content = NewTextFrame(item.Text);
                    }
                    Add(item);
                }
            }
            else if (command == ApplicationCommands.Delete)
            {
                if (selected.Count == 0)
                {
                    return false;
                }
                _document.SaveState();
                Remove(selected);
            }
            else
            {
                return false;
            }
            Module1.win_contents_changed(_win);
            return true;
        }

        /// <summary>
        /// Shapes, texts and images are copied from their specs; a frame that shows a window or a
        /// control can't be shown twice.
        /// </summary>
        private static bool CanCopy(LayoutItem item)
        {
            return item.Type == LayoutItemType.Shape || item.Type == LayoutItemType.Text || item.Type == LayoutItemType.Image;
        }

        #endregion

        #region Adding, replacing and removing frames

        public virtual bool AddShape(UIntPtr hLayoutShapeFrameSpec)
        {
            Add(_provider.ReadShapeFrame(hLayoutShapeFrameSpec));
            return true;
        }

        public virtual bool AddFrame(IntPtr frameWin, bool bClone, LayoutFrameProperties frameProps)
        {
            if (frameWin == IntPtr.Zero)
            {
                return false;
            }
            LayoutItem item = NewFrame(LayoutItemType.Window, frameProps);
            item.Window = frameWin;
            item.IsClone = bClone;
            Add(item);
            return true;
        }

        public virtual bool AddFrame(UserControl control, LayoutFrameProperties frameProps)
        {
            LayoutItem item = NewFrame(LayoutItemType.Control, frameProps);
            item.Content = control;
            Add(item);
            return true;
        }

        /// <summary>
        /// Puts the control in place of what the frame showed.
        /// </summary>
        public virtual bool ReplaceFrame(int frameId, UserControl control)
        {
            LayoutItem item = _document.Item(frameId);
            if (item == null)
            {
                return false;
            }
            item.Type = LayoutItemType.Control;
            item.Window = IntPtr.Zero;
            item.Spec = UIntPtr.Zero;
            item.Content = control;
            _view.UpdateItem(item);
            return true;
        }

        /// <summary>
        /// Puts a clone of a host window in place of what the frame showed.
        /// </summary>
        public bool CloneWindowIntoFrame(int frameId, IntPtr hWndClone)
        {
            LayoutItem item = _document.Item(frameId);
            if (item == null || hWndClone == IntPtr.Zero)
            {
                return false;
            }
            item.Type = LayoutItemType.Window;
            item.Window = hWndClone;
            item.IsClone = true;
            item.Spec = UIntPtr.Zero;
            item.Content = null;
            _view.UpdateItem(item);
            return true;
        }

        /// <summary>
        /// Empties a frame: it stays, showing nothing.
        /// </summary>
        public bool ClearFrame(int frameId)
        {
            LayoutItem item = _document.Item(frameId);
            if (item == null)
            {
                return false;
            }
            item.Window = IntPtr.Zero;
            item.Spec = UIntPtr.Zero;
            item.Content = null;
            item.IsActive = false;
            _view.UpdateItem(item);
            return true;
        }

        public void RemoveFrame(int frameId)
        {
            LayoutItem item = _document.Item(frameId);
            if (item != null)
            {
                Remove(new[] { item });
            }
        }

        /// <summary>
        /// A host window shown in frames is closing: its frames go; false when none showed it.
        /// </summary>
        public bool FrameWindowClosing(int frameWin)
        {
            List<LayoutItem> items = _document.Items.Where(i => i.Window == new IntPtr(frameWin)).ToList();
            Remove(items);
            return items.Count > 0;
        }

        /// <summary>
        /// A text frame of the host's spec, at (x, y) inches, or where the spec puts it when they
        /// are negative; returns the frame.
        /// </summary>
        public object AddTextFrame(UIntPtr hTextFrameSpec, double x, double y)
        {
            LayoutItem item = _provider.ReadTextFrame(hTextFrameSpec);
            if (x >= 0 && y >= 0)
            {
                item.X = x;
                item.Y = y;
            }
            item.Content = NewTextFrame(item.Text);
            Add(item);
            return item;
        }

        public bool AddImageFrame(uint hImageFrameSpec)
        {
            if (hImageFrameSpec == 0)
            {
                return false;
            }
            Add(_provider.ReadImageFrame(hImageFrameSpec));
            return true;
        }

        private static TextFrameControl NewTextFrame(string text)
        {
            TextFrameControl textFrame = new TextFrameControl();
            textFrame.Text = text;
            return textFrame;
        }

        private LayoutItem NewFrame(LayoutItemType type, LayoutFrameProperties frameProps)
        {
            LayoutItem item = new LayoutItem();
            item.Type = type;
            if (frameProps != null)
            {
                item.X = frameProps.X1;
                item.Y = frameProps.Y1;
                item.Width = frameProps.Width;
                item.Height = frameProps.Height;
                item.Name = frameProps.Name;
                item.ZIndex = frameProps.ZIndex;
                ApplyStyle(item, frameProps);
            }
            return item;
        }

        private void Add(LayoutItem item)
        {
            _view.AddItem(item, _document.Add(item));
        }

        private void Remove(IEnumerable<LayoutItem> items)
        {
            foreach (LayoutItem item in items.ToList())
            {
                _document.Remove(item);
                _view.RemoveItem(item);
            }
        }

        #endregion

        #region Selection and activation

        /// <summary>
        /// Makes the frame of a host window the active one (its window takes the mouse), or
        /// inactive.
        /// </summary>
        public virtual void ActivateFrame(IntPtr frameWin, bool bActivate)
        {
            LayoutItem item = _document.FindByWindow(frameWin);
            if (item != null)
            {
                SetActive(item, bActivate);
            }
        }

        public virtual void MakeAllInactive(object except)
        {
            foreach (LayoutItem item in _document.Items.Where(i => i.IsActive && i != except))
            {
                item.IsActive = false;
                _view.UpdateItem(item);
            }
        }

        public virtual void DeselectAll()
        {
            SelectWhere(item => false);
        }

        public virtual void SelectAll()
        {
            SelectWhere(item => true);
        }

        /// <summary>
        /// Adds the frame of a host window to the selection, active when asked.
        /// </summary>
        public virtual void SelectFrame(int frameWin, bool bFrameActive)
        {
            LayoutItem item = _document.FindByWindow(new IntPtr(frameWin));
            if (item != null)
            {
                item.IsSelected = true;
                _view.UpdateItem(item);
                if (bFrameActive)
                {
                    SetActive(item, true);
                }
            }
        }

        public virtual void SelectOnlyLastItem()
        {
            SelectLastNItems(1);
        }

        public void SelectLastNItems(int numItemsToSelect)
        {
            _document.SelectLast(numItemsToSelect);
            foreach (LayoutItem item in _document.Items)
            {
                _view.UpdateItem(item);
            }
        }

        /// <summary>
        /// Selects only the frame of the window and makes it the active one.
        /// </summary>
        public void SetFrameFocus(IntPtr window)
        {
            LayoutItem item = _document.FindByWindow(window);
            if (item != null)
            {
                SelectWhere(i => i == item);
                SetActive(item, true);
                _view.FocusItem(item);
            }
        }

        public bool HasSelectedTextFrames()
        {
            return _document.Items.Any(i => i.IsSelected && i.Type == LayoutItemType.Text);
        }

        private void SelectWhere(Func<LayoutItem, bool> select)
        {
            foreach (LayoutItem item in _document.Items)
            {
                bool selected = select(item);
                if (item.IsSelected != selected)
                {
                    item.IsSelected = selected;
                    _view.UpdateItem(item);
                }
            }
        }

        private void SetActive(LayoutItem item, bool active)
        {
            if (active)
            {
                MakeAllInactive(item);
            }
            item.IsActive = active;
            _view.UpdateItem(item);
        }

        #endregion

        #region Frames' places, sizes and names

        public virtual double? GetItemAspectRatio(int itemId)
        {
            LayoutItem item = _document.Item(itemId);
            return item != null ? item.AspectRatio : null;
        }

        public virtual bool SetItemPosition(int itemId, ref double x, ref double y)
        {
            LayoutItem item = _document.Item(itemId);
            if (item == null)
            {
                return false;
            }
            item.X = x;
            item.Y = y;
            _view.UpdateItem(item);
            return true;
        }

        /// <summary>
        /// A frame can't be given a size of 0 or less.
        /// </summary>
        public virtual bool SetItemWidthAndHeight(int itemId, ref double width, ref double height)
        {
            LayoutItem item = _document.Item(itemId);
            if (item == null || width <= 0 || height <= 0)
            {
                return false;
            }
            item.Width = width;
            item.Height = height;
            item.IsAutoSized = false;
            _view.UpdateItem(item);
            return true;
        }

        public virtual bool SetItemWidth(int itemId, double width)
        {
            LayoutItem item = _document.Item(itemId);
            double height = item != null ? item.Height : 0;
            return SetItemWidthAndHeight(itemId, ref width, ref height);
        }

        public virtual bool SetItemHeight(int itemId, double height)
        {
            LayoutItem item = _document.Item(itemId);
            double width = item != null ? item.Width : 0;
            return SetItemWidthAndHeight(itemId, ref width, ref height);
        }

        /// <summary>
        /// Takes again what the host's spec of a shape, text or image frame now says, and draws the
        /// frame again.
        /// </summary>
        public virtual bool ItemUpdate(int itemId)
        {
            LayoutItem item = _document.Item(itemId);
            if (item == null)
            {
                return false;
            }
            if (item.Spec != UIntPtr.Zero)
            {
                LayoutItem spec = item;
                switch (item.Type)
                {
                    case LayoutItemType.Shape:
                        spec = _provider.ReadShapeFrame(item.Spec);
                        item.Shape = spec.Shape;
                        item.FillColor = spec.FillColor;
                        item.BorderColor = spec.BorderColor;
                        item.BorderWidth = spec.BorderWidth;
                        break;
                    case LayoutItemType.Text:
                        spec = _provider.ReadTextFrame(item.Spec);
                        item.Font = spec.Font;
                        item.Text = spec.Text;
                        if (item.Content is TextFrameControl)
                        {
                            ((TextFrameControl)item.Content).Text = item.Text;
                        }
                        break;
                    case LayoutItemType.Image:
                        spec = _provider.ReadImageFrame(item.Spec.ToUInt32());
                        item.ImagePath = spec.ImagePath;
                        item.FlipX = spec.FlipX;
                        break;
                }
                item.X = spec.X;
                item.Y = spec.Y;
                item.Width = spec.Width;
                item.Height = spec.Height;
                item.Angle = spec.Angle;
            }
            return _view.RefreshItem(itemId);
        }

        public virtual unsafe bool GetFrameName(int frameId, sbyte* szNameBuf, int nBufLen)
        {
            LayoutItem item = _document.Item(frameId);
            return item != null && InteropUtility.StringToChar(item.Name ?? "", szNameBuf, (uint)nBufLen);
        }

        public virtual unsafe bool SetFrameName(int frameId, sbyte* szName)
        {
            LayoutItem item = _document.Item(frameId);
            if (item == null || szName == null)
            {
                return false;
            }
            item.Name = new string(szName);
            _view.UpdateItem(item);
            return true;
        }

        public unsafe bool GetFrameAngle(int frameId, double* angle)
        {
            LayoutItem item = _document.Item(frameId);
            if (item == null)
            {
                return false;
            }
            *angle = item.Angle;
            return true;
        }

        /// <summary>
        /// Turns a frame (degrees, counterclockwise); a host window can't be shown turned.
        /// </summary>
        public bool SetFrameAngle(int frameId, double angle)
        {
            LayoutItem item = _document.Item(frameId);
            if (item == null || (item.Type == LayoutItemType.Window && item.Window != IntPtr.Zero))
            {
                return false;
            }
            item.Angle = ((angle % 360) + 360) % 360;
            _view.UpdateItem(item);
            return true;
        }

        public virtual IntPtr GetItemWin(int itemId)
        {
            LayoutItem item = _document.Item(itemId);
            return item != null ? item.Window : IntPtr.Zero;
        }

        public virtual IntPtr GetItemLegendDesignerWin(int itemId)
        {
            LayoutItem item = _document.Item(itemId);
            return item != null ? new IntPtr(item.LegendDesignerWin) : IntPtr.Zero;
        }

        /// <summary>
        /// The legend's frame in its legend designer; -1 for a frame that is no legend.
        /// </summary>
        public virtual int GetItemLegendFrameId(int itemId)
        {
            LayoutItem item = _document.Item(itemId);
            return item != null ? item.LegendFrameId : -1;
        }

        /// <summary>
        /// What the frame shows (LayoutItemType); -1 for no frame.
        /// </summary>
        public virtual int GetItemType(int itemId)
        {
            LayoutItem item = _document.Item(itemId);
            return item != null ? (int)item.Type : -1;
        }

        public unsafe bool GetItemIsSelected(int itemId, short* pbIsSelected)
        {
            return GetItemState(itemId, pbIsSelected, item => item.IsSelected);
        }

        public unsafe bool GetItemIsActivated(int itemId, short* pbIsActive)
        {
            return GetItemState(itemId, pbIsActive, item => item.IsActive);
        }

        public unsafe bool GetItemIsEmpty(int itemId, short* pbEmpty)
        {
            return GetItemState(itemId, pbEmpty, item => item.IsEmpty);
        }

        private unsafe bool GetItemState(int itemId, short* pbState, Func<LayoutItem, bool> state)
        {
            LayoutItem item = _document.Item(itemId);
            if (item == null || pbState == null)
            {
                return false;
            }
            *pbState = (short)(state(item) ? 1 : 0);
            return true;
        }

        /// <summary>
        /// How many frames show the host window; all frames for no window.
        /// </summary>
        public int GetFrameItemNum(IntPtr hWnd)
        {
            return hWnd == IntPtr.Zero ? _document.Items.Count : _document.Items.Count(i => i.Window == hWnd);
        }

        /// <summary>
        /// The host window of the topmost frame that shows one; the layout's own window when none
        /// does.
        /// </summary>
        public int GetFrontWindow()
        {
            LayoutItem item = _document.Items.LastOrDefault(i => i.Window != IntPtr.Zero);
            return item != null ? item.Window.ToInt32() : _win;
        }

        /// <summary>
        /// Draws every frame again (after the host changed what they show).
        /// </summary>
        public void NotifyWinContentsChanged()
        {
            for (int id = 0; id < _document.Items.Count; id++)
            {
                LayoutItem item = _document.Items[id];
                if (item.IsAutoSized)
                {
                    ResizeFrame(id);
                }
                _view.RefreshItem(id);
            }
        }

        /// <summary>
        /// Takes the host's paper units, in which the frame properties dialog shows places and
        /// sizes.
        /// </summary>
        public void NotifyPaperUnitsChanged()
        {
            double[] unitsPerInch = { 1, 2.54, 25.4, 72, 6 };
            int unit = Module1.GetPaperUnits();
            _paperUnitsPerInch = unit >= 1 && unit <= unitsPerInch.Length ? unitsPerInch[unit - 1] : 1;
        }

        /// <summary>
        /// Gives a frame the size of its content.
        /// </summary>
        public void ResizeFrame(int frameId)
        {
            LayoutItem item = _document.Item(frameId);
            double width, height;
            if (item != null && _view.MeasureContent(item, out width, out height))
            {
                item.Width = width;
                item.Height = height;
                _view.UpdateItem(item);
            }
        }

        public bool FrameIsAutoSized(int frameId)
        {
            LayoutItem item = _document.Item(frameId);
            return item != null && item.IsAutoSized;
        }

        public void InvalidateContent(IntPtr itemWin)
        {
            LayoutItem item = _document.FindByWindow(itemWin);
            if (item != null)
            {
                _view.RefreshItem(_document.IndexOf(item));
            }
        }

        #endregion

        #region Texts

        /// <summary>
        /// Gives a text frame the host's font.
        /// </summary>
        public unsafe void SetTextFrameStyle(int frameId, XFONT* pXfont, short useSidelabel)
        {
            LayoutItem item = _document.Item(frameId);
            if (item != null && item.Type == LayoutItemType.Text && pXfont != null)
            {
                item.Font = *pXfont;
                _view.UpdateItem(item);
            }
        }

        public unsafe void SetTextFrameString(int frameId, sbyte* lpString)
        {
            LayoutItem item = _document.Item(frameId);
            if (item != null && item.Type == LayoutItemType.Text && _provider.SetTextFrameString((TextFrameControl)item.Content, lpString))
            {
                item.Text = new string(lpString);
                _view.UpdateItem(item);
            }
        }

        /// <summary>
        /// Gives the selected text frames the parts of the font the changed tools name.
        /// </summary>
        public unsafe void SetSelectedTextFramesStyle(XFONT* pXfont, uint changedTool)
        {
            foreach (LayoutItem item in _document.Items.Where(i => i.IsSelected && i.Type == LayoutItemType.Text))
            {
                fixed (XFONT* font = &item.Font)
                {
                    Module1.ChangeFontAttributes(font, pXfont, changedTool);
                }
                _view.UpdateItem(item);
            }
        }

        #endregion

        #region Page

        public bool SetCenter(double x, double y)
        {
            return _view.CenterOn(x, y);
        }

        public bool SetZoom(double zoom)
        {
            return _view.SetZoom(zoom);
        }

        public void SetPageSize(double width, double height, double leftMargin, double topMargin, double rightMargin, double bottomMargin)
        {
            _document.PageWidth = width;
            _document.PageHeight = height;
            _document.LeftMargin = leftMargin;
            _document.TopMargin = topMargin;
            _document.RightMargin = rightMargin;
            _document.BottomMargin = bottomMargin;
            _view.SetPage(width, height, leftMargin, topMargin, rightMargin, bottomMargin);
        }

        /// <summary>
        /// Writes the statements that make the layout again into the workspace being saved.
        /// </summary>
        public unsafe bool SaveLayoutToWor(_iobuf* pENV, int windowStyle)
        {
            IntPtr text = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(_provider.GetWorText(_document, windowStyle));
            try
            {
                return Module1.fputs((sbyte*)text, pENV) >= 0;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(text);
            }
        }

        #endregion

        #region Legends

        /// <summary>
        /// Puts the legends of a legend designer window (of map window map) on the page, at their
        /// places in the designer from (x, y) inches; false when it has none. The frames are the
        /// designer's (with its titles, text frames and edits) when it has a controller that shows
        /// them on no page of its own; otherwise the layout makes its own of the designer's document,
        /// with the edits and text frames of the designer's controller when there is one.
        /// </summary>
        public unsafe bool CreateLegends(int winLegendDesigner, double x, double y, int map)
        {
            LegendDesignerController designer = LegendDesignerController.GetController(winLegendDesigner);
            MapLegendProvider provider = designer != null && designer.GetLegendDesignerView() == null
                ? designer.GetLegendProvider() : NewLegendProvider(winLegendDesigner, designer);
            if (provider == null || provider.NumLegends() == 0)
            {
                return false;
            }
            for (int i = 0; i < provider.NumLegends(); i++)
            {
                LegendInfo info = provider.GetLegendInfo(i);
                LayoutItem item = NewLegendFrame(winLegendDesigner, i, map, info.pLegendControl, x + info.posX, y + info.posY);
                item.Name = info.frameName;
                item.ZIndex = info.zIndex;
                item.FillColor = ToNativeColor(info.frameBackground);
                item.BorderColor = ToNativeColor(info.frameBorder);
                item.BorderWidth = info.frameBorderPenWidth;
                AddLegendFrame(item);
            }
            // Only a designer adds text frames, so these are the designer's.
            for (int i = 0; i < provider.NumOfTextLegends(); i++)
            {
                TextFrameInfo info = provider.GetTextFrameInfo(i);
                LayoutItem item = NewLegendFrame(winLegendDesigner, -1, map, info.pLegendTitle, x + info.posX, y + info.posY);
                item.Text = info.pLegendTitle.Text;
                XFONT font;
                designer.GetTextFrameTextFont(&font, i);
                item.Font = font;
                AddLegendFrame(item);
            }
            return true;
        }

        /// <summary>
        /// The layout's own provider of the legends of the designer's document (given the edits of
        /// its controller designer, if any), kept until its legends go; null when it makes none.
        /// </summary>
        private MapLegendProvider NewLegendProvider(int winLegendDesigner, LegendDesignerController designer)
        {
            MapLegendProvider provider;
            try
            {
                provider = new MapLegendProvider(winLegendDesigner, LegendResolution, LegendResolution);
            }
            catch (Exception)
            {
                return null;
            }
            if (provider.CreateLegends() == 0)
            {
                provider.Dispose();
                return null;
            }
            if (designer != null)
            {
                designer.CopyFrames(provider);
            }
            MapLegendProvider previous;
            if (_legendProviders.TryGetValue(winLegendDesigner, out previous))
            {
                previous.Dispose();
            }
            _legendProviders[winLegendDesigner] = provider;
            return provider;
        }

        public bool HasMapLegends(int winMap)
        {
            return MapLegends(winMap).Any();
        }

        /// <summary>
        /// The legend designer window of the map's legends on the page; zero when there are none.
        /// </summary>
        public IntPtr GetMapLegendDesigner(int winMap)
        {
            LayoutItem legend = MapLegends(winMap).FirstOrDefault();
            return legend != null ? new IntPtr(legend.LegendDesignerWin) : IntPtr.Zero;
        }

        /// <summary>
        /// The map's legends were removed from their designer: their frames go.
        /// </summary>
        public void NotifyLegendsRemoved(int winMap)
        {
            List<LayoutItem> legends = MapLegends(winMap).ToList();
            foreach (int winLegendDesigner in legends.Select(l => l.LegendDesignerWin).Distinct())
            {
                MapLegendProvider provider;
                if (_legendProviders.TryGetValue(winLegendDesigner, out provider))
                {
                    provider.Dispose();
                    _legendProviders.Remove(winLegendDesigner);
                }
            }
            Remove(legends);
        }

        /// <summary>
        /// Puts fresh copies of the map's legends from their designer in place of those on the page,
        /// selected when asked; false when the page has no legends of the map.
        /// </summary>
        public bool CloneLegendDesignerFrames(int winMap, bool bSelect)
        {
            LayoutItem first = MapLegends(winMap).FirstOrDefault();
            if (first == null)
            {
                return false;
            }
            if (!RenewLegends(first))
            {
                return false;
            }
            if (bSelect)
            {
                SelectWhere(i => i.Type == LayoutItemType.Legend && i.LegendMapWin == winMap);
            }
            return true;
        }

        private IEnumerable<LayoutItem> MapLegends(int winMap)
        {
            return _document.Items.Where(i => i.Type == LayoutItemType.Legend && i.LegendMapWin == winMap);
        }

        /// <summary>
        /// Makes the legends of a legend frame's designer again, where its legends are now.
        /// </summary>
        private bool RenewLegends(LayoutItem legend)
        {
            List<LayoutItem> old = _document.Items.Where(i => i.Type == LayoutItemType.Legend && i.LegendDesignerWin == legend.LegendDesignerWin).ToList();
            double x = old.Min(i => i.X), y = old.Min(i => i.Y);
            Remove(old);
            return CreateLegends(legend.LegendDesignerWin, x, y, legend.LegendMapWin);
        }

        private static LayoutItem NewLegendFrame(int winLegendDesigner, int frameId, int map, object control, double x, double y)
        {
            LayoutItem item = new LayoutItem();
            item.Type = LayoutItemType.Legend;
            item.Content = control;
            item.LegendDesignerWin = winLegendDesigner;
            item.LegendFrameId = frameId;
            item.LegendMapWin = map;
            item.X = x;
            item.Y = y;
            item.IsAutoSized = true;
            return item;
        }

        /// <summary>
        /// Adds a legend frame the size of its legend.
        /// </summary>
        private void AddLegendFrame(LayoutItem item)
        {
            Add(item);
            ResizeFrame(_document.IndexOf(item));
        }

        #endregion

        #region Context menu commands

        private void PageSetup()
        {
            LcModelOps.ActivateWindow(_win);
            LcModelOps.RunMenuCommand((int)e_menucmd.M_FILE_PAGE_SETUP);
        }

        private void ToggleActiveState(LayoutItem item)
        {
            if (item != null && item.Window != IntPtr.Zero)
            {
                SetActive(item, !item.IsActive);
            }
        }

        private void BringToFront(LayoutItem item)
        {
            _document.SaveState();
            _view.MoveItem(item, _document.BringToFront(item));
            Module1.win_contents_changed(_win);
        }

        private void SendToBack(LayoutItem item)
        {
            _document.SaveState();
            _view.MoveItem(item, _document.SendToBack(item));
            Module1.win_contents_changed(_win);
        }

        /// <summary>
        /// The frame properties dialog on the frame; places and sizes in the host's paper units.
        /// </summary>
        private void ShowFrameProperties(LayoutItem item)
        {
            LayoutFrameProperties properties = new LayoutFrameProperties();
            properties.X1 = item.X * _paperUnitsPerInch;
            properties.Y1 = item.Y * _paperUnitsPerInch;
            properties.Width = item.Width * _paperUnitsPerInch;
            properties.Height = item.Height * _paperUnitsPerInch;
            properties.Name = item.Name;
            properties.ZIndex = item.ZIndex;
            properties.BackgroundColor = ToBrush(item.FillColor);
            properties.BorderColor = ToBrush(item.BorderColor);
            properties.BorderPenWidth = item.BorderWidth;
            properties.ShowLinePicker = item.Type == LayoutItemType.Shape && item.Shape == LayoutShapeKind.Line;
            DesignerItem frame = _view.Frames.FirstOrDefault(f => f.Item == item);
            if (!new LayoutFramePropertiesController().ShowDialog(properties, frame))
            {
                return;
            }
            _document.SaveState();
            item.X = properties.X1 / _paperUnitsPerInch;
            item.Y = properties.Y1 / _paperUnitsPerInch;
            item.Width = properties.Width / _paperUnitsPerInch;
            item.Height = properties.Height / _paperUnitsPerInch;
            item.Name = properties.Name;
            ApplyStyle(item, properties);
            _view.UpdateItem(item);
            Module1.win_contents_changed(_win);
        }

        /// <summary>
        /// The host's font picker on a text frame; the font chosen goes to the selected text frames
        /// (to this one when it is not selected).
        /// </summary>
        private unsafe void ChooseTextStyle(LayoutItem item)
        {
            TOOL_SETTINGS tools = new TOOL_SETTINGS();
            tools.__FONT = item.Font;
            uint changed = 0;
            HWND__* owner = (HWND__*)InteropUtility.ObtainDialogOwner(e_win_type.WIN_MDI).ToPointer();
            if (Module1.StylePickerDialog(owner, (int)StyleDialogType.FONTSTYLEDIALOG, &tools, &changed, 0, 1) == 0)
            {
                return;
            }
            _document.SaveState();
            if (!item.IsSelected)
            {
                SelectWhere(i => i == item);
            }
            SetSelectedTextFramesStyle(&tools.__FONT, changed);
            Module1.win_contents_changed(_win);
        }

        private void AddMapLegends(LayoutItem item)
        {
            LcModelOps.ActivateWindow(item.Window.ToInt32());
            LcModelOps.RunMenuCommand((int)e_menucmd.M_MAP_CREATE_LEGEND);
        }

        private void RefreshLegends(LayoutItem item)
        {
            RenewLegends(item);
        }

        private void ModifyThematic(LayoutItem item)
        {
            LcModelOps.ActivateWindow(item.Window.ToInt32());
            LcModelOps.RunMenuCommand((int)e_menucmd.M_MAP_MODIFY_THEMATIC);
        }

        /// <summary>
        /// Enables the host's menu items of the context menu's commands for its frame.
        /// </summary>
        public void UpdateContextMenuItemState()
        {
            _commands.UpdateMenuState();
        }

        #endregion

        #region What the user does in the view

        private void OnItemClicked(LayoutItem item, bool bControlKey)
        {
            if (bControlKey)
            {
                item.IsSelected = !item.IsSelected;
                _view.UpdateItem(item);
            }
            else if (!item.IsSelected)
            {
                SelectWhere(i => i == item);
            }
        }

        /// <summary>
        /// The selected frames move with the one dragged.
        /// </summary>
        private void OnItemDragged(LayoutItem item, double dx, double dy)
        {
            _document.SaveState();
            foreach (LayoutItem moved in _document.Items.Where(i => i.IsSelected || i == item))
            {
                moved.X += dx;
                moved.Y += dy;
                _view.UpdateItem(moved);
            }
            Module1.win_contents_changed(_win);
        }

        private void OnContextMenuRequested(LayoutItem item)
        {
            if (item != null && !item.IsSelected)
            {
                SelectWhere(i => i == item);
            }
            _commands.ContextMenuTarget = item;
            UpdateContextMenuItemState();
            InteropUtility.DisplayContextMenu((uint)ButtonPadMenu.BDM_POP_LAYOUT_MENU);
        }

        #endregion

        private static void ApplyStyle(LayoutItem item, LayoutFrameProperties properties)
        {
            item.FillColor = ToNativeColor(properties.BackgroundColor);
            item.BorderColor = ToNativeColor(properties.BorderColor);
            item.BorderWidth = properties.BorderPenWidth;
        }

        /// <summary>
        /// A solid colour as the host's; null for no brush, a transparent or another brush.
        /// </summary>
        internal static uint? ToNativeColor(Brush brush)
        {
            SolidColorBrush solid = brush as SolidColorBrush;
            return solid != null && solid.Color.A != 0 ? InteropUtility.ClrToNativeColor(solid.Color) : null;
        }

        internal static Brush ToBrush(uint? color)
        {
            return color.HasValue ? new SolidColorBrush(InteropUtility.NativeToClrColor(color.Value)) : Brushes.Transparent;
        }
    }
}
