/*
 * Event data that carries the id of the docking pane concerned.
 */
using System;

namespace TeltaTro.MelsaNex.Docking
{
    public class DockingPaneEventArgs : EventArgs
    {
        public DockingPaneEventArgs(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
    }
}
