using System;
using System.Collections.ObjectModel;

namespace TeltaTro.MelsaNex.Collections
{
    /// <summary>
    /// A list of model items that becomes dirty when one of its items does. Adding, moving or
    /// removing items doesn't make it dirty: the layer control sends those changes as commands of
    /// their own.
    /// </summary>
    public class PropertyCollection<T> : Collection<T> where T : Observable
    {
        private bool _dirty;

        public event EventHandler DirtyChanged;

        public bool Dirty
        {
            get { return _dirty; }
        }

        public void Reset()
        {
            foreach (T item in this)
            {
                item.Reset();
            }
            _dirty = false;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item.DirtyChanged += Item_DirtyChanged;
        }

        protected override void SetItem(int index, T item)
        {
            this[index].DirtyChanged -= Item_DirtyChanged;
            base.SetItem(index, item);
            item.DirtyChanged += Item_DirtyChanged;
        }

        protected override void RemoveItem(int index)
        {
            this[index].DirtyChanged -= Item_DirtyChanged;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
            {
                item.DirtyChanged -= Item_DirtyChanged;
            }
            base.ClearItems();
        }

        private void Item_DirtyChanged(object sender, EventArgs e)
        {
            if (!_dirty)
            {
                _dirty = true;
                EventHandler handler = DirtyChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }
    }
}
