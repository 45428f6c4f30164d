/*
 * Code-behind for the library service preferences dialog. On load it copies the address and the
 * three timeouts (milliseconds turned into whole seconds) from the controller into plain
 * properties, then makes the window its own binding source. The buttons hand OK, Cancel, Help and
 * the address test back to the controller. Typing or pasting into the address box resets the
 * availability mode, a dependency property, to UNKNOWN. Every dependency property change re-runs
 * validation over the whole logical tree to enable or disable OK, and the native window style is
 * rewritten once the handle exists.
 */
using TeltaTro.MelsaNex.Controllers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace TeltaTro.MelsaNex.Dialogs
{
    public partial class winLibraryServicePreferencesView : Window
    {
        #region Private Data Members

        private string _currentServiceURL = string.Empty;
        private string _prevServiceURL = string.Empty;
        static string MBT_EXCEPTION_LIB_SERVICE = MiInteropManager.Properties.Resources.LS_MsgBoxTitle_LSException;

        static string TXT_SERVER_AVL = MiInteropManager.Properties.Resources.LS_TxtMsg_ServerStatusAvailable;
        static string TXT_SERVER_UAVL = MiInteropManager.Properties.Resources.LS_TxtMsg_ServerStatusUnavailable;
        static string TXT_SERVER_UNKNOWN = MiInteropManager.Properties.Resources.LS_TxtMsg_ServerStatusUnknown;

        /// <summary>
        /// Timeouts held in whole seconds, as the dialog shows them.
        /// </summary>
        private int _authenticationTimeout;
        private int _getCapabilitiesTimeout;
        private int _requestTimeout;
        private Exception _exception;
        private ILibraryServicePreferencesController _prefController;
        /// <summary>
        /// Registered as a dependency property so that bindings see each change and
        /// OnPropertyChanged runs for it.
        /// </summary>
        public static readonly DependencyProperty LibSvcAvailabilityModeProperty = DependencyProperty.Register("LibSvcAvailabilityMode",
            typeof(TeltaTro.MelsaNex.LibraryServices.AvailabilityMode), typeof(winLibraryServicePreferencesView));
        #endregion Private Data Members

        #region ctor

        /// <summary>
        /// Window_Loaded and every button handler call through the controller, so it must be
        /// non-null. The mode starts as UNKNOWN until load reads the stored one.
        /// </summary>
        public winLibraryServicePreferencesView(ILibraryServicePreferencesController micontroller)
            : this()
        {
            _prefController = micontroller;
            LibSvcAvailabilityMode = MelsaNex.LibraryServices.AvailabilityMode.UNKNOWN;
            SourceInitialized += new EventHandler(PreferencesViewDialog_SourceInitialized);
        }

        /// <summary>
        /// Reachable only through the public constructor, so outside code always passes a
        /// controller.
        /// </summary>
        private winLibraryServicePreferencesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once the native handle exists, which GetWindowLong and SetWindowLong need. It
        /// clears the minimize and maximize bits, sets the two further named bits in the same style
        /// value, writes the style back and drops the title-bar icon.
        /// </summary>
        private void PreferencesViewDialog_SourceInitialized(object sender, EventArgs e)
        {
            const int GWL_STYLE = -16;
            const int WS_MINIMIZEBOX = 0x20000;
            const int WS_MAXIMIZEBOX = 0x10000;
            var helper = new WindowInteropHelper(this);
            IntPtr hwnd = helper.Handle;
            int style = Win32Helper.GetWindowLong(hwnd, GWL_STYLE);
            style &= ~WS_MINIMIZEBOX;
            style &= ~WS_MAXIMIZEBOX;
            int WS_EX_DLGMODALFRAME = unchecked((int)0x80000000);
            style |= WS_EX_DLGMODALFRAME;
            int WS_EX_CONTEXTHELP = 0x80;
            style |= WS_EX_CONTEXTHELP;
            Win32Helper.SetWindowLong(hwnd, GWL_STYLE, style);
            Win32Helper.RemoveIcon(this);            
        }
        #endregion ctor

        #region Private Methods
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ServiceURL = PrefController.LibServiceURL;
            // Test is usable only with a non-empty address; txtBoxURL_TextChanged keeps this in
            // step afterwards.
            if (ServiceURL == string.Empty)
            {
                TestURL.IsEnabled = false;
            }
            else
            {
                TestURL.IsEnabled = true;
            }
            // Integer division drops the remainder and Math.Max turns negatives into 0: 30500 ms
            // gives 30 and -1000 gives 0.
            AuthenticationTimeout = Math.Max(0, PrefController.AuthenticationTimeOut / 1000);
            GetCapabilitiesTimeout = Math.Max(0, PrefController.CapabilityTimeOut / 1000);
            RequestTimeout = Math.Max(0, PrefController.RequestTimeOut / 1000);
            LibSvcAvailabilityMode = PrefController.LibSvcAvailabilityMode;
            // Set after the properties are filled, because those properties raise no change notice
            // and bindings read them when the context is assigned.
            this.DataContext = this;
            txtBoxURL.TextChanged += txtBoxURL_TextChanged;
            new WindowInteropHelper(this);
        }

        private void txtBoxURL_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            txtBoxURL.TextChanged += txtBoxURL_TextChanged;
        }

        private void txtBoxURL_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A change made while the window is active resets the mode to UNKNOWN, since an
            // earlier availability result no longer matches the new address.
            if (IsActive)
            {
                LibSvcAvailabilityMode = MelsaNex.LibraryServices.AvailabilityMode.UNKNOWN;
            }
            string strURL = txtBoxURL.Text;
            if (strURL == string.Empty)
            {
                TestURL.IsEnabled = false;
                return;
            }
            TestURL.IsEnabled = true;
        }

        #endregion Private Methods

        #region Public Properties
        public Exception Exception { get { return _exception; } set { _exception = value; } }
        
        public ILibraryServicePreferencesController PrefController
        {
            get { return _prefController; }
        }

        public string ServiceURL
        {
            get { return _currentServiceURL; }
            set { _currentServiceURL = value; }
        }

        public string PrevServiceURL
        {
            get { return _prevServiceURL; }
            set { _prevServiceURL = value; }
        }

        public int AuthenticationTimeout
        {
            get { return _authenticationTimeout; }
            set { _authenticationTimeout = value; }
        }

        public int GetCapabilitiesTimeout
        {
            get { return _getCapabilitiesTimeout; }
            set { _getCapabilitiesTimeout = value; }
        }

        public int RequestTimeout
        {
            get { return _requestTimeout; }
            set { _requestTimeout = value; }
        }
        #endregion Public Properties

        #region Validation of Properties

        /// <summary>
        /// Runs for every dependency property change on the window, including
        /// LibSvcAvailabilityMode. btnOk may not exist yet while InitializeComponent runs, hence
        /// the null and IsInitialized check.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (btnOk != null && btnOk.IsInitialized)
            {
                btnOk.IsEnabled = IsValid(this, false);
            }
        }

        public TeltaTro.MelsaNex.LibraryServices.AvailabilityMode LibSvcAvailabilityMode
        {
            get
            {
                return (TeltaTro.MelsaNex.LibraryServices.AvailabilityMode)GetValue(LibSvcAvailabilityModeProperty);
            }
            set
            {
                SetValue(LibSvcAvailabilityModeProperty, value);
            }
        }
        /// <summary>
        /// Walks the logical tree depth-first and returns false at the first element with a
        /// validation error, focusing that element when setFocus is true and it takes input. It
        /// returns true only when no element in the tree has an error.
        /// </summary>
        private bool IsValid(DependencyObject node, bool setFocus)
        {
            // Validate all the bindings on the passed node   
            if (null != node)
            {
                if (Validation.GetHasError(node))
                {
                    if (node is IInputElement)
                    {
                        if (setFocus)
                        {
                            Keyboard.Focus((IInputElement)node);
                        }
                    }
                    return false;
                }
            }

            // Recursively check the passed node children              
            foreach (object subnode in LogicalTreeHelper.GetChildren(node))
            {
                if (subnode is DependencyObject)
                {
                    if (!IsValid((DependencyObject)subnode, setFocus))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion Validation of Properties

        #region UI Events Handling
        /// <summary>
        /// When the controller's OnOK returns false, the dialog stays open with the entered values.
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {            
            if (PrefController.OnOK())
            {
                DialogResult = true;
            }
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            PrefController.OnCancel();
            DialogResult = false;
            Close();
        }

        private void buttonTestURL_Click(object sender, RoutedEventArgs e)
        {
            PrefController.TestURL();
        }

        /// <summary>
        /// F1 anywhere in the window opens help. Marking the key handled stops later handlers from
        /// acting on it.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                e.Handled = true;
                PrefController.ShowHelp();
            }
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            PrefController.ShowHelp();
        }

        /// <summary>
        /// Pasting changes the address too, so the mode resets here without the IsActive check that
        /// typed changes use.
        /// </summary>
        private void PastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            LibSvcAvailabilityMode = TeltaTro.MelsaNex.LibraryServices.AvailabilityMode.UNKNOWN;
        }
        #endregion UI Events Handling
    }
}
