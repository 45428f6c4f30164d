using System;

namespace TeltaTro.MelsaNex.Collections
{
    /// <summary>
    /// Something of the layer control's model that knows whether it was changed since its last
    /// Reset. DirtyChanged is raised when it becomes dirty. A group of values lists its parts with
    /// SetParts: a part that becomes dirty makes the group dirty, and Reset and Merge go through
    /// the parts.
    /// </summary>
    public class Observable
    {
        private bool _dirty;
        private Observable[] _parts = new Observable[0];

        public event EventHandler DirtyChanged;

        public bool Dirty
        {
            get { return _dirty; }
            set
            {
                if (_dirty != value)
                {
                    _dirty = value;
                    EventHandler handler = DirtyChanged;
                    if (value && handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the dirty flag of this and of its parts.
        /// </summary>
        public virtual void Reset()
        {
            foreach (Observable part in _parts)
            {
                part.Reset();
            }
            _dirty = false;
        }

        /// <summary>
        /// Takes the values of source, an object of the same kind; what changes becomes dirty.
        /// </summary>
        public virtual void Merge(Observable source)
        {
            for (int i = 0; i < _parts.Length; i++)
            {
                _parts[i].Merge(source._parts[i]);
            }
        }

        protected void SetParts(params Observable[] parts)
        {
            _parts = parts;
            foreach (Observable part in parts)
            {
                part.DirtyChanged += Part_DirtyChanged;
            }
        }

        protected void Part_DirtyChanged(object sender, EventArgs e)
        {
            Dirty = true;
        }
    }
}
