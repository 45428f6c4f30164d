/*
 * Contract for a row cache keyed by integer row index. It covers lookup, insertion, refreshing
 * rows and reacting to collection changes.
 */
using System;
using System.Collections.Specialized;

namespace TeltaTro.MelsaNex.Interop
{
	public interface IDataCache<T> : IDisposable where T : class
	{
		void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e);
		bool IsCacheSizeLimited { get; set; }
		T GetValue(int key);
		void Add(int key, T item);
		void Refresh(int firstVisibleRowIndex, int visibleRowCount, bool visibleColumnsChanged);
		void Refresh(int rowIndex);
		void RefreshAll();
	}
}
