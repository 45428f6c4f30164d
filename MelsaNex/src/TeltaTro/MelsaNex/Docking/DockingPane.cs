using System;

namespace TeltaTro.MelsaNex.Docking
{
    /// <summary>
    /// One pane's state as the docking manager keeps and saves it; its view shows it once the pane
    /// has its content window.
    /// </summary>
    public class DockingPane
    {
        public DockingPane(int id)
        {
            Id = id;
            State = DockState.Left;
            DockCX = 200;
            DockCY = 200;
            FloatRight = 300;
            FloatBottom = 300;
            IsPinned = true;
        }

        public int Id { get; private set; }
        public int DomainId { get; set; }
        public string Title { get; set; } = "";
        public IntPtr Content { get; set; }
        public DockState State { get; set; }
        public int DockCX { get; set; }
        public int DockCY { get; set; }
        public int FloatLeft { get; set; }
        public int FloatTop { get; set; }
        public int FloatRight { get; set; }
        public int FloatBottom { get; set; }
        public bool IsClosed { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// Pinned open at its side; false while it hides against the side until activated.
        /// </summary>
        public bool IsPinned { get; set; }

        internal IDockingPaneView View { get; set; }
    }
}
