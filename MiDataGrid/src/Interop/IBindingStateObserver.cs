using System;
using System.Linq;

namespace TeltaTro.MelsaNex.Interop
{
	/// <summary>
	/// A Binding state observer provides notifications to the objects that work as a
	/// binding source about the binding state of each object, and also providing a
	/// mechanism to change the status of the binding objects
	/// </summary>
	/// <typeparam name="T">the binding source element type</typeparam>
	public interface IBindingStateObserver<T>
	{
		/// <summary>
		/// This method is provided from the perspective of the binding source provider
		/// not the object. i.e. if a raw object is used while binding to DataGrid the object
		/// it self will not have a state of bount/unbound, only the data source will be
		/// able to indicate this information.
		/// </summary>
		/// <param name="item">The object to be tested for the binding</param>
		/// <returns>A flag indicating the current state of the object</returns>
		bool IsBound(T item);


        /// <summary>
        /// Fire the CollectionChanged and NotifyChanged events for the given index.
        /// </summary>
        /// <param name="index">Index to update</param>
        /// <param name="item">Updated item is passed back</param>
        void UpdateItem(int index, ref T item);

		/// <summary>
		/// Used to change the object state to <b>stale</b>
		/// </summary>
		/// <param name="item">The object to change</param>
		/// <param name="isStale">Flag indicating the state to be set</param>
		void SetStale(ref T item, bool isStale);

		/// <summary>
		/// Used to get the object state whether it's <b>stale</b>
		/// </summary>
		/// <param name="item">The object to evaluate</param>
		/// <returns>A flag indicating the state of the object</returns>
		bool IsStale(T item);

		/// <summary>
		/// Provides the change state of an item.
		/// </summary>
		/// <param name="item">The object to evaluate</param>
		/// <returns>A flag indicating the state of the object</returns>
		bool IsInEdit(T item);
	}
}
