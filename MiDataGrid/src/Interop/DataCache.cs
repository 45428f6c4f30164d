using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace TeltaTro.MelsaNex.Interop
{
	/// <summary>
	/// Most-recently-used cache of rows keyed by row index. _cache holds the recency order, with
	/// the most recently read or added item first, and _cacheMap gives lookup by key. Both must
	/// always hold the same items.
	/// </summary>
	public class DataCache<T> : IDataCache<T>, IDisposable where T : class
	{
		// These constants  are chosen to meet the cell cursor navigation at the bottom of the datagrid.
		// You can do this with keyboard down-arrows or mouse scroll wheel/scrollbar arrow or mouse scrollbar drag.
		// To make that work, you have to have to make sure there are  more than eleven waiting rows so that
		// you have at least one new row to fetch at a time.
		private const int _defaultSize = 250;
		/// <summary>
		/// A purge starts when Add finds _maxSize items and stops at _defaultSize -
		/// _defaultRecyclingCount. Example: at 250 items it removes down to 238, and the new row
		/// then makes 239.
		/// </summary>
		private const int _defaultRecyclingCount = 12;
		private const int _maxSize = 250;
		private const int _recyclingCount = 12;

		private bool _disposed;
		protected readonly LinkedList<CacheItem<int, T>> _cache;
		protected readonly Dictionary<int, CacheItem<int, T>> _cacheMap = new Dictionary<int, CacheItem<int, T>>();
		protected readonly IBindingStateObserver<T> _bindingStateObserver;
		private bool _bIsCacheSizeLimited = true;

		public int MaxSize
		{ get { return _maxSize; } set { throw new NotImplementedException("not yet done"); } }
		public int Count
		{ get { return _cache.Count; } }

		public DataCache(IBindingStateObserver<T> bindingStateObserver)
		{
			_bindingStateObserver = bindingStateObserver;
			_cache = new LinkedList<CacheItem<int, T>>();
			_cacheMap = new Dictionary<int, CacheItem<int, T>>();
		}

		~DataCache()
		{
			Dispose(false);
		}

		#region IDisposable
		/// <summary>
		/// This was created once to handle the case where we had a bindable DataGridControl
		/// containing a DataGrid and another containing a MultiColumn DataGrid.
		/// Since they are only created as needed, they had left references to the data source.
		/// This caused memory not to be cleaned correctly.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// _disposed is set even on the finalizer path. Cached values are disposed only through
		/// Dispose().
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					ClearCache();
				}
			}
			_disposed = true;
		}
		#endregion

		/// <summary>
		/// Each item is reached through both _cache and _cacheMap. The item's own _disposed flag
		/// turns the second Dispose call into a no-op.
		/// </summary>
		private void ClearCache()
		{
			if (_cache.Count > 0)
			{
				foreach (CacheItem<int, T> item in _cache)
				{
					item.Dispose();
				}
				_cache.Clear();
			}
			if (_cacheMap.Count > 0)
			{
				foreach (KeyValuePair<int, CacheItem<int, T>> item in _cacheMap)
				{
					item.Value.Dispose();
				}
				_cacheMap.Clear();
			}
		}

		/// <summary>
		/// Add is ignored because a new row is fetched and cached on its first read by index.
		/// Replace swaps one cached row in place. Every other action drops the whole cache, since
		/// cached indexes may no longer match their rows.
		/// </summary>
		public void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Replace:
					CollectionChangedReplace(e);
					break;
				case NotifyCollectionChangedAction.Add:
					break;
				default:
					CollectionChangedReset();
					break;
			}
		}

		/// <summary>
		/// Only single-item replacements at a known index are handled. Any other shape leaves the
		/// cache unchanged.
		/// </summary>
		private void CollectionChangedReplace(NotifyCollectionChangedEventArgs e)
		{
			int index = e.NewStartingIndex;

			// Let's figure out what is going on here. I believe the concern is whether
			// the NewItem being inserted into the model has an id that is in the cache.
			// Which means it represents the same "row" as what we already have cached.
			// In that case, we need to delete the "row" we already have and replace it with
			// the row that the model is telling us about.
			if (index >= 0 && e.NewItems != null && e.NewItems.Count == 1)
			{
				// A replacement is not a read, so the row keeps its place in the recency order.
				CacheItem<int, T> item = this.GetValueHelper(index, false);
				if (null != item)
				{
					// Get rid of the one we already have.
					if (item.Value is IDisposable)
					{
						IDisposable obj = (item.Value as IDisposable);
						obj.Dispose();
					}
					// Replace it with the one from the model.
					item.Value = (T)e.NewItems[0];
				}
			}
		}

		private void CollectionChangedReset()
		{
			ClearCache();
		}

		public bool IsCacheSizeLimited
		{
			get { return _bIsCacheSizeLimited; }
			set { _bIsCacheSizeLimited = value; }
		}

		public T GetValue(int key)
		{
			CacheItem<int, T> item = GetValueHelper(key, true);
			if (null == item)
				return null;
			return item.Value;
		}

		private CacheItem<int, T> GetValueHelper(int key, bool isReadAccess)
		{
			CacheItem<int, T> value;
			if (_cacheMap.TryGetValue(key, out value))
			{
				// Only reads move an item to the front, so the tail of the list is always the
				// least recently read or added item.
				if (isReadAccess)
				{
					// move value to the top of the list
					_cache.Remove(value); //remove needs to go through entire list
					_cache.AddFirst(value); //after remove then add is faster.
				}
				return value;
			}
			return null;
		}

		/// <summary>
		/// The dictionary throws ArgumentException when key is already cached. Null items are never
		/// stored, so a null row is fetched again on every read.
		/// </summary>
		public virtual void Add(int key, T item)
		{
			if (null == item)
				return;

			// purge queue if cache exceeds max size
			if (IsCacheSizeLimited && _cache.Count >= _maxSize)
			{
				// The purge runs before the insert. If every old row is bound, nothing is removed
				// and the cache grows past _maxSize. With IsCacheSizeLimited false, the cache is
				// never purged here.
				PurgeCache();
			}

			// insert into cache and add to front of queue
			CacheItem<int, T> oo = new CacheItem<int, T>(key, item);
			_cacheMap.Add(key, oo);
			_cache.AddFirst(oo);
		}

		private void PurgeCache()
		{
			// Walk the list grabbing the oldest values off the end until the list is
			// back to the default size. Once _cache hits _maxSize and purges it drops
			// back to about _defaultRecyclingCount below _defaultSize.
			// Walking the list is faster than starting over after each removal
			// which is why this is so ugly.
			LinkedListNode<CacheItem<int, T>> n = _cache.Last;
			// Rows the observer reports as bound are skipped, so only unbound rows are evicted,
			// oldest first, and disposed. At most 100 rows go per call.
			int recycled = 0;
			while (n != null && recycled < 100 && _cache.Count > _defaultSize - _defaultRecyclingCount)
			{
				if (_bindingStateObserver == null || !_bindingStateObserver.IsBound(n.Value.Value))
				{
					_cacheMap.Remove(n.Value.Key);
					n.Value.Dispose();
					// Previous is read before Remove, because a node that has been removed from
					// its list no longer has a Previous.
					LinkedListNode<CacheItem<int, T>> nn = n.Previous;
					_cache.Remove(n);
					n = nn;
					recycled++;
				}
				else
				{
					n = n.Previous;
				}
			}
		}

		/// <summary>
		/// Checks whether the cache holds a specific item.
		/// </summary>
		/// <comments>
		/// This method should not be called unless it is absolutely required.
		/// No code inside the DataGrid should need to call this method.
		/// </comments> 
		public bool Contains(T item)
		{
			// Linear scan using the cached value's Equals.
			for (LinkedListNode<CacheItem<int, T>> n = _cache.First; n != null; n = n.Next)
			{
				CacheItem<int, T> current = n.Value;
				if (current.Value.Equals(item))
					return true;
			}
			return false;
		}

		public virtual void Refresh(int firstVisibleRowIndex, int visibleRowCount, bool visibleColumnsChanged)
		{
			// Nothing done in the base class
		}

		/// <summary>
		/// If the row is in the cache and the user is not editing it,
		/// the row is updated and marked as not stale.
		/// </summary>
		/// <param name="rowIndex"></param>
		public virtual void Refresh(int rowIndex)
		{
			// GetValue moves the row to the front of the recency order. A row that is not cached
			// is ignored rather than fetched, and a row in edit is left untouched.
			T row = GetValue(rowIndex);
			if (null != row && _bindingStateObserver != null && !_bindingStateObserver.IsInEdit(row))
			{
				_bindingStateObserver.UpdateItem(rowIndex, ref row);
				_bindingStateObserver.SetStale(ref row, false);
			}
		}

		public void RefreshAll()
		{
			// Walks from the oldest to the newest row, dropping unbound rows and updating bound
			// ones. No IsInEdit check is made here. Without an observer, nothing is done.
			for (LinkedListNode<CacheItem<int, T>> n = _cache.Last; n != null; )
			{
				if (_bindingStateObserver != null)
				{
					if (!_bindingStateObserver.IsBound(n.Value.Value))
					{
						_cacheMap.Remove(n.Value.Key);
						LinkedListNode<CacheItem<int, T>> nn = n.Previous;
						_cache.Remove(n);
						n = nn;
					}
					else
					{
						// The cache item's field is passed by ref, so a row that UpdateItem
						// replaces is stored back into the cache.
						_bindingStateObserver.UpdateItem(n.Value.Key, ref n.Value.Value);
						n = n.Previous;
					}
				}
				else
				{
					break;
				}
			}
		}
	}
}
