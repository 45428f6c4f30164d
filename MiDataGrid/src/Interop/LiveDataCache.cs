using System.Collections.Generic;


namespace TeltaTro.MelsaNex.Interop
{
	/// <summary>
	/// Cache used for live tables. Unlike the base cache, its size is not purged when
	/// rows are added; instead, on refresh, rows outside the visible range are marked
	/// as stale and stale visible rows that are not being edited are updated.
	/// 
	/// The fundamental difference between live tables and non-live tables is that a
	/// given row in a live table can go from unsaved (in edit) to a saved state, and
	/// back to unsaved if the user edits it again.
	/// </summary>
	public class LiveDataCache<T> : DataCache<T> where T : class
	{
		public LiveDataCache(IBindingStateObserver<T> bindingStateObserver) : base(bindingStateObserver)
		{
		}

		/// <summary>
		/// Never purges, so the cache shrinks only in Refresh or on a reset. A duplicate key still
		/// throws ArgumentException from the dictionary.
		/// </summary>
		public override void Add(int key, T item)
		{
			if (null == item)
				return;

			// insert into cache and add to front of queue
			CacheItem<int, T> oo = new CacheItem<int, T>(key, item);
			_cacheMap.Add(key, oo);
			_cache.AddFirst(oo);
		}

		public override void Refresh(int firstVisibleRowIndex, int visibleRowCount, bool visibleColumnsChanged)
		{
			// Unbound rows are dropped when the cache size is limited. Rows outside the
			// visible range are marked as stale; visible rows that are stale (or all visible
			// rows when the visible columns changed) are updated unless they are being edited.
			int lastVisibleRowIndex = firstVisibleRowIndex + visibleRowCount - 1;
			// The range is inclusive. Example: first 10 and count 5 give rows 10 to 14. A count of
			// 0 gives last 9, so every row counts as outside the range.
			for (LinkedListNode<CacheItem<int, T>> n = _cache.Last; n != null; )
			{
				if (_bindingStateObserver != null)
				{
					// Unbound rows are dropped only when the size is limited. Otherwise they are
					// kept and marked stale or updated like bound rows.
					if (IsCacheSizeLimited && !_bindingStateObserver.IsBound(n.Value.Value))
					{
						_cacheMap.Remove(n.Value.Key);
						LinkedListNode<CacheItem<int, T>> nn = n.Previous;
						_cache.Remove(n);
						n = nn;
					}
					else
					{
						if (n.Value.Key < firstVisibleRowIndex || n.Value.Key > lastVisibleRowIndex)
						{
							// Rows outside the range are only flagged, not refreshed. Scrolling
							// back to them updates them through the stale branch.
							_bindingStateObserver.SetStale(ref n.Value.Value, true);
						}
						else
						{
							bool bStale = _bindingStateObserver.IsStale(n.Value.Value) || visibleColumnsChanged;
							if (bStale && !_bindingStateObserver.IsInEdit(n.Value.Value))
							{
								_bindingStateObserver.UpdateItem(n.Value.Key, ref n.Value.Value);
								_bindingStateObserver.SetStale(ref n.Value.Value, false);
							}
						}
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
