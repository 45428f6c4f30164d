using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaTro.MelsaNex.Controls.Layout
{
    /// <summary>
    /// The frames of a layout in z-order (the first at the back; a frame's id is its place in it),
    /// its page (inches), and the states an undo goes back to.
    /// </summary>
    public class LayoutDocument
    {
        private List<LayoutItem> _items = new List<LayoutItem>();
        private readonly Stack<List<LayoutItem>> _undoStates = new Stack<List<LayoutItem>>();

        public LayoutDocument()
        {
            PageWidth = 8.5;
            PageHeight = 11;
        }

        public IList<LayoutItem> Items
        {
            get { return _items.AsReadOnly(); }
        }

        public double PageWidth { get; set; }

        public double PageHeight { get; set; }

        public double LeftMargin { get; set; }

        public double TopMargin { get; set; }

        public double RightMargin { get; set; }

        public double BottomMargin { get; set; }

        /// <summary>
        /// The frame of an id; null for an id out of range.
        /// </summary>
        public LayoutItem Item(int id)
        {
            return id >= 0 && id < _items.Count ? _items[id] : null;
        }

        public int IndexOf(LayoutItem item)
        {
            return _items.IndexOf(item);
        }

        /// <summary>
        /// Puts the frame above every frame of its z-order or a lower one; returns its id.
        /// </summary>
        public int Add(LayoutItem item)
        {
            int index = _items.FindLastIndex(i => i.ZIndex <= item.ZIndex) + 1;
            _items.Insert(index, item);
            return index;
        }

        public bool Remove(LayoutItem item)
        {
            return _items.Remove(item);
        }

        /// <summary>
        /// The topmost frame that shows the window; null when none does.
        /// </summary>
        public LayoutItem FindByWindow(IntPtr window)
        {
            return _items.LastOrDefault(i => i.Window == window);
        }

        /// <summary>
        /// Puts the frame above all others; returns its new id.
        /// </summary>
        public int BringToFront(LayoutItem item)
        {
            _items.Remove(item);
            if (_items.Count > 0)
            {
                item.ZIndex = _items.Max(i => i.ZIndex) + 1;
            }
            _items.Add(item);
            return _items.Count - 1;
        }

        /// <summary>
        /// Puts the frame below all others; returns its new id (0).
        /// </summary>
        public int SendToBack(LayoutItem item)
        {
            _items.Remove(item);
            if (_items.Count > 0)
            {
                item.ZIndex = _items.Min(i => i.ZIndex) - 1;
            }
            _items.Insert(0, item);
            return 0;
        }

        /// <summary>
        /// Selects the count topmost frames only.
        /// </summary>
        public void SelectLast(int count)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].IsSelected = i >= _items.Count - count;
            }
        }

        /// <summary>
        /// Keeps the frames as they are now, for an undo to go back to.
        /// </summary>
        public void SaveState()
        {
            _undoStates.Push(_items.Select(i => i.Copy()).ToList());
        }

        /// <summary>
        /// Goes back to the frames as they were when last kept; false when nothing was kept.
        /// </summary>
        public bool Undo()
        {
            if (_undoStates.Count == 0)
            {
                return false;
            }
            _items = _undoStates.Pop();
            return true;
        }
    }
}
