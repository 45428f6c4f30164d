/*
 * Progress window that runs one IBackgroundWork on a BackgroundWorker thread as soon as it loads,
 * and closes itself when the work ends. Closing is refused until then, and the system menu is
 * stripped from the native style, so the user cannot dismiss the window early. The work's boolean
 * result is kept for the caller in OperationCompletedSuccessfully. An exception from the work is
 * shown in a message box and leaves that flag false.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// Work run off the UI thread by winSynchronizedProgressBar; the return value becomes
    /// OperationCompletedSuccessfully.
    /// </summary>
    public interface IBackgroundWork
    {
        bool DoWork();
    }

    public partial class winSynchronizedProgressBar : Window
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        IBackgroundWork m_IBackgroundWork;
        bool m_bOperationCompletedSuccessfully;
        /// <summary>
        /// Set only in RunWorkerCompleted; CanClose reads it to decide whether the window may
        /// close.
        /// </summary>
        bool m_bBackgroundProcessCompleted;

        public bool OperationCompletedSuccessfully
        {
            get { return m_bOperationCompletedSuccessfully; }
        }
        
        BackgroundWorker m_BackgroundWorkerThread = new BackgroundWorker();
        public winSynchronizedProgressBar(IBackgroundWork IBackgroundWork)
        {
            InitializeComponent();
            m_IBackgroundWork = IBackgroundWork;
            m_BackgroundWorkerThread.WorkerReportsProgress = false;
            m_BackgroundWorkerThread.WorkerSupportsCancellation = false;
            m_BackgroundWorkerThread.DoWork += new DoWorkEventHandler(m_BackgroundWorkerThread_DoWork);
            m_BackgroundWorkerThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_BackgroundWorkerThread_RunWorkerCompleted);
            SourceInitialized += new EventHandler(winProgressBar_SourceInitialized);
        }

        private void winProgressBar_SourceInitialized(object sender, EventArgs e)
        {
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
            var winHWND = new WindowInteropHelper(this);
            Int32 value = Win32Helper.GetWindowLong(winHWND.Handle, GWL_STYLE);
            // Clearing WS_SYSMENU removes the title-bar menu and its close button.
            Win32Helper.SetWindowLong(winHWND.Handle, GWL_STYLE, value & ~WS_SYSMENU);

        }

        private void winProgressBar_Loaded(object sender, RoutedEventArgs e)
        {
            StartWork();
        }

        /// <summary>
        /// Virtual so that derived windows can start the work another way. RunWorkerAsync throws if
        /// the worker is already running.
        /// </summary>
        protected virtual void StartWork()
        {
            m_BackgroundWorkerThread.RunWorkerAsync();
        }

        protected IBackgroundWork BackgroundWork
        {
            get { return m_IBackgroundWork; }
        }

        /// <summary>
        /// Overridable gate that the Closing handler reads.
        /// </summary>
        protected virtual bool CanClose
        {
            get { return m_bBackgroundProcessCompleted; }
        }

        private void m_BackgroundWorkerThread_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Runs on the worker thread. The flag written here is meant to be read by the
                // caller after the window closes.
                m_bOperationCompletedSuccessfully = m_IBackgroundWork.DoWork();
            }
            catch (Exception ex)
            {
                // Shown from the worker thread; the success flag keeps its default of false.
                MessageBox.Show(ex.Message);
            }
        }

        private void m_BackgroundWorkerThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Raised after DoWork ends, even when the work threw, because the exception is caught
            // inside DoWork. The flag must be set before Close, or the Closing handler would
            // cancel the close.
            m_bBackgroundProcessCompleted = true;
            Close();
        }

        private void winProgressBar_Closing(object sender, CancelEventArgs e)
        {
            if (!CanClose)
            {
                // Blocks every close attempt, from the user or from code, until the work has
                // completed.
                e.Cancel = true;
            }
        }
    }
}
