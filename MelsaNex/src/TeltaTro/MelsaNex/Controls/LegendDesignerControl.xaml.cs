/*
 * Hosts the legend page, made of frames on a canvas, a layer of marks holding guidelines and
 * dashed selection rectangles, and a tiled grid background. UpdatePage is the central refresh: it
 * grows the page to cover every frame plus a margin, never smaller than the visible area, redraws
 * the selection marks and stretches each guideline across the new size. A left press on a frame or
 * guideline starts a drag that attaches move and release handlers for that drag only. Dragging
 * frames shifts the whole selection, optionally in whole grid steps, and toolbar buttons forward
 * to the controller when one is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TeltaTro.MelsaNex.Controllers;

namespace TeltaTro.MelsaNex.Controls
{
    /// <summary>
    /// The legend designer window: a page with the frames, which the user selects (Ctrl adds) and
    /// drags, snapped to the grid when asked; guidelines the user drags; a toolbar of the designer's
    /// commands.
    /// </summary>
    public partial class LegendDesignerControl : UserControl, ILegendDesignerView
    {
        /// <summary>
        /// Grid cell size in pixels, also the unit frames snap to while dragging.
        /// </summary>
        private const double GridStep = 24.0;
        /// <summary>
        /// Space kept beyond the right and bottom of the furthest frame when the page is sized.
        /// </summary>
        private const double PageMargin = 48.0;
        /// <summary>
        /// Selected frames in selection order; SelectedFrames hands out a copy.
        /// </summary>
        private readonly List<FrameworkElement> _selected = new List<FrameworkElement>();
        /// <summary>
        /// A guideline's Tag holds true for horizontal and false for vertical, and its place is
        /// read back from Y1 or X1.
        /// </summary>
        private readonly List<Line> _guidelines = new List<Line>();
        private Brush _guidelineBrush = Brushes.Blue;
        private bool _guidelinesShown = true;
        private bool _snapToGrid;
        /// <summary>
        /// Frame or guideline being dragged, or null between drags.
        /// </summary>
        private UIElement _dragged;
        /// <summary>
        /// Last applied drag point in page coordinates; it advances only by applied moves so
        /// snapped remainders are not lost.
        /// </summary>
        private Point _dragStart;

        public LegendDesignerControl()
        {
            InitializeComponent();
            // The page must never be smaller than the viewport, so it is resized whenever the
            // control's size changes.
            SizeChanged += delegate { UpdatePage(); };
        }

        public LegendDesignerController Controller { get; set; }

        public FrameworkElement FramesVisual
        {
            get { return _page; }
        }

        public Size VisibleSize
        {
            get { return new Size(_scroller.ViewportWidth, _scroller.ViewportHeight); }
        }

        public IList<FrameworkElement> SelectedFrames
        {
            get { return _selected.ToList(); }
        }

        public void AddFrame(FrameworkElement frame, Point position)
        {
            frame.MouseLeftButtonDown += OnFrameMouseDown;
            _frames.Children.Add(frame);
            SetFramePosition(frame, position);
        }

        public void RemoveFrame(FrameworkElement frame)
        {
            // Unsubscribing and dropping the frame from the selection stop a removed frame from
            // being dragged or marked.
            frame.MouseLeftButtonDown -= OnFrameMouseDown;
            _frames.Children.Remove(frame);
            _selected.Remove(frame);
            UpdatePage();
        }

        public Point GetFramePosition(FrameworkElement frame)
        {
            // A frame never given a position reads back NaN, the default of the canvas attached
            // properties.
            return new Point(Canvas.GetLeft(frame), Canvas.GetTop(frame));
        }

        public void SetFramePosition(FrameworkElement frame, Point position)
        {
            Canvas.SetLeft(frame, position.X);
            Canvas.SetTop(frame, position.Y);
            UpdatePage();
        }

        public void SelectFrame(FrameworkElement frame)
        {
            _selected.Clear();
            _selected.Add(frame);
            UpdatePage();
        }

        public void AddGuideline(bool horizontal)
        {
            // The new guideline passes through the centre of the visible part of the page.
            Point middle = new Point(_scroller.HorizontalOffset + _scroller.ViewportWidth / 2, _scroller.VerticalOffset + _scroller.ViewportHeight / 2);
            // Cursor and Tag both follow the orientation, and PlaceGuideline reads the Tag to lay
            // the line out.
            Line line = new Line { StrokeThickness = 1, Stroke = _guidelineBrush, Cursor = horizontal ? Cursors.SizeNS : Cursors.SizeWE, Tag = horizontal };
            line.MouseLeftButtonDown += OnGuidelineMouseDown;
            _guidelines.Add(line);
            _marks.Children.Add(line);
            PlaceGuideline(line, horizontal ? middle.Y : middle.X);
        }

        public IList<double> GetGuidelines(bool horizontal)
        {
            // Places come back in the order the guidelines were added.
            return _guidelines.Where(line => (bool)line.Tag == horizontal).Select(line => horizontal ? line.Y1 : line.X1).ToList();
        }

        public void RemoveAllGuidelines()
        {
            foreach (Line line in _guidelines)
            {
                _marks.Children.Remove(line);
            }
            _guidelines.Clear();
        }

        public void ShowGuidelines(bool show, Color color)
        {
            _guidelinesShown = show;
            // The brush is stored so that guidelines added later get the new color too.
            _guidelineBrush = new SolidColorBrush(color);
            foreach (Line line in _guidelines)
            {
                line.Stroke = _guidelineBrush;
                line.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void SetGrid(Color color, bool show, bool snap)
        {
            _snapToGrid = snap;
            // Each 24-pixel tile draws only its top and left edges, so tiling gives a continuous
            // grid with lines every 24 pixels.
            DrawingBrush cell = new DrawingBrush(new GeometryDrawing(null, new Pen(new SolidColorBrush(color), 0.5),
                new GeometryGroup { Children = { new LineGeometry(new Point(0, 0), new Point(GridStep, 0)), new LineGeometry(new Point(0, 0), new Point(0, GridStep)) } }))
            {
                TileMode = TileMode.Tile,
                Viewport = new Rect(0, 0, GridStep, GridStep),
                ViewportUnits = BrushMappingMode.Absolute
            };
            // Hiding the grid only removes the background; snapping stays as set.
            _gridLines.Background = show ? cell : null;
        }

        public void ShowToolBar(bool show)
        {
            _toolBar.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ShowDesignMarks(bool show)
        {
            // Hidden, unlike Collapsed, keeps the layers' layout space while they are not drawn.
            _gridLines.Visibility = _marks.Visibility = show ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Sizes the page to its frames and marks the selected ones.
        /// </summary>
        private void UpdatePage()
        {
            // Starting from the viewport size keeps the page at least as large as the visible
            // area.
            double width = _scroller.ViewportWidth, height = _scroller.ViewportHeight;
            foreach (FrameworkElement frame in _frames.Children.OfType<FrameworkElement>())
            {
                // Each frame is measured here so its desired size is current before it is used for
                // the page size and the marks.
                frame.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                width = Math.Max(width, Canvas.GetLeft(frame) + frame.DesiredSize.Width + PageMargin);
                height = Math.Max(height, Canvas.GetTop(frame) + frame.DesiredSize.Height + PageMargin);
            }
            _page.Width = width;
            _page.Height = height;
            // Only the selection rectangles are removed and guidelines stay; the list is copied
            // first because the children change inside the loop.
            foreach (Rectangle mark in _marks.Children.OfType<Rectangle>().ToList())
            {
                _marks.Children.Remove(mark);
            }
            foreach (FrameworkElement frame in _selected)
            {
                // The mark is 2 pixels larger on each side and ignores hit tests, so clicks still
                // reach the frame beneath it.
                Rectangle mark = new Rectangle { Width = frame.DesiredSize.Width + 4, Height = frame.DesiredSize.Height + 4, Stroke = SystemColors.HighlightBrush,
                    StrokeDashArray = new DoubleCollection { 2, 2 }, IsHitTestVisible = false };
                Canvas.SetLeft(mark, Canvas.GetLeft(frame) - 2);
                Canvas.SetTop(mark, Canvas.GetTop(frame) - 2);
                _marks.Children.Add(mark);
            }
            foreach (Line line in _guidelines)
            {
                // Guidelines are laid out again so they span the page's new width or height.
                PlaceGuideline(line, (bool)line.Tag ? line.Y1 : line.X1);
            }
        }

        private void PlaceGuideline(Line line, double place)
        {
            bool horizontal = (bool)line.Tag;
            line.X1 = horizontal ? 0 : place;
            // A horizontal line spans the full page width at height place, and a vertical one
            // spans the full height at place across.
            line.X2 = horizontal ? _page.Width : place;
            line.Y1 = horizontal ? place : 0;
            line.Y2 = horizontal ? place : _page.Height;
            // A line placed while guidelines are hidden stays collapsed.
            line.Visibility = _guidelinesShown ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnFrameMouseDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement frame = (FrameworkElement)sender;
            if (e.ClickCount == 2)
            {
                // A double click selects just this frame and opens its properties, without
                // starting a drag.
                SelectFrame(frame);
                if (Controller != null)
                {
                    Controller.FrameProperties();
                }
                e.Handled = true;
                return;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                // Ctrl toggles the frame: a false result from Remove means it was not selected, so
                // it is added.
                if (!_selected.Remove(frame))
                {
                    _selected.Add(frame);
                }
            }
            else if (!_selected.Contains(frame))
            {
                // A plain press on an unselected frame makes it the only selection, while pressing
                // a selected frame keeps the group so all of it drags together.
                _selected.Clear();
                _selected.Add(frame);
            }
            StartDrag(frame, e);
            UpdatePage();
        }

        private void OnGuidelineMouseDown(object sender, MouseButtonEventArgs e)
        {
            StartDrag((UIElement)sender, e);
        }

        private void OnPageMouseDown(object sender, MouseButtonEventArgs e)
        {
            _selected.Clear();
            UpdatePage();
        }

        private void StartDrag(UIElement element, MouseButtonEventArgs e)
        {
            _dragged = element;
            _dragStart = e.GetPosition(_page);
            // These handlers are attached for this drag only and removed in OnDragEnd, so they
            // never pile up across drags.
            element.MouseMove += OnDragMove;
            element.MouseLeftButtonUp += OnDragEnd;
            element.CaptureMouse();
            e.Handled = true;
        }

        private void OnDragMove(object sender, MouseEventArgs e)
        {
            Point point = e.GetPosition(_page);
            Vector delta = point - _dragStart;
            Line guideline = _dragged as Line;
            if (guideline != null)
            {
                // Guidelines follow the pointer directly, without snapping: horizontal ones to its
                // Y, vertical ones to its X.
                PlaceGuideline(guideline, (bool)guideline.Tag ? point.Y : point.X);
                return;
            }
            if (_snapToGrid)
            {
                // Snapping rounds the offset to whole grid steps, so with 24-pixel cells 13 pixels
                // becomes 24 and 11 becomes 0.
                delta = new Vector(Math.Round(delta.X / GridStep) * GridStep, Math.Round(delta.Y / GridStep) * GridStep);
            }
            if (delta.Length == 0)
            {
                // A zero offset moves nothing and keeps the start point, so small moves add up
                // until they reach a step.
                return;
            }
            foreach (FrameworkElement frame in _selected)
            {
                SetFramePosition(frame, GetFramePosition(frame) + delta);
            }
            // The start moves by the applied offset, not to the pointer, so the unsnapped
            // remainder carries into the next move.
            _dragStart += delta;
        }

        private void OnDragEnd(object sender, MouseButtonEventArgs e)
        {
            // Detaches the handlers StartDrag attached and frees the mouse before clearing the
            // drag.
            _dragged.MouseMove -= OnDragMove;
            _dragged.MouseLeftButtonUp -= OnDragEnd;
            _dragged.ReleaseMouseCapture();
            _dragged = null;
        }

        private void OnProperties(object sender, RoutedEventArgs e)
        {
            // This and the other toolbar handlers do nothing until a controller is set.
            if (Controller != null)
            {
                Controller.FrameProperties();
            }
        }

        private void OnAddText(object sender, RoutedEventArgs e)
        {
            if (Controller != null)
            {
                Controller.AddTitleFrame();
            }
        }

        private void OnDelete(object sender, RoutedEventArgs e)
        {
            if (Controller != null)
            {
                Controller.OnCommand(ApplicationCommands.Delete);
            }
        }

        private void OnHorizontalGuideline(object sender, RoutedEventArgs e)
        {
            if (Controller != null)
            {
                Controller.AddHorizontalGuideline();
            }
        }

        private void OnVerticalGuideline(object sender, RoutedEventArgs e)
        {
            if (Controller != null)
            {
                Controller.AddVerticalGuideline();
            }
        }

        private void OnGrid(object sender, RoutedEventArgs e)
        {
            if (Controller != null)
            {
                Controller.ToggleGrid();
            }
        }
    }
}
