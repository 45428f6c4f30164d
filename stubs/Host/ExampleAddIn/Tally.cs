// An example add-in's object: the host makes it through the static Open, keeps it by the id it gets
// back and calls its methods through that id. It works with the host's application object, which
// its AppDomain's ProAppDomainManager gives it.
using System;
using System.Globalization;
using TeltaTro.MelsaNex.Interop;

namespace ExampleAddIn
{
    public class Tally : IDisposable
    {
        private readonly TeltaTroApplication _application = InteropServices.TeltaTroApplication;
        private readonly DockWindow _window;

        /// <summary>
        /// Opens a tally in a dock window titled with the name and the host's version, and listens to
        /// the host's menu.
        /// </summary>
        public static Tally Open(string name)
        {
            return new Tally(name);
        }

        private Tally(string name)
        {
            // The handle of the window this add-in would show in the dock window.
            _window = _application.RegisterDockWindow(new IntPtr(0x5100));
            _window.Title = name + " " + _application.Eval("ApplicationVersion()");
            _application.MenuItemClick += OnMenuItemClick;
        }

        public double Total { get; private set; }

        public double Add(double amount)
        {
            Total += amount;
            _application.Do(string.Format(CultureInfo.InvariantCulture, "Print \"{0}: {1}\"", _window.Title, Total));
            return Total;
        }

        private void OnMenuItemClick(object sender, MenuItemClickEventArgs e)
        {
            _application.Do(string.Format(CultureInfo.InvariantCulture, "Print \"{0}: menu item {1} in {2}\"", _window.Title, e.Id, AppDomain.CurrentDomain.FriendlyName));
        }

        public void Dispose()
        {
            _application.MenuItemClick -= OnMenuItemClick;
            _application.UnregisterDockWindow(_window);
        }
    }
}
