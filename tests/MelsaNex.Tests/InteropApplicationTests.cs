/*
 * Drives TeltaTroApplication through its proxy against a HostApplication object in the same
 * process, checking that Do and Eval reach the host, that host events reach only subscribed
 * handlers, and that a closed or unregistered DockWindow throws.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MelsaNexHost;
using TeltaTro.MelsaNex.Interop;
using Xunit;

namespace MelsaNex.Tests
{
    public class InteropApplicationTests
    {
        private readonly HostApplication _host = new HostApplication();
        private readonly TeltaTroApplication _application;

        public InteropApplicationTests()
        {
            // GetIUnknownForObject exposes the managed host as a COM IUnknown pointer, which is
            // what the proxy is built from.
            _application = new TeltaTroApplication(new TeltaTroApplicationProxy(Marshal.GetIUnknownForObject(_host)));
        }

        [Fact]
        public void DoAndEvalReachTheHost()
        {
            _host.Expressions["WindowID(0)"] = () => "7";

            _application.Do("Set Map Redraw Off");

            Assert.Equal(new[] { "Set Map Redraw Off" }, _host.Commands);
            Assert.Equal("7", _application.Eval("WindowID(0)"));
            Assert.Equal(0, _application.LastErrorCode);
            // An expression the host can't evaluate yields an empty string and a non-zero
            // LastErrorCode, where the success above left it at 0.
            Assert.Equal("", _application.Eval("NoSuchFunction()"));
            Assert.NotEqual(0, _application.LastErrorCode);
        }

        [Fact]
        public void HostEventsReachTheHandlersTheEventMaskAsksFor()
        {
            List<string> seen = new List<string>();
            MenuItemClickEventHandler onMenu = (s, e) => seen.Add("menu " + e.Id);
            StatusBarTextChangedEventHandler onStatus = (s, e) => seen.Add("status " + e.Text);

            _application.MenuItemClick += onMenu;
            _application.StatusBarTextChanged += onStatus;
            _host.RaiseMenuItem(42);
            _host.RaiseStatusText("Ready");
            // No handler is attached for window contents changes, so this raise must add nothing
            // to seen.
            _host.RaiseWindowContentsChanged(3);
            Assert.Equal(new[] { "menu 42", "status Ready" }, seen);

            _application.MenuItemClick -= onMenu;
            _host.RaiseMenuItem(43);
            Assert.Equal(2, seen.Count);
            // With the status handler still attached the host keeps one callback; the count drops
            // to 0 only when the last handler is removed.
            Assert.Equal(1, _host.CallbackCount);

            _application.StatusBarTextChanged -= onStatus;
            Assert.Equal(0, _host.CallbackCount);
        }

        [Fact]
        public void DockWindowTurnsTheHostsErrorCodesIntoExceptions()
        {
            DockWindow window = _application.RegisterDockWindow(new IntPtr(0x1234));
            window.Title = "Legend";
            window.Dock(DockPosition.PositionRight, 250, 400);
            Assert.Equal("Legend", window.Title);
            Assert.Equal(DockPosition.PositionRight, window.DockPosition);

            window.Close();
            Assert.True(window.Closed);
            // After Close, calls on the window throw MIDockSystemInvalidWindowException carrying
            // the window's id; after UnregisterDockWindow even reading Title throws.
            MIDockSystemInvalidWindowException closed = Assert.Throws<MIDockSystemInvalidWindowException>(() => window.Pin());
            Assert.Equal(window.id, closed.Id);

            _application.UnregisterDockWindow(window);
            Assert.Throws<MIDockSystemInvalidWindowException>(() => window.Title);
        }
    }
}
