using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace TeltaTro.MelsaNex.Docking
{
    /// <summary>
    /// Keeps the panes the host registers by id: their content windows, where they stand against
    /// the host's main window, and their states, which are saved and loaded as XML.
    /// </summary>
    public class DockingManager
    {
        /// <summary>
        /// Ids handed out by GetUniqueId start above the built-in panes' fixed ids.
        /// </summary>
        private const int FirstUniqueId = 1000;

        private static DockingManager _dockingManager = null;

        private readonly Dictionary<int, DockingPane> _panes = new Dictionary<int, DockingPane>();
        /// <summary>
        /// The saved layout: the built-in panes' states, including those loaded for panes not
        /// created yet. Only built-in panes keep their ids from one session to the next.
        /// </summary>
        private readonly Dictionary<int, DockingPane> _layout = new Dictionary<int, DockingPane>();
        private int _nextUniqueId = FirstUniqueId;

        public event EventHandler<DockingPaneEventArgs> PaneCreated;
        public event EventHandler<DockingPaneEventArgs> PaneOpened;
        public event EventHandler<DockingPaneEventArgs> PaneClosed;

        private DockingManager()
        {
        }

        public static DockingManager GetDockingManager()
        {
            if (_dockingManager == null)
            {
                _dockingManager = new DockingManager();
                // The program's pane tracking keeps the panes' visibility preferences
                // in step with the panes.
                _dockingManager.PaneCreated += Module1.TrackDockingPanesCreated;
                _dockingManager.PaneOpened += Module1.TrackDockingPanesOpened;
                _dockingManager.PaneClosed += Module1.TrackDockingPanesClosed;
            }

            return _dockingManager;
        }

        /// <summary>
        /// A pane created with an id the saved layout holds takes its saved state.
        /// </summary>
        public void CreatePane(int id, bool builtIn, int domainId)
        {
            if (_panes.ContainsKey(id))
            {
                throw new ArgumentException("Dock pane " + id + " exists already.", "id");
            }
            DockingPane pane;
            if (!_layout.TryGetValue(id, out pane))
            {
                pane = new DockingPane(id);
            }
            pane.DomainId = domainId;
            if (builtIn)
            {
                _layout[id] = pane;
            }
            _panes.Add(id, pane);
            Raise(PaneCreated, id);
        }

        public void SetPaneContent(int id, IntPtr hwnd)
        {
            DockingPane pane = GetPane(id);
            if (pane.View != null)
            {
                pane.View.Destroy();
            }
            pane.Content = hwnd;
            pane.View = new DockingPaneWindow(pane);
            pane.View.Place();
        }

        public void DockPane(int id, DockState state, int cx, int cy)
        {
            DockingPane pane = GetPane(id);
            pane.State = state;
            pane.DockCX = cx;
            pane.DockCY = cy;
            pane.IsPinned = true;
            Place(pane);
        }

        public void FloatPane(int id, int left, int top, int right, int bottom)
        {
            DockingPane pane = GetPane(id);
            pane.State = DockState.Float;
            pane.FloatLeft = left;
            pane.FloatTop = top;
            pane.FloatRight = right;
            pane.FloatBottom = bottom;
            Place(pane);
        }

        /// <summary>
        /// The pane's window goes; its state stays in the saved layout.
        /// </summary>
        public void DestroyPane(int id)
        {
            DockingPane pane = GetPane(id);
            _panes.Remove(id);
            if (pane.View != null)
            {
                pane.View.Destroy();
                pane.View = null;
            }
        }

        public void SetPaneTitle(int id, string title)
        {
            DockingPane pane = GetPane(id);
            pane.Title = title;
            Place(pane);
        }

        public string GetPaneTitle(int id)
        {
            return GetPane(id).Title;
        }

        /// <summary>
        /// Shows the pane, opening it if it was closed, and makes it the active one.
        /// </summary>
        public void ActivatePane(int id)
        {
            DockingPane pane = GetPane(id);
            bool wasClosed = pane.IsClosed;
            foreach (DockingPane other in _panes.Values)
            {
                other.IsActive = false;
            }
            pane.IsClosed = false;
            pane.IsActive = true;
            Place(pane);
            if (pane.View != null)
            {
                pane.View.Activate();
            }
            if (wasClosed)
            {
                Raise(PaneOpened, id);
            }
        }

        public void ClosePane(int id)
        {
            DockingPane pane = GetPane(id);
            if (pane.IsClosed)
            {
                return;
            }
            pane.IsClosed = true;
            pane.IsActive = false;
            Place(pane);
            Raise(PaneClosed, id);
        }

        /// <summary>
        /// Unpins the pane: it hides against its side until it is activated or docked again.
        /// </summary>
        public void HidePane(int id)
        {
            DockingPane pane = GetPane(id);
            pane.IsPinned = false;
            pane.IsActive = false;
            Place(pane);
        }

        public bool IsPaneActive(int id)
        {
            return GetPane(id).IsActive;
        }

        public bool IsPaneClosed(int id)
        {
            return GetPane(id).IsClosed;
        }

        public bool IsPaneInitialized(int id)
        {
            return _panes.ContainsKey(id);
        }

        public bool IsPaneFloating(int id)
        {
            return GetPane(id).State == DockState.Float;
        }

        public bool IsPanePinned(int id)
        {
            return GetPane(id).IsPinned;
        }

        public DockState GetDockPosition(int id)
        {
            return GetPane(id).State;
        }

        public int GetDockSizeCX(int id)
        {
            return GetPane(id).DockCX;
        }

        public int GetDockSizeCY(int id)
        {
            return GetPane(id).DockCY;
        }

        /// <summary>
        /// An id no pane holds and none was handed out before.
        /// </summary>
        public int GetUniqueId()
        {
            while (_panes.ContainsKey(_nextUniqueId) || _layout.ContainsKey(_nextUniqueId))
            {
                _nextUniqueId++;
            }
            return _nextUniqueId++;
        }

        /// <summary>
        /// The AppDomain that created these panes is unloading: their windows go now.
        /// </summary>
        public void OnAppdomainUnload(int domainId)
        {
            foreach (DockingPane pane in _panes.Values.Where(p => p.DomainId == domainId).ToList())
            {
                DestroyPane(pane.Id);
            }
        }

        /// <summary>
        /// Closes the pane when it floats while the host's main window is minimized.
        /// </summary>
        public void CloseFloatingPaneIfMinimized(int id)
        {
            DockingPane pane;
            if (_panes.TryGetValue(id, out pane) && pane.State == DockState.Float
                && Module1.IsIconic(Module1.get_frame_hwnd()) != 0)
            {
                ClosePane(id);
            }
        }

        /// <summary>
        /// Moves the top left corner of a cx by cy window so that all of it lies in the working
        /// area of the screen it is on.
        /// </summary>
        public void EnsureAllOnScreen(ref Point topLeft, int cx, int cy)
        {
            Rectangle area = Screen.GetWorkingArea(topLeft);
            topLeft.X = Math.Max(area.Left, Math.Min(topLeft.X, area.Right - cx));
            topLeft.Y = Math.Max(area.Top, Math.Min(topLeft.Y, area.Bottom - cy));
        }

        public void SaveState(string path)
        {
            XElement root = new XElement("DockingPanes");
            foreach (DockingPane pane in _layout.Values)
            {
                root.Add(new XElement("Pane",
                    new XAttribute("Id", pane.Id),
                    new XAttribute("State", pane.State),
                    new XAttribute("CX", pane.DockCX),
                    new XAttribute("CY", pane.DockCY),
                    new XAttribute("Left", pane.FloatLeft),
                    new XAttribute("Top", pane.FloatTop),
                    new XAttribute("Right", pane.FloatRight),
                    new XAttribute("Bottom", pane.FloatBottom),
                    new XAttribute("Pinned", pane.IsPinned),
                    new XAttribute("Closed", pane.IsClosed)));
            }
            new XDocument(root).Save(path);
        }

        /// <summary>
        /// Panes that exist take their loaded state at once; the others when they are created.
        /// </summary>
        public void LoadState(string path)
        {
            foreach (XElement element in XDocument.Load(path).Root.Elements("Pane"))
            {
                int id = (int)element.Attribute("Id");
                DockingPane pane;
                if (!_layout.TryGetValue(id, out pane))
                {
                    pane = new DockingPane(id);
                    _layout.Add(id, pane);
                }
                pane.State = (DockState)Enum.Parse(typeof(DockState), (string)element.Attribute("State"));
                pane.DockCX = (int)element.Attribute("CX");
                pane.DockCY = (int)element.Attribute("CY");
                pane.FloatLeft = (int)element.Attribute("Left");
                pane.FloatTop = (int)element.Attribute("Top");
                pane.FloatRight = (int)element.Attribute("Right");
                pane.FloatBottom = (int)element.Attribute("Bottom");
                pane.IsPinned = (bool)element.Attribute("Pinned");
                pane.IsClosed = (bool)element.Attribute("Closed");
                Place(pane);
            }
        }

        /// <summary>
        /// An unknown id throws: the glue turns that into the host's failure value.
        /// </summary>
        private DockingPane GetPane(int id)
        {
            DockingPane pane;
            if (!_panes.TryGetValue(id, out pane))
            {
                throw new ArgumentException("No dock pane " + id + ".", "id");
            }
            return pane;
        }

        private static void Place(DockingPane pane)
        {
            if (pane.View != null)
            {
                pane.View.Place();
            }
        }

        private void Raise(EventHandler<DockingPaneEventArgs> handler, int id)
        {
            if (handler != null)
            {
                handler(this, new DockingPaneEventArgs(id));
            }
        }
    }
}
