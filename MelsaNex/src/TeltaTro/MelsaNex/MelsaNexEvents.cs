using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex
{
	/// <summary>
	/// WindowEventArgs encapsulates the information posted with window events 
	/// raised by WindowEvents object.
	/// </summary>
	public class WindowEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the WindowEventArgs class.
		/// </summary>
		/// <param name="WindowID">ID of Window where event occured</param>
		public WindowEventArgs(int WindowID)
		{
			// The ID is stored unchanged and is not converted to a MapBasic ID.
			_windowID = WindowID;
		}


		/// <summary>
		/// Gets the ID of the window where the event occured. 
		/// The window ID can be passed into methods on the Tables COM object
		/// to access the window's data
		/// </summary>
		public int WindowID
		{
			// This is the add-in window ID. Pass MapBasicWindowID, not this value, to MapBasic
			// functions.
			get { return _windowID; }
		}

		/// <summary>
		/// This is the ID used by the MapBasic WINDOWID function to identify the window
		/// that raised the event. This ID can be passed into MapBasic methods such as 
		/// Commandinfo() and FrontWindow().  DO NOT use WindowID with these methods.
		/// </summary>
		public int MapBasicWindowID
		{
			get
			{
				// This goes through the interop layer on every read and is not cached. Read it
				// once into a local if a handler needs it more than once.
				return TeltaTro.MelsaNex.Interop.InteropUtility.MapBasicWindowIDFromWindow(_windowID);
			}
		}


		/// <summary>
		/// ID of window where event occured.
		/// </summary>
		private int _windowID;

	}

	/// <summary>
	/// FrameEventArgs encapsulates the information posted with frame events 
	/// raised by WindowEvents object.
	/// </summary>
	public class FrameEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the FrameEventArgs class.
		/// </summary>
		/// <param name="windowID">ID of Window which contains the frame.</param>
		/// <param name="frameID">ID of frame where event occured.</param>
		/// <param name="eventType">Type of frame event which occured.</param>
		public FrameEventArgs(int windowID, int frameID, LayoutFrameEventType eventType)
		{
			// All three values are stored unchanged. Only MapBasicWindowID is derived, and it is
			// derived on read.
			_windowID = windowID;
			_frameID = frameID;
			_eventType = eventType;
		}


		/// <summary>
		/// Gets the ID of the window where the event occured. 
		/// The window ID can be passed into methods on the Tables COM object
		/// to access the window's data
		/// </summary>
		public int WindowID
		{
			get { return _windowID; }
		}

		/// <summary>
		/// This is the ID used by the MapBasic WINDOWID function to identify the window
		/// that raised the event. This ID can be passed into MapBasic methods such as Commandinfo() and FrontWindow().
		/// </summary>
		public int MapBasicWindowID
		{
			get
			{
				// This is resolved on every read, like WindowEventArgs.MapBasicWindowID. Two reads
				// can make two interop calls.
				return TeltaTro.MelsaNex.Interop.InteropUtility.MapBasicWindowIDFromWindow(_windowID);
			}
		}

		/// <summary>
		/// Gets ID of Frame which raised the event. 
		/// </summary>
		public int FrameID
		{
			get { return _frameID; }
		}

		/// <summary>
		/// Gets the type of the frame event. 
		/// </summary>
		public LayoutFrameEventType EventType
		{
			get { return _eventType; }
		}

		/// <summary>
		/// ID of window where event occured.
		/// </summary>
		private int _windowID;
		/// <summary>
		/// ID of frame where event occured.
		/// </summary>
		private int _frameID;
		/// <summary>
		/// Type of frame event which occured.
		/// </summary>
		private LayoutFrameEventType _eventType;

	}

	/// <summary>
	/// MultipleWindowEventArgs encapsulates the information posted with MultipleWindow 
	/// events raised by WindowEvents object.
	/// </summary>
	public class MultipleWindowEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the MultipleWindowEventArgs class.
		/// </summary>
		/// <param name="bSuspendEvents">If True, then WindowChanged events will be suspended 
		/// until EndWindowChanges is called. Then the WindowChanged event will
		/// be fired with WindowID = all windows</param>
		public MultipleWindowEventArgs([MarshalAs(UnmanagedType.U1)]bool bSuspendEvents)
		{
			// This value is fixed when the args are created and has no setter. Handlers can read
			// whether suspension is in effect but cannot change it.
			_bSuspendEvents = bSuspendEvents;
		}

		/// <summary>
		/// If true the map window changed events for the window will be suspended until
		/// EndWindowChanges is called on the WindowEvents object. If False then the 
		/// EndWindowChanges call will be ignored
		/// </summary>
		public bool SuspendEvents
		{
			// U1 marshals the bool as one byte, matching the constructor parameter, so native and
			// managed sides agree on its size.
			[return: MarshalAs(UnmanagedType.U1)]
			get { return _bSuspendEvents; }
		}

		/// <summary>
		/// If true the map window changed events for the window will be suspended until
		/// EndWindowChanges is called on the WindowEvents object. 
		/// </summary>
		private bool _bSuspendEvents;
	}


	/// <summary>
	/// LayerEventArgs encapsulates the information posted with events raised by 
	/// MapWindowEvents object.
	/// </summary>
	public class LayerEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the LayerEventArgs class for LayerUngrouped events.
		/// </summary>
		/// <param name="MapWindowID">ID of Window where layer/group event occured</param>
		/// <param name="LayerID">ID of the group or layer where event occured</param>
		/// <param name="bUngroupOperation">True if this is an UnGroup event and the next parm should be IsUngroupAll</param>
		/// <param name="bUngroupAll">True if the UnGroup operation was ungroup all</param>
		public LayerEventArgs(Int32 MapWindowID, Int32 LayerID, [MarshalAs(UnmanagedType.U1)]bool bUngroupOperation, [MarshalAs(UnmanagedType.U1)]bool bUngroupAll)
		{
			_mapWindowID = MapWindowID;
			_layerID = LayerID;
			// This overload always treats LayerID as a group ID and always records
			// LayerCollectionUnGrouped as the event type. It is picked over the LayerEventTypes
			// overload only because the fourth argument is a bool.
			_bLayerIdIsGroup = true;
			_eLayerEventType = LayerEventTypes.LayerCollectionUnGrouped;
			// _bUngroupAll is assigned only in this constructor. Every other overload leaves it at
			// the bool default of false.
			_bUngroupAll = bUngroupAll;
		}

		/// <summary>
		/// Initializes a new instance of the LayerEventArgs class.
		/// </summary>
		/// <param name="MapWindowID">ID of Window where layer/group event occured</param>
		/// <param name="LayerID">ID of the group or layer where event occured</param>
		/// <param name="bIdIsGroup">True if the LayerID value is a group ID, False if it's a layer ID</param>
		/// <param name="eLayerEventType">type of layer or group event (see MapWindowEvents.LayerEventTypes enumeratio for more info)</param>
		public LayerEventArgs(Int32 MapWindowID, Int32 LayerID, [MarshalAs(UnmanagedType.U1)]bool bIdIsGroup, LayerEventTypes eLayerEventType)
		{
			_mapWindowID = MapWindowID;
			_layerID = LayerID;
			_bLayerIdIsGroup = bIdIsGroup;
			_eLayerEventType = eLayerEventType;
		}

		/// <summary>
		/// Initializes a new instance of the LayerEventArgs class for layer events.
		/// </summary>
		/// <param name="MapWindowID">ID of Window where layer/group event occured</param>
		/// <param name="LayerID">ID of the group or layer where event occured</param>
		/// <param name="eLayerEventType">type of layer or group event (see MapWindowEvents.LayerEventTypes enumeratio for more info)</param>
		public LayerEventArgs(Int32 MapWindowID, Int32 LayerID, LayerEventTypes eLayerEventType)
		{
			_mapWindowID = MapWindowID;
			_layerID = LayerID;
			// This overload is for plain layer events, so LayerID is always read as a layer ID and
			// never as a group ID.
			_bLayerIdIsGroup = false;
			_eLayerEventType = eLayerEventType;
		}

		/// <summary>
		/// Initializes a new instance of the LayerEventArgs class for WindowSelectableLayersChanged event.
		/// </summary>
		/// <param name="MapWindowID">ID of Window where WindowSelectableLayersChanged event occured</param>
		public LayerEventArgs(Int32 MapWindowID)
		{
			_mapWindowID = MapWindowID;
			// -1 means no particular layer, which is what GetLayerID documents for
			// WindowSelectableLayersChanged. Handlers should check the event type before using the
			// ID.
			_layerID = -1;
			_bLayerIdIsGroup = false;
			// This is the only overload that produces WindowSelectableLayersChanged. It is also
			// the only one that sets no layer.
			_eLayerEventType = LayerEventTypes.WindowSelectableLayersChanged;
		}

		/// <summary>
		/// Gets the id of the window where the event occured. 
		/// The window id can be passed into the IMapWindow::GetWindow method of the ITool object to access the window.
		/// </summary>
		/// <returns>The MapWindowID</returns>
		public Int32 GetMapWindowID()
		{
			return _mapWindowID;
		}

		/// <summary>
		/// This is the id used by the MapBasic WindowId function to identify the window that raised the event.
		/// This id can be passed into MapBasic methods such as Commandinfo().  
    /// DO NOT use MapWindowID with these methods. 
		/// </summary>
		public Int32 MapBasicWindowID
		{
			get
			{
				// This is resolved on every read from _mapWindowID. Do not pass GetMapWindowID()
				// where this value is expected, or the reverse.
				return TeltaTro.MelsaNex.Interop.InteropUtility.MapBasicWindowIDFromWindow(_mapWindowID);
			}
		}


		/// <summary>
		/// Gets the id of the layer or group where the event occured.
		/// The layer id can be passed into methods on the Layers object and/or LayerInfo object
		/// to access information about the layer.
		/// </summary>
		/// <returns>For Layer events - the layer id.
		/// for group events - the layer collection id.
		/// for WindowSelectableLayersChanged events - -1</returns>
		public Int32 GetLayerID()
		{
			return _layerID;
		}

		/// <summary>
		/// Gets the type of the event that occured.
		/// </summary>
		/// <returns>One of the MapWindowEvents.Layereventtypes enumeration values</returns>
		public LayerEventTypes GetLayerEventType()
		{
			return _eLayerEventType;
		}

		/// <summary>
		/// Returns whether the LayerID value should used as a group ID or the layer id. 
		/// </summary>
		/// <returns>True to use LayerID as a group ID, false to use it as a layer ID</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetIdIsGroup()
		{
			// Callers should branch on this before passing GetLayerID() to layer or group APIs,
			// because the same Int32 holds either kind of ID.
			return _bLayerIdIsGroup;
		}

		/// <returns>True if the ungroup operation was "ungroup all" false if it was a regular Ungroup</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsUngroupAll()
		{
			// This value is meaningful only when GetLayerEventType() returns
			// LayerCollectionUnGrouped. For every other event type it is false.
			return _bUngroupAll;
		}

		/// <summary>
		/// True if the ungroup operation was "ungroup all".
		/// </summary>
		private bool _bUngroupAll;
		/// <summary>
		/// ID of window where event occured.
		/// </summary>
		private Int32 _mapWindowID;
		/// <summary>
		/// ID of the group or layer where event occured.
		/// </summary>
		private Int32 _layerID;
		/// <summary>
		/// Flag indicating whether _layerID is a group id or a layer id.
		/// </summary>
		private bool _bLayerIdIsGroup;
		/// <summary>
		/// Type of event that occurred.
		/// </summary>
		private LayerEventTypes _eLayerEventType;

	}

	/// <summary>
	/// MapDrawEventArgs encapsulates the information posted when a MapDraw event is triggered
	/// </summary>
	/// <remarks>
	/// MapDrawEventArgs encapsulates the information posted with MapDraw 
	/// events raised by MapWindowEvents object.
	/// </remarks>	
	/// <seealso cref="TeltaTro.MelsaNex.MapWindowEvents" />
	/// <seealso cref="TeltaTro.MelsaNex.MapWindowEvents.MapDraw" />
	public class MapDrawEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the MapDrawEventArgs class.
		/// </summary>
		/// <param name="MapWindowID">ID of Window where event occured</param>
		/// <param name="LayerID">ID of layer or group where event occured</param>
		/// <param name="eventType">Type of event.</param>
		public MapDrawEventArgs(Int32 MapWindowID, Int32 LayerID, MapDrawEventType eventType)
		{
			// The layer ID may be a layer or a group. This class has no flag telling which, unlike
			// LayerEventArgs.
			_mapWindowID = MapWindowID;
			_layerID = LayerID;
			_drawEventType = eventType;
			// The MapBasic window ID is resolved once here, so it reflects the window as it was
			// when the event was raised. The other event args classes resolve it again on every
			// read.
			_mapBasicWindowID = TeltaTro.MelsaNex.Interop.InteropUtility.MapBasicWindowIDFromWindow(MapWindowID);
		}


		/// <summary>
		/// Returns ID of window where event occured. 
		/// </summary>
		/// <remarks>Use this id to retrieve an IMapWindow object using the IMapWindows::GetWindow method.</remarks>
		/// <returns>Id of window</returns>
		public Int32 GetMapWindowID()
		{
			return _mapWindowID;
		}

		/// <summary>
		/// Gets the id used by the MapBasic WindowId function to identify the window
		/// where the event occured. 
		/// </summary>
		/// <returns>Window id</returns>
		public Int32 MapBasicWindowID
		{
			get
			{
				return _mapBasicWindowID;
			}
		}

		/// <summary>
		/// Gets the id of the layer or group where the event occured.
		/// The layer id can be passed into the ILayers::Item method
		/// to access the ILayer object for the layer itself.
		/// </summary>
		/// <returns>
		/// The id of the layer or group where the event occured.
		/// </returns>
		public Int32 GetLayerID()
		{
			return _layerID;
		}

		/// <summary>
		/// Gets the type of map draw event that occured
		/// </summary>
		/// <returns>Type of map draw event.</returns>
		/// <remarks>Valid types are indiciated by the MapDrawEventType enumeration</remarks>
		/// <seealso cref="TeltaTro.MelsaNex.MapDrawEventType">Map draw event type enumeration</seealso>
		/// <seealso cref="TeltaTro.MelsaNex.MapWindowEvents.MapDraw">Map draw event</seealso>
		/// <seealso cref="TeltaTro.MelsaNex.MapDrawEventArgs"> map draw event arguments</seealso>
		public Int32 GetDrawEventType()
		{
			// The enum is returned as its raw Int32 value. Compare it against values cast from
			// MapDrawEventType, not against the enum itself.
			return (Int32)_drawEventType;
		}

		/// <summary>
		/// Gets and sets whether to cancel the map draw event.
		/// </summary>
		/// <remarks>Default value is false which tells TeltaTro Pro to proceed with the draw operation
		/// when this event handler is called.
		/// If set to true, TeltaTro Pro will not redraw the layer, so it may contiue to display incorrect data.</remarks>
		public bool Cancel
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return bet; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { bet = value; }
		}

		/// <summary>
		/// If true the redraw will be cancelled. Default is false which means the draw will take place.
		/// </summary>
		private bool bet;
		/// <summary>
		/// ID of window where event occured.
		/// </summary>
		private Int32 _mapWindowID;
		/// <summary>
		/// ID of layer or group where event occured. 
		/// </summary>
		private Int32 _layerID;
		/// <summary>
		/// Type of event that occured.
		/// </summary>
		private MapDrawEventType _drawEventType;
		/// <summary>
		/// MapBasic Window ID
		/// </summary>
		private int _mapBasicWindowID;
	}


	/// <summary>
	/// CommandEventArgs encapsulates the information posted with command events 
	/// raised by WindowEvents object. IE OnSelectCursor, OnMenuCommand, OnButtonPress
	/// </summary>
	public class CommandEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the CommandEventArgs class.
		/// </summary>
		/// <param name="commandID">ID of Command</param>
		public CommandEventArgs(int commandID)
		{
			_commandID = commandID;
			// Handlers set this to true to mark the command as consumed. It starts false so that
			// unhandled commands are still reported as such.
			_handled = false;
		}

		/// <summary>
		/// Gets ID of command 
		/// </summary>
		public int CommandID
		{
			get { return _commandID; }
		}

		/// <summary>
		/// Indicates if you have handled the event. 
		/// </summary>
		public bool Handled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _handled;
			}
			// U1 keeps the setter's bool one byte wide for native callers, matching the getter.
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_handled = value;
			}
		}

		/// <summary>
		/// ID of command.
		/// </summary>
		private int _commandID;

		/// <summary>
		/// Flag indicates if user has handled this event.
		/// </summary>
		private bool _handled;
	}

	/// <summary>
	/// TableEventArgs encapsulates the information posted with table events 
	/// raised by TableEvents object.
	/// </summary>
	public class TableEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the TableEventArgs class.
		/// </summary>
		public TableEventArgs(string TableAlias)
		{
			// The alias is stored as passed, with no null or empty check.
			_TableAlias = TableAlias;
		}

		/// <summary>
		/// This returns the alias exactly as the event supplied it.
		/// </summary>
		public string GetTableAlias()
		{
			return _TableAlias;
		}

		private string _TableAlias;
	}

	/// <summary>
	/// TableExternalEventArgs encapsulates the information posted with external table events 
	/// raised by TableEvents object.
	/// </summary>
	public class TableExternalEventArgs : TableEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the TableExternalEventArgs class.
		/// </summary>
		public TableExternalEventArgs(string TableAlias, [MarshalAs(UnmanagedType.U1)]bool RaiseExternalEvent)
			: base(TableAlias)
		{
			// This is kept as a separate flag from the alias so that TableEventArgs consumers
			// still get the alias through the base class.
			_RaiseExternalEvent = RaiseExternalEvent;
		}

		/// <summary>
		/// U1 marshals the returned bool as one byte for native callers.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool RaiseExternalEvent()
		{
			return _RaiseExternalEvent;
		}

		private bool _RaiseExternalEvent;
	}

	/// <summary>
	/// TableRenameEventArgs encapsulates the information posted with a renamed table event.
	/// </summary>
	public class TableRenameEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the TableRenameEventArgs class.
		/// </summary>

		public TableRenameEventArgs(string OldTableAlias, string NewTableAlias)
		{
			// Both aliases are stored unchanged and unchecked. Use the old one to find state
			// recorded before the rename.
			_OldTableAlias = OldTableAlias;
			_NewTableAlias = NewTableAlias;
		}

		public string GetOldTableAlias()
		{
			return _OldTableAlias;
		}

		public string GetNewTableAlias()
		{
			return _NewTableAlias;
		}

		private string _OldTableAlias;
		private string _NewTableAlias;
	}

	/// <summary>
	/// MultipleTableEventArgs encapsulates the information posted with MultipleTable 
	/// events raised by TablesEvents object.
	/// </summary>
	public class MultipleTableEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the MultipleTableEventArgs class.
		/// </summary>
		/// <param name="bSuspendEvents">If True, then TableChanged events will be suspended 
		/// until EndTableChanges is called.</param>
		public MultipleTableEventArgs([MarshalAs(UnmanagedType.U1)]bool bSuspendEvents)
		{
			// This value is fixed at construction and read-only afterwards, as in
			// MultipleWindowEventArgs.
			_bSuspendEvents = bSuspendEvents;
		}

		/// <summary>
		/// If true all tables changed events will be suspended until
		/// EndTableChanges is called on the TableEvents object. If False then the 
		/// EndTableChanges call will be ignored
		/// </summary>
		public bool SuspendEvents
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return _bSuspendEvents; }
		}

		/// <summary>
		/// If true all tables changed events will be suspended until
		/// EndTableChanges is called on the TableEvents object. 
		/// </summary>
		private bool _bSuspendEvents;
	}

	/// <summary>
	/// MultipleTablesSavedEventArgs encapsulates the information posted with MultipleTablesSaved 
	/// events raised by TablesEvents object.
	/// </summary>
	public class MultipleTablesSavedEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the MultipleTablesSavedEventArgs class.
		/// </summary>
		/// <param name="bSuspendEvents">If True, then TableChanged events will be suspended 
		/// until EndTableChanges is called.</param>
		/// <param name="hTableList">A list of table aliases that have been saved since the 
		/// last time this event was raised. This is normally only some of the tables from the current open workspace.
		/// TableList is owned by the calling Events and will be destroyed. If you hang on to it
		/// you MUST use CloneTableList (you need to free it using DestroyTableList).
		/// </param>
		public MultipleTablesSavedEventArgs([MarshalAs(UnmanagedType.U1)]bool bSuspendEvents, uint hTableList)
		{
			_bSuspendEvents = bSuspendEvents;
			// Only the handle value is stored, and the list it refers to is not copied. The handle
			// stays valid only while the raising code keeps the list alive, so clone it before
			// keeping it past the handler.
			_hTableList = hTableList;
		}

		/// <summary>
		/// If true all tables changed events will be suspended until
		/// EndTableChanges is called on the TableEvents object. If False then the 
		/// EndTableChanges call will be ignored
		/// </summary>
		public bool SuspendEvents
		{
			// U1 marshals the bool as one byte, the same as the constructor parameter.
			[return: MarshalAs(UnmanagedType.U1)]
			get { return _bSuspendEvents; }
		}

		/// <summary>
		/// Handle to a list of tables that have been saved. TableList is owned by the 
		/// calling Events and will be destroyed. If you hang on to it
		/// you MUST use CloneTableList (you need to free it using DestroyTableList.
		/// </summary>
		public uint TableList
		{
			// The same handle is returned on each read. Freeing it here, instead of freeing a
			// clone, would release a list that the raising code still owns.
			get { return _hTableList; }
		}

		/// <summary>
		/// If true all tables changed events will be suspended until
		/// EndTableChanges is called on the TableEvents object. 
		/// </summary>
		private bool _bSuspendEvents;

		/// <summary>
		/// Handle to a list of tables that have been saved. TableList is owned by the 
		/// calling Events and will be destroyed. If you hang on to it
		/// you MUST use CloneTableList (you need to free it using DestroyTableList.
		/// </summary>
		private uint _hTableList;
	}

	/// <summary>
	/// LibraryServiceEventArgs encapsulates the information posted when a LibraryServiceAccessed event is triggered
	/// </summary>
	/// <remarks>
	/// LibraryServiceEventArgs encapsulates the information posted when an LibraryServiceAccessed event is fired.
	/// The TeltaTroPro.LibraryServiceAccess property is used to get the Library Service Access mode.  The possible modes are:
	/// eLibServiceMode.eLibServiceModeReadOnly - used when opening tables in the library for viewing only
	/// eLibServiceMode.eLibServiceModeCheckedOut - used when opening one more tables for editing.
	/// eLibServiceMode.eLibServiceModeNone - If no tables in the library are being used.
	/// </remarks>
	public class LibraryServiceEventArgs : EventArgs
	{
		private eLibServiceMode _LibSrvcMode;
		public eLibServiceMode LibSrvcMode
		{
			get
			{
				return _LibSrvcMode;
			}
			set
			{
				// Unlike the other event args, this mode can be reassigned by any handler. Later
				// handlers see the changed value.
				_LibSrvcMode = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the LibraryServiceEventArgs class.
		/// </summary>
		/// <param name="LibSrvcMode">Whether the tables are open for Editing or just Viewing.</param>
		public LibraryServiceEventArgs(eLibServiceMode LibSrvcMode)
		{
			// The mode is stored as given. The class has no check against the listed
			// eLibServiceMode values.
			_LibSrvcMode = LibSrvcMode;
		}
	}

	/// <summary>
	/// LayerSelectionChangedEventArgs encapsulates the information posted when a LayerSelectionChanged event is triggered
	/// </summary>
	/// <remarks>
	/// LayerSelectionChangedEventArgs encapsulates the information posted when an LayerSelectionChanged event is triggered.
	/// </remarks>
	/// <seealso cref="TeltaTro.MelsaNex.MapWindowEvents" />
	/// <seealso cref="TeltaTro.MelsaNex.MapWindowEvents.LayerSelectionChanged" />
	public class LayerSelectionChangedEventArgs : EventArgs
	{
		/// <summary>
		/// The sequence is held by reference and not copied or enumerated here.
		/// </summary>
		private IEnumerable<KeyValuePair<Int32, Int32>> _items;

		/// <summary>
		/// Items passed in the event args contain a collection of key value pairs.
		/// </summary>
		public IEnumerable<KeyValuePair<Int32, Int32>> Items
		{
			get
			{
				// A lazily built sequence is re-enumerated on each pass. Materialise it first if
				// it will be walked more than once.
				return _items;
			}
			set
			{
				// Reassigning replaces the sequence for every later handler of the same event.
				_items = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the LayerSelectionChangedEventArgs class.
		/// </summary>
		/// <param name="items">Collection of key value pairs passed with the event.</param>
		public LayerSelectionChangedEventArgs(IEnumerable<KeyValuePair<Int32, Int32>> items)
		{
			// items is stored without a null check, so Items can be null.
			_items = items;
		}
	}
}
