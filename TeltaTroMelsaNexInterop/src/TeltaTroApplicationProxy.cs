using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

// Wraps the ITeltaTro3 interface defined in IDL in a way that can be consumed properly in managed code 
namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// MarshalByRef class that represents the application
    /// </summary>
    internal class TeltaTroApplicationProxy : MarshalByRefObject
    {
        private ITeltaTro3 _teltatro;
        /// <summary>
        /// Holds every registered DockWindow, so the wrappers stay referenced until
        /// UnregisterDockWindow removes them.
        /// </summary>
        private List<DockWindow> _dockWindows;

        /// <summary>
        /// Creates a new instance used in managed code scenarios
        /// </summary>
        /// <param name="idisp"></param>
        public TeltaTroApplicationProxy(IntPtr idisp)
        {
            // Get a reference to the COM ITeltaTro3 interface based on the IDispatch pointer supplied as an argument
            _teltatro = (ITeltaTro3)Marshal.GetObjectForIUnknown(idisp);
            _dockWindows = new List<DockWindow>();
        }

        public void Dispose()
        {    
        }

        public void Do(string command)
        {
            _teltatro.Do(command);
        }

        public string Eval(string expression)
        {
            return _teltatro.Eval(expression);
        }

        public string Name
        {
            get { return _teltatro.Name; }
        }

        public string FullName
        {
            get { return _teltatro.FullName; }
        }

        public string Version
        {
            get { return _teltatro.Version; }
        }

        public int LastErrorCode
        {
            get
            {
                return _teltatro.LastErrorCode;
            }
        }

        public string LastErrorMessage
        {
            get
            {
                return _teltatro.LastErrorMessage;
            }
        }

        // Unlike xtalk registration, which expects a window handle, the new C# API wants a parent window handle.  Proxy used to do the conversion
        public DockWindow RegisterDockWindow(IntPtr hwnd, int domainId)
        {
            // ToInt32 throws OverflowException when the handle value does not fit in 32 bits.
            IDockWindow dw = (IDockWindow)_teltatro.RegisterDockWindow(hwnd.ToInt32(), domainId);
            DockWindow dockWindow = new DockWindow(dw);
            _dockWindows.Add(dockWindow);
            return dockWindow;
        }

        // Simplify client applications by always excepting DockWindow objects and unboxing to IDispatch object as required for COM
        public void UnregisterDockWindow(DockWindow dockWindow)
        {
            // Remove returns false for a window not in the list. The host unregister still runs.
            _dockWindows.Remove(dockWindow);
            IDockWindow win = dockWindow.InternalDockWindow;
            _teltatro.UnregisterDockWindow(win);
        }

        /// <summary>
        /// A null lease keeps the proxy reachable across AppDomains for as long as its domain
        /// lives.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void RegisterCallback(IntPtr callbackobject)
        {
            _teltatro.RegisterCallback(callbackobject);
        }

        public void SetCallbackEvents(IntPtr callbackobject, int eventFlags)
        {
            _teltatro.SetCallbackEvents(callbackobject, eventFlags);
        }

        public void UnregisterCallback(IntPtr callbackobject)
        {
            _teltatro.UnregisterCallback(callbackobject);
        }
    }
}
