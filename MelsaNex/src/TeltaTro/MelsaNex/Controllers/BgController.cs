/*
 * Geocodes typed addresses, moves the map to a chosen result, and keeps a WPF view sized to its
 * host window. An address set through CurrentAddress is looked up only when ViewInfo is next read.
 * The found locations are cached until the address changes or Reset runs. Setting CurrentLocation
 * moves the map window named by Win, zooming to the best view when that mode is on; the mode is
 * read from ProPrefs and written back to it. A hook on the HwndSource resizes the view on WM_SIZE
 * and leaves every message marked unhandled, so other handlers still see it.
 */
using System.Windows.Interop;
using TeltaTro.MelsaNex.Docking;
using TeltaTro.MelsaNex.Interop;
using TeltaTro.MelsaNex.MiBingGeocode;
using TeltaTro.MelsaNex.Preferences;
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Windows;

namespace TeltaTro.MelsaNex.Controllers
{
    public partial class BgController : IBgController
    {
        public static int TmpBgParent = 0;
        private static int IDD_MOVEMAPTO_HELP = 10100;

        /// <summary>
        /// These are the window message codes the hook reacts to; every other message passes
        /// through untouched.
        /// </summary>
        private const int WM_SIZE = 0x0005;
        private const int WM_WINDOWPOSCHANGING = 0x0046;

        /// <summary>
        /// Map window identifier passed to MoveMapTo; it stays zero until the Win setter assigns
        /// it.
        /// </summary>
        private int win;
        private HwndSource _hwndSource;
        private IBgView _BgView;
        private BgControl _bgControl;
        /// <summary>
        /// Cached lookup result for _currentAddress; null means stale, and the ViewInfo getter
        /// refills it.
        /// </summary>
        private BgViewInfo _viewInfo;
        private MiLocation _selectedLocation;
        /// <summary>
        /// _confidence stays "Low" and _lang starts as "en-US"; both are passed with every lookup
        /// in OnFindLocation.
        /// </summary>
        private string _currentAddress, _confidence, _lang;
        /// <summary>
        /// Mirrors the ZoomToBestView preference: read once in the constructor, written back by the
        /// Type setter.
        /// </summary>
        private ViewType _bestView;

        public BgController(HwndSource hwndSource, IBgView bgView, bool bDockable)
        {
            _hwndSource = hwndSource;
            _BgView = bgView;
            _viewInfo = null;

            bgView.BgController = this;
            _confidence = "Low";
            _currentAddress = "";
            _lang = "en-US";

            // The controller's mode and the view's flag both start from the stored preference, so
            // a new controller starts with the zoom choice last written by Type.
            if (ProPrefs.BingGeocodeControl.ZoomToBestView)
            {
                _bestView = ViewType.BestView;
                _BgView.BestView = true;
            }
            else
            {
                _bestView = ViewType.Default;
                _BgView.BestView = false;
            }

            // Add a hook handler to the
            // HwndSource for this window.
            if (_hwndSource != null)
            {
                // Without a source no hook is added, so this controller then never resizes the
                // view or checks the floating pane.
                _hwndSource.AddHook(new HwndSourceHook(HwndSourceHookHandler));
            }
        }

        public virtual void ShowHelp()
        {
            // Help context 10100 is the same value held in IDD_MOVEMAPTO_HELP.
            InteropUtility.OpenHelpContext(10100u);
        }

        /// <summary>
        /// Calls Clear on any cached result before dropping it. The next ViewInfo read then looks
        /// up an empty address, which finds nothing. Clearing _selectedLocation makes the next
        /// CurrentLocation set copy its value again.
        /// </summary>
        public virtual void Reset()
        {
            _viewInfo?.Clear();
            _viewInfo = null;
            _currentAddress = "";
            _selectedLocation = null;
        }

        public virtual ObservableCollection<string> GetHistoryRequests(string address)
        {
            BingGeocode bg = new BingGeocode();
            return bg.GetHistoryRequests(address);
        }

        /// <summary>
        /// The first location set is copied from name, center and best view; after that the passed
        /// instance is stored as it is. The map moves to the location.
        /// </summary>
        public virtual MiLocation CurrentLocation
        {
            set
            {
                // A null value on the first set, or the first set after Reset, throws
                // NullReferenceException when Name is read.
                if (_selectedLocation == null)
                {
                    _selectedLocation = new MiLocation(value.Name, value.Center, value.BestView);
                }
                else
                {
                    _selectedLocation = value;
                }
                // The map moves on every set, even when the same location is set twice; the third
                // argument is true only in BestView mode.
                InteropUtility.MoveMapTo(win, _selectedLocation, _bestView == ViewType.BestView);
            }
            get
            {
                return _selectedLocation;
            }
        }

