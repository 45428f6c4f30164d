/*
 * Gives managed code an application object that forwards commands, evaluations, properties and
 * dock window registration to a TeltaTroApplicationProxy, and exposes three host notifications as
 * .NET events. One callback object is created and registered with the host on the first
 * subscription. Every subscribe or unsubscribe then recomputes the event flags from the non-empty
 * handler lists and sends them to the host, and the callback is unregistered once no handlers
 * remain.
 */
using System;
using System.Runtime.InteropServices;

// Wraps the ITeltaTro3 interface defined in IDL in a way that can be consumed properly in managed code 
namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// Each argument class carries the single value the host reports: a menu item id, the new
    /// status bar text, or a window id.
    /// </summary>
    public class MenuItemClickEventArgs : EventArgs
    {
        public MenuItemClickEventArgs(uint id)
        {
            this.Id = id;
        }
        public uint Id { get; private set; }
    }

    public class StatusBarTextChangedEventArgs : EventArgs
    {
        public StatusBarTextChangedEventArgs(string text)
        {
            this.Text = text;
        }
        public string Text { get; private set; }
    }

    public class WindowContentsChangedEventArgs : EventArgs
    {
        public WindowContentsChangedEventArgs(uint id)
        {
            this.Id = id;
        }
        public uint Id { get; private set; }
    }

    public class TeltaTroApplication
    {
        private readonly TeltaTroApplicationProxy _teltatro;
        private TeltaTroCallBack _teltatroCallback;
        private IntPtr _teltatroCallbackIDisp;
        /// <summary>
        /// Recorded at construction so Dispose can tell whether it runs on the thread that created
        /// this object.
        /// </summary>
        private readonly int _creationThreadId;

        internal TeltaTroApplication(TeltaTroApplicationProxy TeltaTroApplicationProxy)
        {
            _creationThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            _teltatro = TeltaTroApplicationProxy;     
        }

        public void Dispose()
        {
            // if our muti-cast delegate still exists on the COM side,
            // remove the delegate to avoid leaking and not cleaning up.
            if (_teltatroCallback != null)
            {
                int currentThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

                // On any other thread the host callback stays registered, and only the handler
                // lists below are cleared.
                if (currentThreadId == _creationThreadId)
                {
                    _teltatro.UnregisterCallback(_teltatroCallbackIDisp);
                }
            }

            // The stores are cleared directly, bypassing the remove accessors, so no flag updates
            // are sent to the host here.
            WindowContentsChangedEventStore = null;
            StatusBarTextChangedEventStore = null;
            MenuItemClickEventStore = null;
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

        public DockWindow RegisterDockWindow(IntPtr hwnd)
        {
            // The current application domain's Id is sent with the window handle; the proxy keeps
            // the returned DockWindow in its own list until UnregisterDockWindow.
            return _teltatro.RegisterDockWindow(hwnd, System.AppDomain.CurrentDomain.Id);         
        }

        public void UnregisterDockWindow(DockWindow dockWindow)
        {
            _teltatro.UnregisterDockWindow(dockWindow);
        }

        // We define the events like this because we want to wrap the IDispatch object declared in IDL and
        // defined in the TLB with our own defined object ad because IDL doesn't support conceptual events
        public event WindowContentsChangedEventHandler WindowContentsChanged
        {
            // The handler is added before OnEventSubscribe so the recomputed flags include this
            // event; remove likewise updates the flags only after the handler is gone.
            add { WindowContentsChangedEventStore += value; OnEventSubscribe(); }
            remove { WindowContentsChangedEventStore -= value; OnEventUnsubscribe(); }
        }

        public event StatusBarTextChangedEventHandler StatusBarTextChanged
        {
            add { StatusBarTextChangedEventStore += value; OnEventSubscribe(); }
            remove { StatusBarTextChangedEventStore -= value; OnEventUnsubscribe(); }
        }

        public event MenuItemClickEventHandler MenuItemClick
        {
            add { MenuItemClickEventStore += value; OnEventSubscribe(); }
            remove { MenuItemClickEventStore -= value; OnEventUnsubscribe(); }
        }

        //These 3 lines are a workaround as you can't explicitly invoke a delegate but rather have to go via a member function
        internal void OnMenuItemClick(uint id)
        {
            // A delegate field with no subscribers is null, and invoking it would throw, so
            // nothing is raised then; otherwise the handlers get this object as sender.
            if (MenuItemClickEventStore != null)
            {
                MenuItemClickEventStore(this, new MenuItemClickEventArgs(id));
            }
        }

        internal void OnStatusBarTextChanged(string text)
        {
            if (StatusBarTextChangedEventStore != null)
            {
                StatusBarTextChangedEventStore(this, new StatusBarTextChangedEventArgs(text));
            }
        }

        internal void OnWindowContentsChanged(uint id)
        {
            if (WindowContentsChangedEventStore != null)
            {
                WindowContentsChangedEventStore(this, new WindowContentsChangedEventArgs(id));
            }
        }

        private WindowContentsChangedEventHandler WindowContentsChangedEventStore;
        private StatusBarTextChangedEventHandler StatusBarTextChangedEventStore;
        private MenuItemClickEventHandler MenuItemClickEventStore;

        private void OnEventSubscribe()
        {
            // Only the first subscription creates and registers the callback; later ones reuse the
            // same IDispatch pointer and only send new flags.
            if (_teltatroCallback == null)
            {
                _teltatroCallback = new TeltaTroCallBack() { TeltaTroApplication = this };
                // The host identifies the callback by this pointer, so the same value is used for
                // registering, setting flags and unregistering.
                _teltatroCallbackIDisp = Marshal.GetIDispatchForObject(_teltatroCallback);
                _teltatro.RegisterCallback(_teltatroCallbackIDisp);
            }

            _teltatro.SetCallbackEvents(_teltatroCallbackIDisp, (int)GetCallbackEvents());
        }

        private void OnEventUnsubscribe()
        {
            CallbackEvents events = GetCallbackEvents();

            // Once the last handler is removed, the callback is unregistered and dropped, so a
            // later subscription creates and registers a new one.
            if (events == CallbackEvents.None)
            {
                _teltatro.UnregisterCallback(_teltatroCallbackIDisp);
                _teltatroCallback = null;
            }
            else
            {
                _teltatro.SetCallbackEvents(_teltatroCallbackIDisp, (int)events);
            }
        }

        /// <summary>
        /// For example, MenuItemClick and StatusBarTextChanged subscribers with no
        /// WindowContentsChanged ones give MenuItem | SetStatusText, and no subscribers give None.
        /// </summary>
        private CallbackEvents GetCallbackEvents()
        {
            CallbackEvents events = CallbackEvents.None;

            if (MenuItemClickEventStore != null)
            {
                events |= CallbackEvents.MenuItem;
            }

            if (WindowContentsChangedEventStore != null)
            {
                events |= CallbackEvents.WindowChanged;
            }

            if(StatusBarTextChangedEventStore != null)
            {
                events |= CallbackEvents.SetStatusText;
            }

            return events;
        }
    }
}
