/*
 * Wraps an IDockWindow supplied at construction and exposes its state and actions to managed
 * callers, turning the host's error codes into exceptions. Each member except id forwards one call
 * to the wrapped window and then runs CheckForErrors. CheckForErrors reads LastErrorCode and
 * throws when it holds one of five known dock error codes. Getters read the value before that
 * check, so a failed read throws instead of returning a stale result.
 */
using System;
using MIErrorConstants = TeltaTro.MelsaNex.Interop.DockErrors;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// Represents a Dock Window in TeltaTro Pro.
    /// </summary>
    public class DockWindow : MarshalByRefObject
    {
        /// <summary>
        /// Internal, so instances are made only inside the assembly;
        /// TeltaTroApplicationProxy.RegisterDockWindow creates one for each window it registers.
        /// </summary>
        internal DockWindow(IDockWindow dockWindow)
        {
            InternalDockWindow = dockWindow;
        }

        /// <summary>
        /// Returns the local ID assigned to the windows when passed through to teltatro RegisterDockWindow
        /// </summary>
        public int id
        {
            get
            {
                // Not followed by CheckForErrors, which lets CheckForErrors read id while building
                // its exceptions without calling itself again.
                return InternalDockWindow.id;
            }
        }

        /// <summary>
        /// Gets or sets the Title of the Dock Window
        /// </summary>
        public string Title
        {
            get
            {
                string title = InternalDockWindow.Title;
                CheckForErrors();
                return title;
            }
            set
            {
                InternalDockWindow.Title = value;
                CheckForErrors();
            }
        }

        /// <summary>
        /// Gets whether the Dock Window is pinned in TeltaTro Pro
        /// </summary>
        public bool Pinned
        {
            get
            {
                bool pinned = InternalDockWindow.Pinned;
                CheckForErrors();
                return pinned;
            }
        }
        public void Pin()
        {
            InternalDockWindow.Pin();
            CheckForErrors();
        }

        public void Close()
        {
            InternalDockWindow.Close();
            CheckForErrors();
        }

        public bool Closed
        {
            get
            {
                bool closed = InternalDockWindow.Closed;
                CheckForErrors();
                return closed;
            }
        }

        public bool Floating
        {
            get
            {
                bool floating = InternalDockWindow.Floating;
                CheckForErrors();
                return floating;
            }
        }

        public void Activate()
        {
            InternalDockWindow.Activate();
            CheckForErrors();
        }

        public bool Active
        {
            get
            {
                bool active = InternalDockWindow.Active;
                CheckForErrors();
                return active;
            }
        }

        /// <summary>
        /// cx and cy are passed to the host as given; no range check happens here.
        /// </summary>
        public void Dock(DockPosition dockPosition, int cx, int cy)
        {
            InternalDockWindow.Dock(dockPosition, cx, cy);
            CheckForErrors();
        }

        public void Float(int Left, int Top, int Right, int Bottom)
        {
            InternalDockWindow.Float(Left, Top, Right, Bottom);
            CheckForErrors();
        }

        public DockPosition DockPosition
        {
            get
            {
                DockPosition result = InternalDockWindow.DockPosition;
                CheckForErrors();
                return result;
            }
        }

        public int DockSizeCX
        {
            get
            {
                int result = InternalDockWindow.DockSizeCX;
                CheckForErrors();
                return result;
            }
        }

        public int DockSizeCY
        {
            get
            {
                int result = InternalDockWindow.DockSizeCY;
                CheckForErrors();
                return result;
            }
        }

        /// <summary>
        /// The wrapped call uses out parameters, so the values the caller passes in are not read
        /// and are overwritten when the call returns.
        /// </summary>
        public void FloatSize(ref int Left, ref int Top, ref int Right, ref int Bottom)
        {
            InternalDockWindow.FloatSize(out Left, out Top, out Right, out Bottom);
            CheckForErrors();
        }

        /// <summary>
        /// Returning null gives the remoting lease no expiry, so a proxy held in another
        /// application domain is not disconnected after an idle period.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Set once in the constructor; TeltaTroApplicationProxy.UnregisterDockWindow reads it to
        /// hand the raw interface back to the host.
        /// </summary>
        internal IDockWindow InternalDockWindow { get; private set; }

        void CheckForErrors()
        {
            // The integer is cast to DockErrors without validation; any value other than the five
            // cases below falls through and the method returns normally.
            MIErrorConstants v = (MIErrorConstants)InternalDockWindow.LastErrorCode;
            switch (v)
            {
                case MIErrorConstants.E_MI_DOCK_SYSTEM_CREATE_WINDOW:
                    // Window-specific errors carry this window's id, while initialization and
                    // unknown errors carry none.
                    throw new MIDockSystemCreateWindowException(id);
                case MIErrorConstants.E_MI_DOCK_SYSTEM_INIT:
                    throw new MIDockSystemInitializationException();
                case MIErrorConstants.E_MI_DOCK_SYSTEM_INVALID_WINDOW:
                    throw new MIDockSystemInvalidWindowException(id);
                case MIErrorConstants.E_MI_DOCK_SYSTEM_NOT_INITIALIZED:
                    throw new MIDockSystemNotInitializedException();
                case MIErrorConstants.E_MI_DOCK_SYSTEM_UNKNOWN:
                    throw new MIDockSystemUnknownException();
            }
        }
    }
}
