// The plain stand-in of the native host: a dock window the host made for a window handle that the
// program registered, as a pane of the program's docking manager: its calls go through the
// program's dock window exports. Each call sets LastErrorCode: 0, or the dock system's
// invalid-window code when the pane is gone (unregistered, or its domain unloaded) or is closed.
using System;
using System.Runtime.InteropServices;
using TeltaTro.MelsaNex.Interop;

namespace MelsaNexHost
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class HostDockWindow : IDockWindow
    {
        public const int ErrInvalidWindow = 1721;

        private readonly int _id;
        private int _left, _top, _right = 300, _bottom = 300;

        public HostDockWindow(int id, int domainId)
        {
            _id = id;
            DomainId = domainId;
        }

        public int DomainId { get; private set; }

        public bool Registered
        {
            get { return Module1.GetDockWindowExists(_id) != 0; }
        }

        public int id { get { return _id; } }
        public int LastErrorCode { get; set; }
        public string LastErrorMessage { get; private set; } = "";

        public bool Active { get { return Check(false) && Module1.GetDockWindowActive(_id) != 0; } }
        public bool Closed { get { return !Check(false) || Module1.GetDockWindowClosed(_id) != 0; } }
        public bool Floating { get { return Check(false) && Module1.GetDockWindowFloating(_id) != 0; } }
        public bool Pinned { get { return Check(false) && Module1.GetDockWindowPinned(_id) != 0; } }
        public DockPosition DockPosition { get { return (DockPosition)DockState(0); } }
        public int DockSizeCX { get { return DockState(1); } }
        public int DockSizeCY { get { return DockState(2); } }

        public unsafe string Title
        {
            get
            {
                sbyte* caption = stackalloc sbyte[256];
                caption[0] = 0;
                caption[255] = 0;
                if (Check(false))
                {
                    Module1.GetDockWindowCaption(_id, caption, 255);
                }
                return new string(caption);
            }
            set
            {
                if (Check(true))
                {
                    IntPtr caption = Marshal.StringToHGlobalAnsi(value);
                    Module1.SetDockWindowCaption(_id, (sbyte*)caption);
                    Marshal.FreeHGlobal(caption);
                }
            }
        }

        public void Activate()
        {
            if (Check(false))
            {
                Module1.ShowDockWindow(_id);
            }
        }

        public void Close()
        {
            if (Check(true))
            {
                Module1.CloseDockWindow(_id);
            }
        }

        public void Dock(DockPosition dockPosition, int cx, int cy)
        {
            if (Check(true))
            {
                Module1.DockDockWindow(_id, (int)dockPosition, cx, cy);
            }
        }

        public void Float(int left, int top, int right, int bottom)
        {
            if (Check(true))
            {
                Module1.FloatDockWindow(_id, left, top, right, bottom);
                _left = left; _top = top; _right = right; _bottom = bottom;
            }
        }

        /// <summary>
        /// The rectangle the window was last floated at: the program has no export to read it.
        /// </summary>
        public void FloatSize(out int left, out int top, out int right, out int bottom)
        {
            Check(false);
            left = _left; top = _top; right = _right; bottom = _bottom;
        }

        public void Pin()
        {
            if (Check(true))
            {
                Module1.PinDockWindow(_id);
            }
        }

        /// <summary>
        /// The pane's dock position, width or height (0, 1, 2), as GetDockWindowDockState gives them.
        /// </summary>
        private unsafe int DockState(int part)
        {
            int* state = stackalloc int[3];
            state[0] = state[1] = state[2] = 0;
            if (Check(false))
            {
                Module1.GetDockWindowDockState(_id, state, state + 1, state + 2);
            }
            return state[part];
        }

        /// <summary>
        /// A pane the docking manager doesn't know is unknown to the dock system; a closed one can
        /// only be read or activated again.
        /// </summary>
        private bool Check(bool needsOpen)
        {
            bool ok = Registered && !(needsOpen && Module1.GetDockWindowClosed(_id) != 0);
            LastErrorCode = ok ? 0 : ErrInvalidWindow;
            LastErrorMessage = ok ? "" : "Invalid dock window " + _id;
            return ok;
        }
    }
}
