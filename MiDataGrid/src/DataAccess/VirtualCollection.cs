using TeltaTro.MelsaNex.Interop;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace TeltaTro.MelsaNex.DataAccess
{
	/// <summary>
	/// List over a data provider that fetches each row by index on first read and keeps it in a row
	/// cache, while Count comes from the provider. Insert, Remove, Clear, CopyTo and the indexer
	/// setters throw NotSupportedException, and Add only grows Count.
	/// </summary>
	public class VirtualCollection<T> : IDisposable, IList<T>, IList,
		INotifyCollectionChanged where T : class
	{
		/// <summary>
		/// Arguments that can be attached to PropertyChanged events.
		/// These provide the row index for the item to be refreshed
		/// if that's suitable (UpdateRow events).
		/// </summary>
		public class RowChangedEventArgs : PropertyChangedEventArgs
		{
			/// <summary>
			/// Row number carried by UpdateRow. The handler treats it as one-based, so ID 1 is
			/// index 0. A negative value requests a full reset.
			/// </summary>
			public int ID { get; set; }

			public RowChangedEventArgs(string propertyName, int id) : base(propertyName)
			{
				ID = id;
			}
		}

		public VirtualCollection(IDataGridProvider<T> dataProvider)
		{
			DataProvider = dataProvider;
			DataProvider.PropertyChanged += DataProvider_PropertyChanged;
			_enumerator = null;
			// Live tables get a cache that does not purge on Add and refreshes by visible range.
			// The provider doubles as the binding-state observer.
			_rowCache = dataProvider.IsLiveTable ? (IDataCache<T>)new LiveDataCache<T>(dataProvider)
														 : new DataCache<T>(dataProvider);
		}

		#region IDisposable Implementation

		~VirtualCollection()
		{
			Dispose(false);
		}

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
				if (disposing)
				{
					// Unsubscribing first keeps provider events from reaching this collection once
					// its cache is gone, and leaves the provider holding no reference to it.
					DataProvider.PropertyChanged -= DataProvider_PropertyChanged;
					DataProvider = null;
					if (null != _rowCache)
					{
						_rowCache.Dispose();
						_rowCache = null;
					}

					if (null != _enumerator)
					{
						_enumerator.Dispose();
						_enumerator = null;
					}
				}
				_disposed = true;
			}
		}
		#endregion IDisposable Implementation

		private void DataProvider_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Property names act as commands. Count reloads the count, and AddRow and UpdateRow
			// also notify. Any other name is ignored.
			switch (e.PropertyName)
			{
				case "Count":
					LoadCount();
					break;

				case "AddRow":
					{
						LoadCount();
						// The new row is taken to be the last one, so LoadCount must run first.
						// Example: a count of 10 after the reload fetches index 9.
						T newRow = DataProvider.Fetch(Count - 1);
						if (null != newRow)
						{
							NotifyCollectionChangedEventArgs ncceAddRow =
								new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
																	 newRow);
							if (null != _CollectionChanged)
								_CollectionChanged(this, ncceAddRow);
							// The grid is told first, then the cache, which ignores Add.
							_rowCache.CollectionChanged(this, ncceAddRow);
						}
					}
					break;

				case "UpdateRow":
					{
						LoadCount();
						// "UpdateRow" carries a row number when a single row is to be updated;
						// a negative row number means everything is reset.
						RowChangedEventArgs rcea = e as RowChangedEventArgs;
						// Arguments that are not RowChangedEventArgs cause only the count reload.
						if (null != rcea)
						{
							if (rcea.ID >= 0)
							{
								int idx = rcea.ID - 1;
								// Reading through the indexer caches the row if it is missing, so
								// an uncached row is fetched before the fresh copy.
								T curRow = this[idx];
								if (null != curRow)
								{
									// Get a copy with the new info and copy its attributes into the current row.
									T newRow = DataProvider.Fetch(idx);
									// When the attributes copy in place, the same object is
									// reported as both old and new item. The cache already holds
									// that object and is not notified. Otherwise both the grid and
									// the cache are reset.
									if (DataProvider.UpdateRowAttributes(curRow, newRow))
									{
										// only reset this piece
										NotifyCollectionChangedEventArgs ncceUpdateRow =
											new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
																				 curRow,
																				 curRow,
																				 idx);
										if (null != _CollectionChanged)
											_CollectionChanged(this, ncceUpdateRow);
									}
									else
									{
										NotifyCollectionChangedEventArgs ncceReset = new NotifyCollectionChangedEventArgs(
																							  NotifyCollectionChangedAction.Reset);
										if (null != _CollectionChanged)
											_CollectionChanged(this, ncceReset);
										_rowCache.CollectionChanged(this, ncceReset);
									}
									// The fresh copy serves only as a source of values and is
									// never cached, so it is disposed here in both branches.
									if (newRow is IDisposable)
									{
										IDisposable disposable = newRow as IDisposable;
										disposable.Dispose();
										newRow = null;
									}
								}
							}
							else
							{
								// A negative ID resets both the grid and the cache.
								NotifyCollectionChangedEventArgs ncceAnyValue = new NotifyCollectionChangedEventArgs(
																							  NotifyCollectionChangedAction.Reset);
								if (null != _CollectionChanged)
									_CollectionChanged(this, ncceAnyValue);
								_rowCache.CollectionChanged(this, ncceAnyValue);
							}
						}
						break;
					}
			}
		}

		#region IList<T> Members

		/// <summary>
		/// Get a read-only reference to the data provider.
		/// </summary>
		public IDataGridProvider<T> DataProvider { get; private set; }

		#endregion IList<T> Members

		#region ICollection<T> Members

		public int Count
		{
			get
			{
				// -1 marks a count not yet loaded. The first read asks the provider, and later
				// reads reuse the value until LoadCount or Add changes it.
				if (-1 == _count)
				{
					LoadCount();
				}
				return _count;
			}
			protected set { _count = value; }
		}

		#endregion ICollection<T> Members

		#region IList<T> Members

		public T this[int index]
		{
			get
			{
				// Null from the cache means the row is not cached. A null fetch is returned but
				// not cached, so it is fetched again on the next read.
				T result = _rowCache.GetValue(index);
				if (null == result)
				{
					result = DataProvider.Fetch(index);
					try
					{
						// The cache throws ArgumentException when the index is already present.
						// This read then yields null.
						_rowCache.Add(index, result);
					}
					catch (ArgumentException)
					{
						// Nothing to do about this when grid is empty or it's trying to replace in place
						result = null;
					}
				}

				return result;
			}

			set
			{
				throw new NotSupportedException();
			}
		}

		object IList.this[int index]
		{
			get { return this[index]; }
			set { throw new NotSupportedException(); }
		}

		#endregion IList<T> Members

		#region IEnumerable<T> Members

		/// <summary>
		/// Disposing the previous enumerator clears its collection reference, so only the most
		/// recently created enumerator can be used.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			// dispose of the old enumerator when materializing the new one
			if (null != _enumerator)
				_enumerator.Dispose();

			// create one enumerator used for all enumerations. This represents a
			// good assumption that client code will never enumerate the collection
			// twice at the same time.
			_enumerator = new VirtualizingEnumerator<T>(this);
			return _enumerator;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion IEnumerable<T> Members

		#region IList Members

		/// <summary>
		/// Only grows Count by one and returns the new last index. The item is not stored, and
		/// nothing is fetched or notified. Example: Count 10 becomes 11 and 10 is returned.
		/// </summary>
		public int Add(T item)
		{
			Count = Count + 1;
			return Count - 1;
		}

		int IList.Add(object value)
		{
			return Add((T)value);
		}

		void ICollection<T>.Add(T item)
		{
			Add(item);
		}

		bool IList.Contains(object value)
		{
			return Contains((T)value);
		}

		public bool Contains(T item)
		{
			return (IndexOf(item) >= 0);
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}

		int IList.IndexOf(object value)
		{
			// Values that are not a T, including null, give -1 without asking the provider.
			if (value is T)
				return IndexOf((T)value);
			else
				return -1;
		}

		public int IndexOf(T item)
		{
			return DataProvider.IndexOf(item);
		}

		public void Insert(int index, T item)
		{
			throw new NotSupportedException();
		}

		void IList.Insert(int index, object value)
		{
			Insert(index, (T)value);
		}

		public void RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		void IList.Remove(object value)
		{
			throw new NotSupportedException();
		}

		public bool Remove(T item)
		{
			throw new NotSupportedException();
		}

		#endregion IList Members

		#region ICollection Members

		public void CopyTo(T[] array, int arrayIndex)
		{
			throw new NotSupportedException();
		}

		void ICollection.CopyTo(Array array, int index)
		{
			throw new NotSupportedException();
		}

		public Object SyncRoot
		{
			get { return this; }
		}

		public Boolean IsSynchronized
		{
			get { return false; }
		}

		#endregion ICollection Members

		#region IList Members

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool IsFixedSize
		{
			get { return false; }
		}

		#endregion IList Members

		/// <summary>
		/// Allow limiting the size of the cache to what the cache thinks it should be.
		/// In this mode, visible rows are always in the cache.
		/// </summary>
		/// <param name="b">true if you want to limit the cache size</param>
		public void LimitCacheSize(bool b) { _rowCache.IsCacheSizeLimited = b; }

		#region INotifyCollectionChanged Implementation

		private NotifyCollectionChangedEventHandler _CollectionChanged;

		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add
			{
				// Lock-free subscribe: retry until no other thread has swapped the handler between
				// the read and the CompareExchange.
				NotifyCollectionChangedEventHandler d;
				NotifyCollectionChangedEventHandler cc = _CollectionChanged;
				do
				{
					d = cc;
					NotifyCollectionChangedEventHandler nd = (NotifyCollectionChangedEventHandler)
																			   System.Delegate.Combine(d, value);
					cc = Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(ref _CollectionChanged,
																						  nd,
																						  d);
				} while (cc != d);
			}
			remove
			{
				NotifyCollectionChangedEventHandler d;
				NotifyCollectionChangedEventHandler cc = _CollectionChanged;
				do
				{
					d = cc;
					NotifyCollectionChangedEventHandler nd = (NotifyCollectionChangedEventHandler)
																			   System.Delegate.Remove(d, value);
					cc = Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(ref _CollectionChanged,
																						  nd,
																						  d);
				} while (cc != d);
			}
		}

		#endregion INotifyCollectionChanged Implementation

		#region PropertyChanged Implementation

		private PropertyChangedEventHandler _PropertyChanged;

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// Same compare-and-swap loop as for CollectionChanged.
				PropertyChangedEventHandler d;
				PropertyChangedEventHandler pc = _PropertyChanged;
				do
				{
					d = pc;
					PropertyChangedEventHandler nd = (PropertyChangedEventHandler)
																			   System.Delegate.Combine(d, value);
					pc = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref _PropertyChanged,
																						  nd,
																						  d);
				} while (pc != d);
			}
			remove
			{
				PropertyChangedEventHandler d;
				PropertyChangedEventHandler pc = _PropertyChanged;
				do
				{
					d = pc;
					PropertyChangedEventHandler nd = (PropertyChangedEventHandler)
																			   System.Delegate.Remove(d, value);
					pc = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref _PropertyChanged,
																						  nd,
																						  d);
				} while (pc != d);
			}
		}

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// Copied to a local so that an unsubscribe on another thread between the null check
			// and the call cannot null it.
			PropertyChangedEventHandler h = _PropertyChanged;
			if (h != null)
			{
				h(this, e);
			}
		}

		#endregion PropertyChanged Implementation

		/// <summary>
		/// Sets the count without raising any event.
		/// </summary>
		protected void LoadCount()
		{
			Count = FetchCount();
		}

		protected int FetchCount()
		{
			int nCount = DataProvider.Count;
			return nCount;
		}

		#region Refresh

		/// <summary>
		/// Refresh the rows of the cache given the currently visible rows.
		/// </summary>
		/// <param name="firstVisibleRowIndex">Zero-based row index of the scrolled position</param>
		/// <param name="numVisibleRows">Count of the visible rows</param>
		/// <param name="visibleColumnsChanged">true if the visible columns have changed</param>
		public void RefreshVisible(int firstVisibleRowIndex, int numVisibleRows, bool visibleColumnsChanged)
		{
			// The base cache ignores this call. Only the live cache acts on the visible range.
			_rowCache.Refresh(firstVisibleRowIndex, numVisibleRows, visibleColumnsChanged);
		}

		/// <summary>
		/// Pass this row number on to the row cache, which holds the cached row.
		/// </summary>
		/// <param name="rowIndex">Zero-based row index</param>
		public void Refresh(int rowIndex)
		{
			_rowCache.Refresh(rowIndex);
		}

		/// <summary>
		/// Refresh all the rows held in the cache.
		/// </summary>
		public void RefreshAll()
		{
			_rowCache.RefreshAll();
		}

		#endregion

		#region Fields

		private int _count = -1;
		private IDataCache<T> _rowCache;
		private IEnumerator<T> _enumerator;

		#endregion Fields
	}

	/// <summary>
	/// Walks indexes 0 to Count - 1 through the collection indexer, so each step may fetch and
	/// cache a row. Count is read on every MoveNext, so a count change during enumeration is picked
	/// up.
	/// </summary>
	internal class VirtualizingEnumerator<T> : IEnumerator<T> where T : class
	{
		// dispose logic
		~VirtualizingEnumerator()
		{
			Dispose(false);
		}

		#region fields

		private bool _disposed;
		private VirtualCollection<T> _collection;
		private int _currentIndex = -1;

		#endregion fields

		#region constructors

		public VirtualizingEnumerator(VirtualCollection<T> collection)
		{
			this._collection = collection;
		}

		#endregion constructors

		#region Properties

		#region IEnumerator<T> Members

		public T Current
		{
			get
			{
				// Before the first MoveNext, or after Reset, Current is null instead of throwing.
				if (_currentIndex >= 0)
				{
					return _collection[_currentIndex];
				}
				else
				{
					return null;
				}
			}
		}

		#endregion IEnumerator<T> Members

		#region IEnumerator Members

		object IEnumerator.Current
		{
			get { return Current; }
		}

		#endregion IEnumerator Members

		#endregion Properties

		#region Methods

		#region IEnumerator<T> Members

		public bool MoveNext()
		{
			// Example: Count 3 yields indexes 0, 1 and 2. The fourth call returns false and leaves
			// the index at 2.
			if (_currentIndex < _collection.Count - 1)
			{
				_currentIndex++;
				return true;
			}
			else
			{
				return false;
			}
		}

		public void Reset()
		{
			_currentIndex = -1;
		}

		#endregion IEnumerator<T> Members

		#endregion Methods

		#region IDisposable Implementation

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
				//do not Dispose _collection
				_collection = null;
				_disposed = true;
			}
		}

		#endregion IDisposable Implementation
	}
}
