using System;

namespace TeltaTro.MelsaNex.Interop
{
	/// <summary>
	/// Pairs a cache key with its value. Disposing the item also disposes the value when the value
	/// is IDisposable.
	/// </summary>
	public class CacheItem<K, V> : IDisposable
	{
		public K Key;
		public V Value;

		#region constructors

		public CacheItem(K key, V value)
		{
			Key = key;
			Value = value;
		}

		#endregion constructors

		#region destructor
		~CacheItem()
		{
			Dispose(false);
		}
		#endregion destructor

		#region IDisposable Implementation

		private bool _disposed;

		/// <summary>
		/// Implements IDisposable.
		/// Do not make this method virtual.
		/// A derived class should not be able to override this method.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Suppress finalization.
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				// Value is touched only on an explicit Dispose, because during finalization it may
				// already have been finalized. A finalizer run leaves _disposed false.
				if (disposing)
				{
					// Dispose of Cache Item
					if (Value is IDisposable)
					{
						using (IDisposable cacheItem = Value as IDisposable)
						{
							if (null != cacheItem)
								cacheItem.Dispose();
						}
					}

					_disposed = true;
				}
			}
		}
		#endregion IDisposable Implementation
	}
}
