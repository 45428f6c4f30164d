using System;
using TeltaTro.MelsaNex.Collections;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// A block of the host's style data, by its address. A copy made by Clone is the wrapper's
    /// own and is freed by Dispose; a block the host handed over stays the host's.
    /// </summary>
    public abstract class FHandleWrapper : Observable, IDisposable, ICloneable
    {
        private UIntPtr _handle;
        private bool _owned;

        protected FHandleWrapper(UIntPtr handle)
        {
            _handle = handle;
        }

        public UIntPtr FHandle
        {
            get { return _handle; }
        }

        /// <summary>
        /// The size of the block.
        /// </summary>
        protected abstract int Size { get; }

        /// <summary>
        /// A wrapper of the same kind over another block.
        /// </summary>
        protected abstract FHandleWrapper Create(UIntPtr handle);

        public void SetDirty(bool dirty)
        {
            Dirty = dirty;
        }

        /// <summary>
        /// A wrapper over a copy of the block; being new to whatever takes it, it is dirty.
        /// </summary>
        public unsafe object Clone()
        {
            FHandleWrapper copy = Create(UIntPtr.Zero);
            if (_handle != UIntPtr.Zero)
            {
                byte* block = (byte*)Module1.AllocStyles((uint)Size);
                Buffer.MemoryCopy(_handle.ToPointer(), block, Size, Size);
                copy._handle = new UIntPtr(block);
                copy._owned = true;
            }
            copy.Dirty = true;
            return copy;
        }

        /// <summary>
        /// Takes the other block's data; this becomes dirty when it differs.
        /// </summary>
        public override unsafe void Merge(Observable source)
        {
            FHandleWrapper other = (FHandleWrapper)source;
            if (_handle == UIntPtr.Zero || other._handle == UIntPtr.Zero || _handle == other._handle)
            {
                return;
            }
            byte* to = (byte*)_handle.ToPointer();
            byte* from = (byte*)other._handle.ToPointer();
            for (int i = 0; i < Size; i++)
            {
                if (to[i] != from[i])
                {
                    Buffer.MemoryCopy(from, to, Size, Size);
                    SetDirty(true);
                    break;
                }
            }
        }

        public unsafe void Dispose()
        {
            if (_owned)
            {
                Module1.FreeStyles(_handle.ToPointer());
                _owned = false;
                _handle = UIntPtr.Zero;
            }
        }
    }
}