        /// <summary>
        /// Setting the address drops the locations found for the last one.
        /// </summary>
        public virtual String CurrentAddress
        {
            get
            {
                return _currentAddress;
            }
            set
            {
                _currentAddress = value;
                // Setting the same address again also drops the cache, so the next ViewInfo read
                // repeats the request.
                _viewInfo = null;
            }
        }

        public virtual String Lang
        {
            set
            {
                // Takes effect on the next lookup only; an already cached ViewInfo is not
                // refreshed.
                _lang = value;
            }
            get
            {
                return _lang;
            }
        }

        public virtual ViewType Type
        {
            set
            {
                // Persisting the choice to ProPrefs means the next BgController constructed starts
                // in the same mode.
                _bestView = value;

                if (value == ViewType.BestView)
                {
                    ProPrefs.BingGeocodeControl.ZoomToBestView = true;
                }
                else
                {
                    ProPrefs.BingGeocodeControl.ZoomToBestView = false;
                }
            }
        }

        public virtual BgViewInfo ViewInfo
        {
            get
            {
                // Each read after the cache is dropped makes one request; reads in between return
                // the same object.
                if (_viewInfo == null)
                {
                    _viewInfo = OnFindLocation(_currentAddress);
                }
                return _viewInfo;
            }
        }

        public virtual IBgView BgView
        {
            get
            {
                return _BgView;
            }
        }

        public HwndSource BgHwndSource
        { get { return _hwndSource; } }

        public int Win
        {
            get { return win; }
            set { win = value; }
        }

        private IntPtr HwndSourceHookHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only messages for this source's own window are acted on.
            IntPtr currentHwnd = _hwndSource.Handle;
            if (hwnd == currentHwnd)
            {
                switch (msg)
                {
                    case WM_SIZE:
                        {
                            OnHwndSourceSize();
                        }
                        break;

                    case WM_WINDOWPOSCHANGING:
                        // Skipped whenever Module1.bOleServer is non-zero; the pane id 34 is
                        // passed as it stands.
                        if (Module1.bOleServer == 0)
                        {
                            DockingManager dm = DockingManager.GetDockingManager();
                            if (dm != null)
                            {
                                dm.CloseFloatingPaneIfMinimized(34);
                            }
                        }
                        break;
                }
            }
            // pass unhandled messages along
            handled = false;
            // Returning zero with handled false lets default window processing still run for every
            // message, including the two acted on above.
            return IntPtr.Zero;
        }

        /// <summary>
        /// The locations found for the address (none for an empty one) of at least the pane's
        /// confidence; a failed request is shown and finds none.
        /// </summary>
        private BgViewInfo OnFindLocation(string address)
        {
            BgViewInfo viewInfo = new BgViewInfo();
            if (!string.IsNullOrEmpty(address))
            {
                try
                {
                    // Only WebException is caught. Any other exception reaches the ViewInfo getter
                    // before its assignment, so the cache stays null and the next read tries
                    // again.
                    foreach (MiLocation location in new BingGeocode().FindLocations(address, _lang, _confidence))
                    {
                        viewInfo.Locations.Add(location);
                    }
                }
                catch (WebException e)
                {
                    InteropUtility.ShowMessage(e.Message);
                }
            }
            return viewInfo;
        }

        /// <summary>
        /// The view takes the size of its window, in WPF units.
        /// </summary>
        private unsafe void OnHwndSourceSize()
        {
            FrameworkElement view = _hwndSource.RootVisual as FrameworkElement;
            tagRECT rect;
            // Nothing changes when the root visual is not a FrameworkElement or GetWindowRect
            // returns zero.
            if (view != null && Module1.GetWindowRect(_hwndSource.Handle.ToInt32(), &rect) != 0)
            {
                // Pixel sizes are divided by the DPI scale factors: a window 300 pixels wide at a
                // factor of 1.5 gives a Width of 200. The factors start at 1.0, so if left
                // unchanged the view takes the pixel size.
                double horizontal = 1.0, vertical = 1.0;
                InteropUtility.GetDPIScaleFactors(view, ref horizontal, ref vertical);
                view.Width = (rect.right - rect.left) / horizontal;
                view.Height = (rect.bottom - rect.top) / vertical;
            }
        }
    }
}
