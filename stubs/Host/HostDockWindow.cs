// The plain stand-in of the native host: a dock window the host made for a window handle that the
// program registered. Each call sets LastErrorCode: 0, or the dock system's invalid-window code when
// the window was unregistered or is closed.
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
        private string _title = "";
        private DockPosition _position = DockPosition.PositionLeft;
        private int _cx = 200, _cy = 200;
        private int _left, _top, _right = 300, _bottom = 300;
        private bool _active, _closed, _pinned;

        public HostDockWindow(int id, int domainId)
        {
            _id = id;
            DomainId = domainId;
            Registered = true;
        }

        public int DomainId { get; private set; }
        public bool Registered { get; set; }

        public int id { get { return _id; } }
        public int LastErrorCode { get; set; }
        public string LastErrorMessage { get; private set; } = "";

        public bool Active { get { return Check(false) && _active; } }
        public bool Closed { get { return !Check(false) || _closed; } }
        public bool Floating { get { return Check(false) && _position == DockPosition.PositionFloat; } }
        public bool Pinned { get { return Check(false) && _pinned; } }
        public DockPosition DockPosition { get { Check(false); return _position; } }
        public int DockSizeCX { get { Check(false); return _cx; } }
        public int DockSizeCY { get { Check(false); return _cy; } }

        public string Title
        {
            get { Check(false); return _title; }
            set { if (Check(true)) _title = value; }
        }

        public void Activate()
        {
            if (Check(false))
            {
                _closed = false;
                _active = true;
            }
        }

        public void Close()
        {
            if (Check(true))
            {
                _closed = true;
                _active = false;
            }
        }

        public void Dock(DockPosition dockPosition, int cx, int cy)
        {
            if (Check(true))
            {
                _position = dockPosition;
                _cx = cx;
                _cy = cy;
            }
        }

        public void Float(int left, int top, int right, int bottom)
        {
            if (Check(true))
            {
                _position = DockPosition.PositionFloat;
                _left = left; _top = top; _right = right; _bottom = bottom;
            }
        }

        public void FloatSize(out int left, out int top, out int right, out int bottom)
        {
            Check(false);
            left = _left; top = _top; right = _right; bottom = _bottom;
        }

        public void Pin()
        {
            if (Check(true))
            {
                _pinned = true;
            }
        }

        /// <summary>
        /// An unregistered window is unknown to the dock system; a closed one can only be read or
        /// activated again.
        /// </summary>
        private bool Check(bool needsOpen)
        {
            bool ok = Registered && !(needsOpen && _closed);
            LastErrorCode = ok ? 0 : ErrInvalidWindow;
            LastErrorMessage = ok ? "" : "Invalid dock window " + _id;
            return ok;
        }
    }
}
