/*
 * Runs the example add-in the way the host runs it. Each test's constructor starts the host
 * program and registers the ExampleAddIn.dll that sits beside the test assembly, and Dispose
 * unregisters it, so every test starts from a freshly registered add-in. Calls go through Call,
 * which hands SimpleArg arguments to AddInManager.CallMethod and returns the SimpleArg it fills.
 * The checks read what the host side records: the domains and assemblies in Program.UnmanagedHost,
 * the commands and dock windows of Program.Application, and the panes of the shared
 * DockingManager. The last test drives the unsafe value-block path through
 * Module1.CallAddInMethod.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using MelsaNexHost;
using TeltaTro;
using TeltaTro.MelsaNex.Docking;
using TeltaTro.MelsaNex.Interop;
using Xunit;

namespace MelsaNex.Tests
{
    /// <summary>
    /// The example add-in run as the host runs it: through AddInManager, in a domain of its own.
    /// </summary>
    public class AddInTests : IDisposable
    {
        /// <summary>
        /// The add-in's full path is also the key the tests pass to AddInManager, and it appears in
        /// the command the add-in prints for a menu item.
        /// </summary>
        private static readonly string AddIn = Path.Combine(Path.GetDirectoryName(typeof(AddInTests).Assembly.Location), "ExampleAddIn.dll");

        public AddInTests()
        {
            Program.Start();
            AddInManager.Instance.RegisterAddIn(AddIn);
        }

        public void Dispose()
        {
            AddInManager.Instance.UnregisterAddIn(AddIn);
        }

        /// <summary>
        /// An argument marked byRef is one whose Data the test expects to be replaced after the
        /// call, as with total in the first test.
        /// </summary>
        private static SimpleArg Simple(MBParamType type, object data, bool byRef = false)
        {
            return new SimpleArg { ParamType = type, Data = data, ByRef = byRef };
        }

        /// <summary>
        /// thisPtr is null for a static method and an Integer SimpleArg holding an object id for an
        /// instance call. The second CallMethod argument is "ExampleAddIn" for classes whose name
        /// starts with it and "syvofen" for any other, such as TeltaTroApplication.
        /// </summary>
        private static SimpleArg Call(string className, string method, SimpleArg thisPtr, params Arg[] args)
        {
            SimpleArg result = new SimpleArg();
            AddInManager.Instance.CallMethod(AddIn, className.StartsWith("ExampleAddIn") ? "ExampleAddIn" : "syvofen", className, method, args, result, thisPtr);
            return result;
        }

        /// <summary>
        /// Runs the calls that make or query an add-in object's COM pointer on a thread that ends
        /// before the add-in's domain is unloaded (under Mono a live thread that did aborts the
        /// unload).
        /// </summary>
        private static void OnOwnThread(Action calls)
        {
            // An exception on the worker thread is kept here and rethrown after Join, so a failed
            // assertion inside calls fails the test instead of going unhandled on the other
            // thread.
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    calls();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.Start();
            // Join ensures the thread has ended before the test goes on to unregister the add-in.
            thread.Join();
            if (error != null)
            {
                throw error;
            }
        }

        [Fact]
        public void AddInsStaticMethodRunsInItsOwnDomainAndByRefValuesComeBack()
        {
            // total starts at 10.0 and is passed by ref. PriceLine with "sheet", 3 and 2.5 is
            // expected to return "3 x sheet = 7.5" (3 × 2.5) and to set total to 10.0 + 7.5 =
            // 17.5.
            SimpleArg total = Simple(MBParamType.Float, 10.0, true);
            SimpleArg result = Call("ExampleAddIn.Calculator", "PriceLine", null,
                Simple(MBParamType.String, "sheet"), Simple(MBParamType.Integer, 3), Simple(MBParamType.Float, 2.5), total);

            Assert.Equal("3 x sheet = 7.5", result.Data);
            Assert.Equal(17.5, total.Data);
            // Exactly one domain is expected to exist after the single add-in is registered and
            // called, and it must not be the test's own domain.
            int domainId = Program.UnmanagedHost.Domains.Keys.Single();
            Assert.NotEqual(AppDomain.CurrentDomain.Id, domainId);
            Assert.Contains(Program.UnmanagedHost.Assemblies, a => a.Key == domainId && a.Value.StartsWith("ExampleAddIn,"));

            // Unregistering is expected to remove that domain from the host's record.
            AddInManager.Instance.UnregisterAddIn(AddIn);
            Assert.False(Program.UnmanagedHost.Domains.ContainsKey(domainId));
        }

        [Fact]
        public void HostCallsAnAddInObjectByItsIdUntilItIsDestroyed()
        {
            HostApplication host = Program.Application;
            // Program.Application is shared by every test, so its command list is cleared first.
            host.Commands.Clear();
            int tally = 0;
            OnOwnThread(() =>
            {
                // Open returns the integer id of a new Tally object; later instance calls pass
                // that id as thisPtr.
                tally = (int)Call("ExampleAddIn.Tally", "Open", null, Simple(MBParamType.String, "Notes")).Data;
                // Adding 6.5 to the new tally is expected to return 6.5.
                Assert.Equal(6.5, Call("ExampleAddIn.Tally", "Add", Simple(MBParamType.Integer, tally), Simple(MBParamType.Float, 6.5)).Data);
                host.RaiseMenuItem(7);
            });
            // The commands are expected in call order: first the Print from Add, then the Print
            // from the menu item, which names the add-in's path.
            Assert.Equal(new[] { "Print \"Notes 1200: 6.5\"", "Print \"Notes 1200: menu item 7 in " + AddIn + "\"" }, host.Commands);
            // Opening the tally is expected to register exactly one dock window, owned by a domain
            // other than the test's.
            HostDockWindow window = host.DockWindows.Single(w => w.Registered);
            Assert.NotEqual(AppDomain.CurrentDomain.Id, window.DomainId);

            // Destroying the object by id is expected to unregister its window and leave no host
            // callbacks. A later call with the same id then throws KeyNotFoundException.
            AddInManager.Instance.DestroyObjectInstance(AddIn, tally);
            Assert.False(window.Registered);
            Assert.Equal(0, host.CallbackCount);
            Assert.Throws<KeyNotFoundException>(() => Call("ExampleAddIn.Tally", "Add", Simple(MBParamType.Integer, tally), Simple(MBParamType.Float, 1.0)));
        }

        [Fact]
        public void AnAddInsDockWindowIsADockingPaneUntilItsDomainUnloads()
        {
            OnOwnThread(() => Call("ExampleAddIn.Tally", "Open", null, Simple(MBParamType.String, "Notes")));
            HostDockWindow window = Program.Application.DockWindows.Single(w => w.Registered);
            DockingManager docking = DockingManager.GetDockingManager();
            // The registered window's id is also its pane id in the shared docking manager.
            Assert.Equal("Notes 1200", docking.GetPaneTitle(window.id));

            // Unloading the add-in's domain is expected to destroy its pane as well.
            AddInManager.Instance.UnregisterAddIn(AddIn);

            Assert.False(docking.IsPaneInitialized(window.id));
        }

        [Fact]
        public void HostCallsTheAddInDomainsApplicationObjectByItsId()
        {
            Program.Application.Commands.Clear();
            // The proxy id stands for the add-in domain's application object. Do("Close All")
            // through it is expected to reach the host as exactly that command.
            int application = AddInManager.Instance.GetTeltaTroApplicationProxy(AddIn);

            Call("TeltaTro.MelsaNex.Interop.TeltaTroApplication", "Do", Simple(MBParamType.Integer, application), Simple(MBParamType.String, "Close All"));

            Assert.Equal(new[] { "Close All" }, Program.Application.Commands);
        }

        [Fact]
        public void AnUnknownAddInIsRefused()
        {
            const string unknown = "/no/such/AddIn.dll";
            // An unregistered path is expected to give -1 for the proxy, and CallMethod on it
            // throws NullReferenceException.
            Assert.Equal(-1, AddInManager.Instance.GetTeltaTroApplicationProxy(unknown));
            Assert.Throws<NullReferenceException>(() => AddInManager.Instance.CallMethod(unknown, "ExampleAddIn", "ExampleAddIn.Calculator", "PriceLine", new Arg[0], new SimpleArg(), null));
        }

        /// <summary>
        /// The host's call with its own value blocks: a struct and an array go in as the method's
        /// parameters, the return value and the array's changed members come back into the blocks.
        /// </summary>
        [Fact]
        public unsafe void HostsValueBlocksGoInAsArgumentsAndTakeTheResultsBack()
        {
            // The struct and the array both point mbr_list at this same two-member stack block.
            // ManhattanLength on the point (3, -4) gives |3| + |-4| = 7 into length. DoubleAll
            // then doubles the members in place, to 6 and -8. Running the calls in the other order
            // would give length 14.
            Engine.ALLTYPE* members = stackalloc Engine.ALLTYPE[2];
            members[0] = new Engine.ALLTYPE { ptype = Engine.ALLTYPE_TYPE.ALLTYPE_LONG };
            members[0].value.longVal = 3;
            members[1] = new Engine.ALLTYPE { ptype = Engine.ALLTYPE_TYPE.ALLTYPE_LONG };
            members[1].value.longVal = -4;
            Engine.ALLTYPE point = new Engine.ALLTYPE { ptype = Engine.ALLTYPE_TYPE.ALLTYPE_STRUCT, struct_mbr_count = 2, mbr_list = members };
            Engine.ALLTYPE array = new Engine.ALLTYPE { ptype = Engine.ALLTYPE_TYPE.ALLTYPE_ARRAY, mbr_type = Engine.ALLTYPE_TYPE.ALLTYPE_LONG, mbr_count = 2, mbr_list = members };
            Engine.ALLTYPE length = new Engine.ALLTYPE { ptype = Engine.ALLTYPE_TYPE.ALLTYPE_LONG };
            Engine.ALLTYPE none = new Engine.ALLTYPE();
            byte byValue = 0;
            // CallAddInMethod takes unmanaged ANSI strings, so the path and the assembly, class
            // and method names are copied into HGlobal memory. The finally block frees them even
            // if a call throws.
            IntPtr[] names = new[] { AddIn, "MelsaNex.Tests", "MelsaNex.Tests.InvokeTargets", "ManhattanLength", "DoubleAll" }.Select(Marshal.StringToHGlobalAnsi).ToArray();
            try
            {
                Module1.CallAddInMethod((sbyte*)names[0], (sbyte*)names[1], (sbyte*)names[2], (sbyte*)names[3], &point, 1, &byValue, &length, null);
                // DoubleAll gets the empty block none as its result, because only its array
                // members are checked.
                Module1.CallAddInMethod((sbyte*)names[0], (sbyte*)names[1], (sbyte*)names[2], (sbyte*)names[4], &array, 1, &byValue, &none, null);
            }
            finally
            {
                Array.ForEach(names, Marshal.FreeHGlobal);
            }

            Assert.Equal(7, length.value.longVal);
            Assert.Equal(6, members[0].value.longVal);
            Assert.Equal(-8, members[1].value.longVal);
        }
    }
}
