/*
 * Shows a layout page as a sheet scaled by a zoom transform. Each layout item gets one frame on
 * the sheet, placed in inches converted at 96 pixels each. The frames list holds the frames in
 * z-order, and every add, remove or move rewrites each frame's z-index from its list position
 * through Restack. Show copies an item's place, size, angle, state, colors and content onto its
 * frame, building shapes and images afresh and reusing a hosted window only while its handle is
 * unchanged. Mouse presses on frames become click, double-click, drag and context-menu events
 * whose offsets are reported in inches; the frames are not moved here.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controls.Layout
{
    /// <summary>
    /// The page of a layout window with its frames (96 pixels to the inch at zoom 100).
    /// </summary>
    public partial class LayoutControl : UserControl, ILayoutView
    {
        /// <summary>
        /// Converts item units (inches) to WPF pixels; SetFont also uses it to turn point sizes
        /// into pixels.
        /// </summary>
        private const double PixelsPerInch = 96;

        /// <summary>
        /// Frames in z-order, first at the bottom; a frame's index here is its z-index and the id
        /// RefreshItem takes.
        /// </summary>
        private readonly List<DesignerItem> _frames = new List<DesignerItem>();
        /// <summary>
        /// Frame under a left-button drag, or null when there is none; set on press and cleared on
        /// release.
        /// </summary>
        private DesignerItem _dragged;
        /// <summary>
        /// Press position in page coordinates, used to work out the drag offset on release.
        /// </summary>
        private Point _dragStart;

        public LayoutControl()
        {
            InitializeComponent();
            // Starts with an 8.5 by 11 inch sheet and no margins until a caller sets the page.
            SetPage(8.5, 11, 0, 0, 0, 0);
        }

        public event Action<LayoutItem, bool> ItemClicked;

        public event Action<LayoutItem> ItemDoubleClicked;

        public event Action<LayoutItem, double, double> ItemDragged;

        public event Action<LayoutItem> ContextMenuRequested;

        public IList<DesignerItem> Frames
        {
            // A read-only wrapper over the live list, so it follows later changes but callers
            // cannot reorder frames through it.
            get { return _frames.AsReadOnly(); }
        }

        public bool RefreshItem(int id)
        {
            // The id is a position in the frames list, not an item identifier; an out-of-range id
            // reports false.
            if (id < 0 || id >= _frames.Count)
            {
                return false;
            }
            DesignerItem frame = _frames[id];
            Show(frame);
            frame.InvalidateVisual();
            // Reports whether the refreshed frame is currently visible, not just whether it
            // exists.
            return frame.IsVisible;
        }

        public void ShowItems(IList<LayoutItem> items)
        {
            // Every old frame is released first so that any hosted window is disposed before new
            // frames are built.
            foreach (DesignerItem frame in _frames)
            {
                Release(frame);
            }
            _frames.Clear();
            for (int i = 0; i < items.Count; i++)
            {
                // Adding at index i keeps the frames list in the same order as items, so the last
                // item ends up on top.
                AddItem(items[i], i);
            }
        }

        public void AddItem(LayoutItem item, int index)
        {
            DesignerItem frame = new DesignerItem(item);
            frame.Template = (ControlTemplate)FindResource("DesignerItemTemplate");
            frame.MouseLeftButtonDown += OnFrameLeftButtonDown;
            frame.MouseLeftButtonUp += OnFrameLeftButtonUp;
            frame.MouseRightButtonUp += OnFrameRightButtonUp;
            // The index must lie between 0 and the frame count, as List.Insert requires.
            _frames.Insert(index, frame);
            _page.Children.Add(frame);
            Show(frame);
            // Restack renumbers all frames, since the insertion shifts every later frame by one.
            Restack();
        }

        public void RemoveItem(LayoutItem item)
        {
            DesignerItem frame = Find(item);
            if (frame != null)
            {
                // Restacking after the removal closes the gap in z-indices; Release also takes the
                // frame off the page and disposes any hosted window.
                _frames.Remove(frame);
                Release(frame);
                Restack();
            }
        }

        public void MoveItem(LayoutItem item, int index)
        {
            DesignerItem frame = Find(item);
            if (frame != null)
            {
                // The frame is taken out before it is inserted, so the index counts the list
                // without it: moving index 1 to 3 among five frames makes it the fourth frame.
                _frames.Remove(frame);
                _frames.Insert(index, frame);
                Restack();
            }
        }

        public void UpdateItem(LayoutItem item)
        {
            DesignerItem frame = Find(item);
            if (frame != null)
            {
                Show(frame);
            }
        }

        public void SetPage(double width, double height, double leftMargin, double topMargin, double rightMargin, double bottomMargin)
        {
            // Page size and margins come in inches, so 8.5 by 11 becomes 816 by 1056 pixels before
            // the zoom applies.
            _sheet.Width = width * PixelsPerInch;
            _sheet.Height = height * PixelsPerInch;
            _margins.Margin = new Thickness(leftMargin * PixelsPerInch, topMargin * PixelsPerInch, rightMargin * PixelsPerInch, bottomMargin * PixelsPerInch);
        }

        public bool SetZoom(double zoom)
        {
            // Zoom is a percentage: 150 sets a scale of 1.5, and zero or negative values are
            // refused and leave the scale as it was.
            if (zoom <= 0)
            {
                return false;
            }
            _zoom.ScaleX = zoom / 100;
            _zoom.ScaleY = zoom / 100;
            return true;
        }

        public bool CenterOn(double x, double y)
        {
            // The point is in inches and must lie on the sheet, edges included.
            if (x < 0 || y < 0 || x * PixelsPerInch > _sheet.Width || y * PixelsPerInch > _sheet.Height)
            {
                return false;
            }
            // Layout is brought up to date so the translation below reflects the current zoom and
            // scroll extent.
            UpdateLayout();
            // The point comes out relative to the scroller's visible area, so the current offset
            // plus the point minus half the viewport centres it: a point at 900 with offset 200 in
            // a 600-pixel viewport scrolls to 800.
            Point point = _sheet.TranslatePoint(new Point(x * PixelsPerInch, y * PixelsPerInch), _scroller);
            _scroller.ScrollToHorizontalOffset(_scroller.HorizontalOffset + point.X - _scroller.ViewportWidth / 2);
            _scroller.ScrollToVerticalOffset(_scroller.VerticalOffset + point.Y - _scroller.ViewportHeight / 2);
            return true;
        }

        public void FitPage()
        {
            // The sheet's left margin is taken as the gap on every side, so twice it is kept free
            // in each direction.
            double margin = 2 * _sheet.Margin.Left;
            // The smaller fit ratio wins so the whole sheet shows: a 900 by 700 viewport, 20-pixel
            // margins and an 816 by 1056 sheet give min(860/816, 660/1056) = 0.625, a zoom of
            // 62.5.
            double scale = Math.Min((_scroller.ViewportWidth - margin) / _sheet.Width, (_scroller.ViewportHeight - margin) / _sheet.Height);
            SetZoom(scale * 100);
        }

        public bool MeasureContent(LayoutItem item, out double width, out double height)
        {
            DesignerItem frame = Find(item);
            UIElement content = frame != null ? frame.Content as UIElement : null;
            // Hosted windows and frames without element content have no measurable WPF size, so
            // the call reports false with zero width and height.
            if (content == null || content is HwndHost)
            {
                width = height = 0;
                return false;
            }
            // Measuring with unlimited space gives the content's natural size, which is returned
            // in inches.
            content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            width = content.DesiredSize.Width / PixelsPerInch;
            height = content.DesiredSize.Height / PixelsPerInch;
            return true;
        }

        public void FocusItem(LayoutItem item)
        {
            DesignerItem frame = Find(item);
            if (frame != null)
            {
                frame.BringIntoView();
                frame.Focus();
            }
        }

        private DesignerItem Find(LayoutItem item)
        {
            // Matches the item by reference and returns null when the item has no frame.
            return _frames.Find(f => f.Item == item);
        }

        /// <summary>
        /// The frames' places in the z-order.
        /// </summary>
        private void Restack()
        {
            for (int i = 0; i < _frames.Count; i++)
            {
                Panel.SetZIndex(_frames[i], i);
            }
        }

        private void Release(DesignerItem frame)
        {
            _page.Children.Remove(frame);
            // Clearing the content disposes any hosted window, so it does not outlive its frame.
            SetContent(frame, null);
        }

        /// <summary>
        /// Gives the frame its content; a host window frame taken off gives its window back.
        /// </summary>
        private static void SetContent(DesignerItem frame, object content)
        {
            // Content that is already in place is left alone, which keeps a reused host alive
            // instead of disposing it.
            if (!ReferenceEquals(frame.Content, content))
            {
                HwndHost host = frame.Content as HwndHost;
                // The new content goes in before the old host is disposed, so the frame never
                // holds a disposed host.
                frame.Content = content;
                if (host != null)
                {
                    host.Dispose();
                }
            }
        }

        private void Show(DesignerItem frame)
        {
            LayoutItem item = frame.Item;
            // Item geometry is in inches, so an item at X 1.5 lands 144 pixels from the sheet's
            // left edge.
            Canvas.SetLeft(frame, item.X * PixelsPerInch);
            Canvas.SetTop(frame, item.Y * PixelsPerInch);
            frame.Width = item.Width * PixelsPerInch;
            frame.Height = item.Height * PixelsPerInch;
            frame.RotationAngle = item.Angle;
            frame.IsSelected = item.IsSelected;
            frame.IsActive = item.IsActive;
            frame.ToolTip = string.IsNullOrEmpty(item.Name) ? null : item.Name;
            // Shapes draw their own fill and outline, so the frame's background and border are
            // cleared to avoid painting both.
            bool isShape = item.Type == LayoutItemType.Shape;
            frame.Background = isShape ? null : ToBrush(item.FillColor);
            frame.BorderBrush = isShape ? null : ToBrush(item.BorderColor);
            // No border color means no border at all, whatever the border width.
            frame.BorderThickness = new Thickness(isShape || !item.BorderColor.HasValue ? 0 : item.BorderWidth);
            // Content is rebuilt on every show: shapes and images are always new, while a window
            // host is kept if its handle matches.
            SetContent(frame, GetContent(frame));
            if (item.Type == LayoutItemType.Text && item.Content is Control)
            {
                SetFont((Control)item.Content, item.Font);
            }
        }

        private static object GetContent(DesignerItem frame)
        {
            LayoutItem item = frame.Item;
            switch (item.Type)
            {
                case LayoutItemType.Window:
                    // The current host is reused when it already wraps the item's window, so a
                    // refresh does not recreate it.
                    LayoutFrameHost host = frame.Content as LayoutFrameHost;
                    if (item.Window == IntPtr.Zero)
                    {
                        // With no window handle the frame is left empty, and SetContent then
                        // disposes any previous host.
                        return null;
                    }
                    return host != null && host.Window == item.Window ? host : new LayoutFrameHost(item.Window);
                case LayoutItemType.Shape:
                    return NewShape(item);
                case LayoutItemType.Image:
                    return NewImage(item);
                default:
                    return item.Content;
            }
        }

        private static Shape NewShape(LayoutItem item)
        {
            Shape shape;
            double width = item.Width * PixelsPerInch, height = item.Height * PixelsPerInch;
            switch (item.Shape)
            {
                case LayoutShapeKind.Ellipse:
                    shape = new Ellipse();
                    break;
                case LayoutShapeKind.Line:
                    // A line runs from the frame's top-left corner to its bottom-right corner.
                    shape = new Line { X2 = width, Y2 = height };
                    break;
                default:
                    // Rounded rectangles get a corner radius of an eighth of the shorter side, so
                    // a 2 by 1 inch item (192 by 96 pixels) gets radius 12; any other kind becomes
                    // a plain rectangle.
                    double radius = item.Shape == LayoutShapeKind.RoundedRectangle ? Math.Min(width, height) / 8 : 0;
                    shape = new Rectangle { RadiusX = radius, RadiusY = radius };
                    break;
            }
            shape.Fill = ToBrush(item.FillColor);
            shape.Stroke = ToBrush(item.BorderColor);
            shape.StrokeThickness = item.BorderWidth;
            return shape;
        }

        private static Image NewImage(LayoutItem item)
        {
            Image image = new Image { Stretch = Stretch.Fill };
            // A missing path or file leaves the image without a source rather than failing.
            if (!string.IsNullOrEmpty(item.ImagePath) && System.IO.File.Exists(item.ImagePath))
            {
                image.Source = new BitmapImage(new Uri(item.ImagePath, UriKind.Absolute));
            }
            if (item.FlipX)
            {
                // The mirror turns around the image's centre, so the image stays within its frame.
                image.RenderTransformOrigin = new Point(0.5, 0.5);
                image.RenderTransform = new ScaleTransform(-1, 1);
            }
            return image;
        }

        private static unsafe void SetFont(Control control, XFONT font)
        {
            string family = null;
            double size = 0;
            bool italic = false, bold = false;
            Color color = new Color();
            // The font is passed by address for conversion; an empty family or a non-positive size
            // leaves the control's current value.
            LegendDesignerInterop.ConvertXFontToFontParams(&font, ref family, ref size, ref italic, ref bold, ref color);
            if (!string.IsNullOrEmpty(family))
            {
                control.FontFamily = new FontFamily(family);
            }
            if (size > 0)
            {
                // Size is treated as points and converted to pixels, so 12 becomes 12 × 96 / 72 =
                // 16.
                control.FontSize = size * PixelsPerInch / 72;
            }
            control.FontStyle = italic ? FontStyles.Italic : FontStyles.Normal;
            control.FontWeight = bold ? FontWeights.Bold : FontWeights.Normal;
            control.Foreground = new SolidColorBrush(color);
        }

        private static Brush ToBrush(uint? color)
        {
            // No color gives a null brush, leaving that fill or border unpainted.
            return color.HasValue ? new SolidColorBrush(InteropUtility.NativeToClrColor(color.Value)) : null;
        }

        private void OnFrameLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DesignerItem frame = (DesignerItem)sender;
            // A double click raises only the double-click event and starts no drag.
            if (e.ClickCount == 2)
            {
                if (ItemDoubleClicked != null)
                {
                    ItemDoubleClicked(frame.Item);
                }
            }
            else
            {
                if (ItemClicked != null)
                {
                    // The Ctrl flag lets a handler add to the selection rather than replace it.
                    ItemClicked(frame.Item, (Keyboard.Modifiers & ModifierKeys.Control) != 0);
                }
                _dragged = frame;
                _dragStart = e.GetPosition(_page);
                // Capturing the mouse sends the release to this frame even if the pointer has left
                // it.
                frame.CaptureMouse();
            }
            e.Handled = true;
        }

        private void OnFrameLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release with no drag begun here is ignored.
            if (_dragged == null)
            {
                return;
            }
            DesignerItem frame = _dragged;
            _dragged = null;
            frame.ReleaseMouseCapture();
            Vector moved = e.GetPosition(_page) - _dragStart;
            // A press and release at the same spot reports no drag; otherwise the offset goes out
            // in inches, so 48 pixels right becomes 0.5.
            if (moved.Length > 0 && ItemDragged != null)
            {
                ItemDragged(frame.Item, moved.X / PixelsPerInch, moved.Y / PixelsPerInch);
            }
            e.Handled = true;
        }

        private void OnFrameRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ContextMenuRequested != null)
            {
                ContextMenuRequested(((DesignerItem)sender).Item);
            }
            e.Handled = true;
        }

        private void OnPageRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ContextMenuRequested != null)
            {
                // A null item asks for the page's own context menu rather than a frame's.
                ContextMenuRequested(null);
            }
        }
    }
}
