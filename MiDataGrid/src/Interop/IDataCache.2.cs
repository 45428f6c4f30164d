using System;
using System.Collections.Specialized;

namespace TeltaTro.MelsaNex.Interop
{
	/// <summary>
	/// This cache is used for cache raw objects. This is internal mechanism used to implement
	/// the infinite scrolling
	/// </summary>
	/// <typeparam name="T">
	/// The type of cache element. While this cache can insert any raw type, it specialized to
	/// TeltaTro data model type of DataRow
	/// </typeparam>
	public interface IDataCache<T> : IDisposable
	{
		/// <summary>
		/// The <b>Maximum Size</b> of the cache in total number of raw data elements.
		/// This property doesn't limit the raw objects size or the overall memory used
		/// by the cache. The storage logic stores ranges of raw objects arrays which mean
		/// that the same set of raw objects being overlapped in several ranges will increase
		/// the overall cache size
		/// </summary>
		int MaxSize { get; set; }

		/// <summary>
		/// The <b>Count</b> of total raw data elements in the cache.
		/// </summary>
		/// <remarks>
		/// The raw objects count <em>isn't equal</em> to the actual items count because,
		/// as mentioned above, the cache implementation stores elements in an array of "ranges"
		/// that will lead to have the same raw object inserted to the cache several times depending
		/// the number of storage ranges that contains each object.
		/// </remarks>
		int Count { get; }

		/// <summary>
		/// Fetch an object from the cache, calling this methods primes the object to be
		/// invalid after a certain period of time
		/// </summary>
		/// <param name="key">This key can be considered as the row index to be fetched from the cache</param>
		/// <returns>A raw object of the cache type</returns>
		T GetValue(int key);

		/// <summary>
		/// Add an object to the cache.
		/// </summary>
		/// <param name="key">This key can be considered as the row index for the item to be inserted in the cache</param>
		/// <param name="item">The object to be inserted in the cache</param>
		void Add(int key, T item);

		/// <summary>
		/// This method is used to evaluate the existence of an object in the cache.
		/// This method use the Equal method of the cache type to evaluate the existance
		/// of the object
		/// </summary>
		/// <param name="item">The item to evaluate it's existance in the cache</param>
		/// <returns>A flag indicating the existance of the item in the cache</returns>
		bool Contains(T item);

		/// <summary>
		/// This flag indicates the cache restrictions on the cache size, when the size 
		/// achieves the <see cref="MaxSize"/> it can be toggled off to resume the growing
		/// of the cache by adding new objects.
		/// </summary>
		bool IsCacheSizeLimited { get; set; }

		/// <summary>
		/// During the inefinite scrolling the data provider (The view) is notifying
		/// the cache that the provider collection has been changed, the cache then
		/// assumes that the raw data identified as adding or removing is stale, all cache
		/// items that intersect with this range are considered as a stale items and they
		/// must be refreshed.
		/// </summary>
		/// <param name="sender">
		/// The notification sender object, in this context it is the row
		/// provider (ExecuteQuery)
		/// </param>
		/// <param name="e">The notification args which contains the details of the index which is affected by the notification</param>
		void CollectionChanged (object sender, NotifyCollectionChangedEventArgs e);

		/// <summary>
		/// This method refreshes the required range of the cache <br />
		/// This method is same refreshing method which is a inherit from other data structure like (Cache)
		/// </summary>
		/// <param name="firstVisibleRowIndex">The required range start</param>
		/// <param name="visibleRowCount">The required range count</param>
		/// <param name="visibleColumnsChanged">Boolean to refresh the cache only if columns are changed</param>
		void Refresh(int firstVisibleRowIndex, int visibleRowCount, bool visibleColumnsChanged);

		/// <summary>
		/// This method enables passing of only one row index to be refreshed in the underlying cache.
		/// </summary>
		/// <param name="rowIndex">Row index to be refreshed</param>
		void Refresh(int rowIndex);

		/// <summary>
		/// This method refreshes caches depending on raw visible rows changed. 
		/// </summary>
		void RefreshAll();
	}
}
