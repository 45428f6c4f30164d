/*
 * Keeps a WPF tool window and a DockingPane in step, in both directions. Place copies the pane's
 * title, its floating rectangle or docked size, and its visibility onto the window, converting
 * device pixels to WPF units. When the user moves or sizes the window, RecordBounds converts back
 * and writes the pane's floating rectangle or docked size. When the user closes the window, it
 * becomes a ClosePane request to the docking manager. Only Destroy lets the window actually close.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace TeltaTro.MelsaNex.Docking
{
    /// <summary>
    /// A pane's tool window, owned by the host's main window: it holds the pane's content window and
    /// stands against the main window's side at the pane's size, or floats at its rectangle. The
    /// pane's sizes are in device pixels.
    /// </summary>
    internal class DockingPaneWindow : Window, IDockingPaneView
    {
        private readonly DockingPane _pane;
        /// <summary>
        /// Set by Destroy so that OnClosing lets the close through and OnDeactivated doesn't hide a
        /// window that is ending.
        /// </summary>
        private bool _destroying;
        /// <summary>
        /// True while Place sets the position and size, so the change events this causes are not
        /// written back into the pane.
        /// </summary>
        private bool _placing;

        public DockingPaneWindow(DockingPane pane)
        {
            _pane = pane;
            WindowStyle = WindowStyle.ToolWindow;
            ShowInTaskbar = false;
            // Owned by the host's frame window, the tool window stays above that window; together
            // with ShowInTaskbar it gets no taskbar entry.
            new WindowInteropHelper(this).Owner = new IntPtr(Module1.get_frame_hwnd());
            Content = new HwndContentHost(pane.Content);
        }

        public unsafe void Place()
        {
            Title = _pane.Title;
            // Starts from the floating rectangle, and a negative width or height becomes 0:
            // FloatLeft 500 and FloatRight 400 give a width of 0.
            Rect bounds = new Rect(_pane.FloatLeft, _pane.FloatTop,
                Math.Max(0, _pane.FloatRight - _pane.FloatLeft), Math.Max(0, _pane.FloatBottom - _pane.FloatTop));
            tagRECT frame;
            // A docked pane starts from the frame's rectangle, keeping the frame's full length
            // along its side; if GetWindowRect fails, the floating rectangle is used even for a
            // docked pane.
            if (_pane.State != DockState.Float && Module1.GetWindowRect(Module1.get_frame_hwnd(), &frame) != 0)
            {
                bounds = new Rect(frame.left, frame.top, frame.right - frame.left, frame.bottom - frame.top);
                switch (_pane.State)
                {
                    case DockState.Left:
                        bounds.Width = _pane.DockCX;
                        break;
                    case DockState.Right:
                        // A right-docked window ends at the frame's right edge: frame.right 1900
                        // and DockCX 300 give X 1600 and a width of 300.
                        bounds.X = frame.right - _pane.DockCX;
                        bounds.Width = _pane.DockCX;
                        break;
                    case DockState.Top:
                        bounds.Height = _pane.DockCY;
                        break;
                    case DockState.Bottom:
                        bounds.Y = frame.bottom - _pane.DockCY;
                        bounds.Height = _pane.DockCY;
                        break;
                }
            }
            // Device pixels are divided by the DPI scale to get WPF units: X 300 at a scale of 1.5
            // becomes Left 200.
            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            _placing = true;
            Left = bounds.X / dpi.DpiScaleX;
            Top = bounds.Y / dpi.DpiScaleY;
            Width = bounds.Width / dpi.DpiScaleX;
            Height = bounds.Height / dpi.DpiScaleY;
            _placing = false;
            // A closed pane stays hidden after placing, as does an unpinned pane that isn't
            // active; any other pane is shown.
            if (_pane.IsClosed || (!_pane.IsPinned && !_pane.IsActive))
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        public void Destroy()
        {
            _destroying = true;
            Close();
        }

        /// <summary>
        /// The user closing the window closes the pane; only Destroy ends the window.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (!_destroying)
            {
                // Cancelling keeps the window alive; the manager closes the pane instead, and the
                // window ends only through Destroy.
                e.Cancel = true;
                DockingManager.GetDockingManager().ClosePane(_pane.Id);
            }
            base.OnClosing(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            // Marking the pane active makes Place keep an unpinned pane shown while it has the
            // focus.
            _pane.IsActive = true;
            base.OnActivated(e);
        }

        /// <summary>
        /// An unpinned pane hides against its side again when it loses the focus.
        /// </summary>
        protected override void OnDeactivated(EventArgs e)
        {
            _pane.IsActive = false;
            if (!_pane.IsPinned && !_destroying)
            {
                Hide();
            }
            base.OnDeactivated(e);
        }

        /// <summary>
        /// The user moving or sizing the window changes the pane's floating rectangle, or its
        /// docked width or height.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            RecordBounds();
            base.OnLocationChanged(e);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            RecordBounds();
            base.OnRenderSizeChanged(sizeInfo);
        }

        private void RecordBounds()
        {
            // Ignores changes that Place causes and changes while the window is hidden, so placing
            // or hiding never overwrites the pane's stored sizes.
            if (_placing || !IsVisible)
            {
                return;
            }
            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            // WPF sizes go back to device pixels, rounded: an ActualWidth of 200 at a scale of 1.5
            // gives cx 300.
            int cx = (int)Math.Round(ActualWidth * dpi.DpiScaleX);
            int cy = (int)Math.Round(ActualHeight * dpi.DpiScaleY);
            switch (_pane.State)
            {
                case DockState.Float:
                    _pane.FloatLeft = (int)Math.Round(Left * dpi.DpiScaleX);
                    _pane.FloatTop = (int)Math.Round(Top * dpi.DpiScaleY);
                    // The right and bottom edges follow from the left and top plus the size, so
                    // the floating rectangle always matches the window.
                    _pane.FloatRight = _pane.FloatLeft + cx;
                    _pane.FloatBottom = _pane.FloatTop + cy;
                    break;
                case DockState.Left:
                case DockState.Right:
                    _pane.DockCX = cx;
                    break;
                // Top, Bottom and any other docked state store only the height.
                default:
                    _pane.DockCY = cy;
                    break;
            }
        }
    }
}
