// The plain stand-in of the native host: its application object (ITeltaTro3), which the program
// reaches through the IDispatch pointer the host hands to ProAppDomainManager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using TeltaTro.MelsaNex.Interop;

namespace MelsaNexHost
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class HostApplication : ITeltaTro3
    {
        private readonly Dictionary<IntPtr, int> _callbacks = new Dictionary<IntPtr, int>();
        private readonly Dictionary<int, HostDockWindow> _dockWindows = new Dictionary<int, HostDockWindow>();

        /// <summary>
        /// Every command the program sent through Do or RunCommand, in order.
        /// </summary>
        public List<string> Commands { get; } = new List<string>();

        /// <summary>
        /// The expressions Eval answers from the host's own state; an unknown one is an error.
        /// </summary>
        public Dictionary<string, Func<string>> Expressions { get; } = new Dictionary<string, Func<string>>(StringComparer.OrdinalIgnoreCase);

        public object Application { get { return this; } }
        public object Parent { get { return this; } }
        public string Name { get { return "MelsaNex Host"; } }
        public string FullName { get { return typeof(HostApplication).Assembly.Location; } }
        public string Version { get { return "1200"; } }
        public bool Visible { get; set; } = true;
        public int LastErrorCode { get; set; }
        public string LastErrorMessage { get; private set; } = "";
        public object MBApplications { get { return null; } }
        public int ProductLevel { get { return 1200; } }
        public object MIMapGen { get { return null; } }

        public void Do(string command)
        {
            Record("Do", command);
        }

        public void RunCommand(string command)
        {
            Record("RunCommand", command);
        }

        public void RunMenuCommand(int id)
        {
            Record("RunMenuCommand", id.ToString());
        }

        public string Eval(string expression)
        {
            Func<string> answer;
            string value = "";
            if (expression != null && Expressions.TryGetValue(expression.Trim(), out answer))
            {
                SetError(0, "");
                value = answer();
            }
            else
            {
                SetError(1, "Unknown expression: " + expression);
            }
            Console.WriteLine("host: Eval {0} -> \"{1}\"", expression, value);
            return value;
        }

        public object DataObject(int windowID)
        {
            return null;
        }

        public void SetCallback(object callbackobject)
        {
            RegisterCallback(Marshal.GetIUnknownForObject(callbackobject));
            SetCallbackEvents(Marshal.GetIUnknownForObject(callbackobject), 7);
        }

        public void RegisterCallback(IntPtr callbackobject)
        {
            _callbacks[callbackobject] = 0;
        }

        public void SetCallbackEvents(IntPtr callbackobject, int eventFlags)
        {
            _callbacks[callbackobject] = eventFlags;
        }

        public void UnregisterCallback(IntPtr callbackobject)
        {
            _callbacks.Remove(callbackobject);
        }

        public int CallbackCount { get { return _callbacks.Count; } }

        /// <summary>
        /// The host's pane for the window joins the program's docking under an id the docking
        /// manager hands out.
        /// </summary>
        public unsafe object RegisterDockWindow(int hwnd, int domainid)
        {
            HostDockWindow window = new HostDockWindow(Module1.GetUniqueDockWindowId(), domainid);
            _dockWindows.Add(window.id, window);
            short registered = Module1.RegisterDockWindow((HWND__*)hwnd, window.id, 0, domainid);
            Console.WriteLine("host: RegisterDockWindow hwnd={0} domain={1} -> id {2} ({3})", hwnd, domainid, window.id, registered);
            return window;
        }

        public void UnregisterDockWindow(object dockWindow)
        {
            HostDockWindow window = dockWindow as HostDockWindow;
            if (window != null && _dockWindows.Remove(window.id))
            {
                Module1.UnregisterDockWindow(window.id);
                Console.WriteLine("host: UnregisterDockWindow id {0}", window.id);
            }
        }

        public IEnumerable<HostDockWindow> DockWindows { get { return _dockWindows.Values; } }

        // Host events, sent to each registered callback whose mask asks for them, through the
        // callback's ITeltaTroCallback vtable as the native host calls it: so the call runs in the
        // callback's own AppDomain (Mono turns a COM pointer back into the raw object of another
        // domain).

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int MenuItemHandlerCall(IntPtr callback, [MarshalAs(UnmanagedType.BStr)] string commandInfo);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int WindowContentsChangedCall(IntPtr callback, uint windowId, out int result);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int SetStatusTextCall(IntPtr callback, [MarshalAs(UnmanagedType.BStr)] string text, out int result);

        public void RaiseMenuItem(uint id)
        {
            Raise(1, "MenuItemHandler", typeof(MenuItemHandlerCall), id.ToString());
        }

        public void RaiseWindowContentsChanged(uint windowId)
        {
            Raise(2, "WindowContentsChanged", typeof(WindowContentsChangedCall), windowId, 0);
        }

        public void RaiseStatusText(string text)
        {
            Raise(4, "SetStatusText", typeof(SetStatusTextCall), text, 0);
        }

        private void Raise(int eventFlag, string method, Type call, params object[] args)
        {
            Guid iid = typeof(ITeltaTroCallback).GUID;
            int slot = Marshal.GetComSlotForMethodInfo(typeof(ITeltaTroCallback).GetMethod(method));
            foreach (KeyValuePair<IntPtr, int> callback in new List<KeyValuePair<IntPtr, int>>(_callbacks))
            {
                if ((callback.Value & eventFlag) != 0)
                {
                    IntPtr itf;
                    Marshal.ThrowExceptionForHR(Marshal.QueryInterface(callback.Key, ref iid, out itf));
                    try
                    {
                        Delegate send = Marshal.GetDelegateForFunctionPointer(Marshal.ReadIntPtr(Marshal.ReadIntPtr(itf), slot * IntPtr.Size), call);
                        Marshal.ThrowExceptionForHR((int)send.DynamicInvoke(new object[] { itf }.Concat(args).ToArray()));
                    }
                    finally
                    {
                        Marshal.Release(itf);
                    }
                }
            }
        }

        private void Record(string kind, string command)
        {
            Commands.Add(command);
            SetError(0, "");
            Console.WriteLine("host: {0} {1}", kind, command);
        }

        private void SetError(int code, string message)
        {
            LastErrorCode = code;
            LastErrorMessage = message;
        }
    }
}
