/*
 * Routes notifications about windows, map layers, map drawing, tables, commands, application
 * lifetime and layout frames to managed subscribers through one shared instance. Callers get that
 * instance from GetEventBroker and attach to its public events, and each notification is raised by
 * calling the matching On method, which builds an argument object and runs every attached handler
 * synchronously on the calling thread. Two paths send a result back to the caller: OnMapDraw
 * returns the cancel flag that handlers leave on the shared arguments, and OnCommandExecuted
 * writes the handled flag through a pointer. A counter shared by SuspendEvents, ResumeEvents and
 * EventsSuspended records nested suspension requests that callers can query.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Win32.SafeHandles;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex
{
    /// <summary>
    /// Only one instance can exist, because the constructor is private and the static field is set
    /// only by GetEventBroker.
    /// </summary>
    public class EventBroker
    {
        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call,
        /// so handlers attached through one caller are seen by all others.
        /// </summary>
        public static EventBroker GetEventBroker()
        {
            if (_eventBroker == null)
            {
                _eventBroker = new EventBroker();
            }
            return _eventBroker;
        }

        public event LayerEventHandler ActiveMdiWindowChanged;
        public event LayerEventHandler MapOpened;
        public event WindowEventHandler MdiWindowClosed;
        public event WindowEventHandler WindowTitleChanged;
        public event WindowEventHandler ZoomChanged;
        public event WindowEventHandler DistanceUnitsChanged;
        public event MultipleWindowEventHandler MultipleWindowsAdded;
        public event MultipleWindowEventHandler CloseAllExecuted;
        public event WindowEventHandler SelectableLabelsChanged;
        public event WindowEventHandler WindowVisibilityChanged;
        public event MapDrawEventHandler MapDraw;
		public event LayerEventHandler LayerChanged;
        public event LayerEventHandler GroupLayerChanged;
        public event LayerEventHandler LayerAdded;
        public event LayerEventHandler LayerRemoved;
        public event LayerEventHandler GroupLayerRemoved;
        public event LayerEventHandler LayerReordered;
        /// <summary>
        /// This event is raised when a TeltaTro LC gets activated(true) or deactivated(false)
        /// </summary>
        public event EventHandler<bool> LcStateChanged;

        public event EventHandler ApplicationStarting;
        public event EventHandler ApplicationClosing;
        public event ApplicationQuitEventHandler ApplicationQuit;
        public event EventHandler WorkspaceOpenComplete;
        public event EventHandler SelectionChanged;
        public event EventHandler LibraryServiceEnabled;
        public event EventHandler LibraryServiceDisabled;
        public event LayerSelectionChangedEventHandler LayerSelectionChanged;

        public event CommandEventHandler CommandExecuted;

        public event TableEventHandler TableOpened;
        public event TableEventHandler TableClosed;
        public event TableRenameEventHandler TableRenamed;
        public event MultipleTablesEventHandler MultipleTablesOpened;
        public event TableEventHandler TableTypeChanged;
        public event TableEventHandler TableInUseChanged;
        public event TableEventHandler TableSaved;
        public event MultipleTablesSavedEventHandler MultipleTablesSaved;
        public event TableEventHandler TempColumnAddedToTable;

        //Layout Events
        /// <summary>
        /// Event occurs when a user changes the text style properties of one or more layout frames/Shapes.
        /// </summary>
        public event WindowEventHandler LayoutDesignerTextStyleChanged;
        /// <summary>
        /// Event occurs when a user adds, removes, modifies, activates, or deactivates a frame or a Shape.
        /// </summary>
        public event FrameEventHandler LayoutFrameChanged;

        /// <summary>
        /// Event occurs when a user changes the font of a text or callout frame or a Shape.
        /// </summary>
        public event FrameEventHandler LayoutTextFrameFontChanged;

        /// <summary>
        /// Event occurs when a user selects and deselects one or more frames/Shapes in a 
        /// layout window.
        /// </summary>
        public event WindowEventHandler LayoutSelectionChanged;

        /// <summary>
        /// Forwards an argument object the caller already built instead of creating one, so the
        /// caller keeps the reference and can read Cancel itself after the handlers run; compare
        /// OnMapDraw, which builds the arguments and returns Cancel.
        /// </summary>
        public void raise_MapDraw(object sender, MapDrawEventArgs e)
        {
            if (MapDraw != null)
            {
                MapDraw(sender, e);
            }
        }

        public void OnActiveMdiWindowChanged(int WindowID)
        {
            // The delegate is copied into a local before the null check so that a handler
            // detaching between the check and the call cannot leave a null delegate to invoke; the
            // other On methods repeat this pattern.
            var ev = ActiveMdiWindowChanged;
            if (ev != null)
            {
                LayerEventArgs te = new LayerEventArgs(WindowID);
                ev(this, te);
            }
        }

        public void OnMapOpened(int MapWindowID)
        {
            var ev = MapOpened;
            if (ev != null)
            {
                LayerEventArgs te = new LayerEventArgs(MapWindowID);
                ev(this, te);
            }
        }

        public void OnMdiWindowClosed(int WindowID)
        {
            var ev = MdiWindowClosed;
            if (ev != null)
            {
                WindowEventArgs te = new WindowEventArgs(WindowID);
                ev(this, te);
            }
        }

        public void OnWindowVisibilityChanged(int WindowID)
        {
            var ev = WindowVisibilityChanged;
            if (ev != null)
            {
                WindowEventArgs te = new WindowEventArgs(WindowID);
                ev(this, te);
            }
        }

        public void OnLayerChanged(int MapWindowID, int LayerID)
		{
			var ev = LayerChanged;
			if (ev != null)
			{
				// Passes LayerEventTypes.Changed so handlers shared across layer events can tell
				// this notification apart from Added and Removed.
				LayerEventArgs te = new LayerEventArgs(MapWindowID, LayerID, LayerEventTypes.Changed);
				ev(this, te);
			}
		}

        public void OnGroupLayerChanged(int MapWindowID, int GroupLayerID)
        {
            var ev = GroupLayerChanged;
            if (ev != null)
            {
                // Uses the overload with an extra true argument, which is the only difference from
                // the arguments OnLayerChanged builds for the same ids.
                LayerEventArgs te = new LayerEventArgs(MapWindowID, GroupLayerID, true, LayerEventTypes.Changed);
                ev(this, te);
            }
        }

		public void OnLayerAdded(int MapWindowID, int LayerID)
        {
            var ev = LayerAdded;
			if (ev != null)
			{
				LayerEventArgs te = new LayerEventArgs(MapWindowID, LayerID, LayerEventTypes.Added);
				ev(this, te);
			}
		}

        public void OnLayerRemoved(int MapWindowID, int LayerID)
        {
            var ev = LayerRemoved;
            if (ev != null)
            {
                LayerEventArgs te = new LayerEventArgs(MapWindowID, LayerID, LayerEventTypes.Removed);
                ev(this, te);
            }
        }

        public void OnGroupLayerRemoved(int MapWindowID, int GroupLayerID)
        {
            var ev = LayerRemoved;
            if (ev != null)
            {
                LayerEventArgs te = new LayerEventArgs(MapWindowID, GroupLayerID, true, LayerEventTypes.Removed);
                ev(this, te);
            }
        }

        public void OnUnGroupLayer(int MapWindowID, int GroupLayerID, bool bUngroupAll)
        {
            var ev = LayerRemoved;
            if (ev != null)
            {
                // The bUngroupAll flag is passed in the position where the other layer methods
                // pass a LayerEventTypes value.
                LayerEventArgs te = new LayerEventArgs(MapWindowID, GroupLayerID, true, bUngroupAll);
                ev(this, te);
            }
        }

        public void OnLayerReordered(int MapWindowID)
        {
            var ev = LayerReordered;
            if(ev!= null)
            {
                LayerEventArgs te = new LayerEventArgs(MapWindowID);
                ev(this, te);
            }
        }

        /// <summary>
        /// Called when TeltaTro LC gets activated(true)/deactivated(false).
        /// </summary>
        public void OnLcStateChanged(bool state)
        {
            var ev = LcStateChanged;
            if (ev != null)
            {
                // The bool itself is the event argument, as EventHandler<bool> requires, so no
                // argument object is created.
                ev(this, state);
            }
        }

        /// <summary>
        /// Returns false when nobody is attached. Otherwise every handler receives the same
        /// MapDrawEventArgs object, so any handler can set or clear Cancel and the value left after
        /// the last handler is the one returned; for example, if the first handler sets Cancel to
        /// true and the second sets it back to false, the method returns false.
        /// </summary>
        public bool OnMapDraw(int mapWinId, int layerId, MapDrawEventType eventType)
        {
            bool cancel = false;
            if (MapDraw != null)
            {
                MapDrawEventArgs e = new MapDrawEventArgs(mapWinId, layerId, eventType);
                MapDraw(this, e);
                // Cancel has to be read after the invocation, because handlers report their choice
                // only by changing this shared object.
                cancel = e.Cancel;
            }

            return cancel;
        }

        public void OnApplicationStarting()
        {
            EventHandler ev = ApplicationStarting;
            if (ev != null)
            {
                EventArgs te = new EventArgs();
                ev(this, te);
            }
        }

        public void OnApplicationClosing()
        {
            EventHandler ev = ApplicationClosing;
            if (ev != null)
            {
                EventArgs te = new EventArgs();
                ev(this, te);
            }
        }

        public void OnApplicationQuit(bool interactive)
        {
            var ev = ApplicationQuit;
            if (ev != null)
            {
                // The interactive flag is passed straight to the handlers as a value rather than
                // wrapped in an EventArgs object.
                ev(this, interactive);
            }
        }

        public void OnWorkspaceOpenComplete()
        {
            EventHandler ev = WorkspaceOpenComplete;
            if (ev != null)
            {
                EventArgs te = new EventArgs();
                ev(this, te);
            }
        }

        public void OnSelectionChanged()
        {
            EventHandler ev = SelectionChanged;
            if (ev != null)
            {
                EventArgs te = new EventArgs();
                ev(this, te);
            }
        }

        public void OnWindowTitleChanged(int WindowID)
        {
            var ev = WindowTitleChanged;
            if (ev != null)
            {
                WindowEventArgs te = new WindowEventArgs(WindowID);
                ev(this, te);
            }
        }

        public void OnZoomChanged(int WindowID)
        {
            var ev = ZoomChanged;
            if (ev != null)
            {
                WindowEventArgs te = new WindowEventArgs(WindowID);
                ev(this, te);
            }
        }

        public void OnDistanceUnitsChanged(int WindowID)
        {
            var ev = DistanceUnitsChanged;
            if (ev != null)
            {
                WindowEventArgs te = new WindowEventArgs(WindowID);
                ev(this, te);
            }
        }

        /// <summary>
        /// bSuspendEvents is only copied into the arguments for the handlers; this call does not
        /// change the broker's own suspension counter.
        /// </summary>
        public void OnMultipleWindowsAdded(bool bSuspendEvents)
        {
            var ev = MultipleWindowsAdded;
            if (ev != null)
            {
                MultipleWindowEventArgs te = new MultipleWindowEventArgs(bSuspendEvents);
                ev(this, te);
            }
        }

        /// <summary>
        /// Uses the same argument type as OnMultipleWindowsAdded, so a handler can be attached to
        /// both events.
        /// </summary>
        public void OnCloseAllExecuted(bool bSuspendEvents)          
        {
            var ev = CloseAllExecuted;
            if (ev != null)
            {
                MultipleWindowEventArgs te = new MultipleWindowEventArgs(bSuspendEvents);
                ev(this, te);
            }

        }

        public void OnLibraryServiceEnabled()
        {
            EventHandler ev = LibraryServiceEnabled;
            if (ev != null)
            {
                EventArgs te = new EventArgs();
                ev(this, te);
            }
        }

        public void OnLibraryServiceDisabled()
        {
            EventHandler ev = LibraryServiceDisabled;
            if (ev != null)
            {
                EventArgs te = new EventArgs();
                ev(this, te);
            }
        }

        public void OnLayerSelectionChanged(IEnumerable<KeyValuePair<int, int>> showLayers)
        {
            LayerSelectionChangedEventHandler ev = LayerSelectionChanged;
            if (ev != null)
            {
                LayerSelectionChangedEventArgs te = new LayerSelectionChangedEventArgs(showLayers);
                ev(this, te);
            }
        }

        /// <summary>
        /// The table lookup runs before the subscriber check, so it happens even when nobody is
        /// attached. The event is raised only when GetTableExternalEventArgs returns arguments,
        /// that is, for a non-null name that resolves to a nonzero handle.
        /// </summary>
        public void OnTableOpened(string tableName)
        {
            var ev = TableOpened;
            TableExternalEventArgs te = GetTableExternalEventArgs(tableName);
            if (te != null)
            {
                if (ev != null)
                {
                    ev(this, te);
                }
            }
        }

        /// <summary>
        /// Goes through the same lookup as OnTableOpened, so a name that does not resolve to a
        /// handle produces no TableClosed notification.
        /// </summary>
        public void OnTableClosed(string tableName)
        {
            var ev = TableClosed;
            TableExternalEventArgs te = GetTableExternalEventArgs(tableName);
            if (te != null)
            {
                if (ev != null)
                {
                    ev(this, te);
                }
            }
        }

        /// <summary>
        /// Both names go into the arguments unchanged, and unlike OnTableOpened no handle lookup is
        /// done.
        /// </summary>
        public void OnTableRenamed(string OldTableName, string NewTableName)
        {
            var ev = TableRenamed;
            if (ev != null)
            {
                TableRenameEventArgs te = new TableRenameEventArgs(OldTableName, NewTableName);
                ev(this, te);
            }
        }

        /// <summary>
        /// Like OnMultipleWindowsAdded, the flag is only forwarded in the arguments and the
        /// broker's counter is left unchanged.
        /// </summary>
        public void OnMultipleTablesOpened(bool bSuspendEvents)
        {    
            var ev = MultipleTablesOpened;
            if (ev != null)
            {
                MultipleTableEventArgs te = new MultipleTableEventArgs(bSuspendEvents);
                ev(this, te);
            }
        }
        /// <summary>
        /// Builds plain TableEventArgs from the name with no handle lookup, so the event is raised
        /// for any name, including null, whenever a handler is attached.
        /// </summary>
        public void OnTableTypeChanged(string tableName)
        {
            var ev = TableTypeChanged;
            if (ev != null)
            {
                TableEventArgs te = new TableEventArgs(tableName);
                ev(this, te);
            }
        }

        public void OnTableInUseChanged(string tableName)
        {
            var ev = TableInUseChanged;
            if (ev != null)
            {
                TableEventArgs te = new TableEventArgs(tableName);
                ev(this, te);
            }
        }

        public void OnTableSaved(string TableName)
        {
            var ev = TableSaved;
            if (ev != null)
            {
                TableEventArgs te = new TableEventArgs(TableName);
                ev(this, te);
            }
        }

        /// <summary>
        /// hTableList is passed through as a raw unsigned value and is not resolved or checked
        /// here.
        /// </summary>
        public void OnMultipleTablesSaved(bool bSuspendEvents, uint hTableList)      
        {
            var ev = MultipleTablesSaved;
            if (ev != null)
            {
                MultipleTablesSavedEventArgs te = new MultipleTablesSavedEventArgs(bSuspendEvents, hTableList);
                ev(this, te);
            }
        }

        public void OnSelectableLabelsChanged(int WindowID)      
        {
            var ev = SelectableLabelsChanged;
            if (ev != null)
            {
                WindowEventArgs te = new WindowEventArgs(WindowID);
                ev(this, te);
            }
        }

        /// <summary>
        /// The argument object is created before the null check, so the write through pbHandled
        /// always happens, even with no handlers attached, and then reports whatever Handled holds
        /// on a fresh CommandEventArgs. pbHandled must point to writable memory for the whole call,
        /// because the method dereferences it without a check.
        /// </summary>
        public unsafe void OnCommandExecuted(int CommandID, bool* pbHandled)
        {
            var ev = CommandExecuted;
            
            // Every handler shares this object, so Handled as left by the last handler to run
            // decides what is written back.
            CommandEventArgs te = new CommandEventArgs(CommandID);
            if (ev != null)
            {
                ev(this, te);
            }
         
            *pbHandled = te.Handled;
        }

        public void OnTemporaryColumnAdded(string tableName)
        {
            var ev = TempColumnAddedToTable;
            if (ev != null)
            {
                TableEventArgs te = new TableEventArgs(tableName);
                ev(this, te);
            }
        }

        /// <summary>
        /// Each call adds one level of suspension. Calls nest, so each SuspendEvents needs its own
        /// ResumeEvents before EventsSuspended becomes false again.
        /// </summary>
        public void SuspendEvents()
        {
            _iEventsSuspendedCnt++;
        }

        /// <summary>
        /// The counter is lowered only while it is positive, so extra calls cannot push it below
        /// zero. For example, two SuspendEvents followed by three ResumeEvents leave the counter at
        /// zero rather than wrapping the unsigned value.
        /// </summary>
        public void ResumeEvents()
        {
            if (_iEventsSuspendedCnt > 0)
            {
                _iEventsSuspendedCnt--;
            }
        }

        public void OnLayoutDesignerTextStyleChanged(int windowId)
        {
            var ev = LayoutDesignerTextStyleChanged;
            if (ev != null)
            {
                WindowEventArgs te = new WindowEventArgs(windowId);
                ev(this, te);
            }
        }

        /// <summary>
        /// Added, Removed, Changed, Activated and Deactivated frame notifications all go through
        /// the single LayoutFrameChanged event, and handlers tell them apart by the
        /// LayoutFrameEventType held in FrameEventArgs.
        /// </summary>
        public void OnLayoutFrameAdded(int layoutId, int frameId)
        {
            var ev = LayoutFrameChanged;
            if (ev != null)
            {
                FrameEventArgs te = new FrameEventArgs(layoutId, frameId, LayoutFrameEventType.Added);
                ev(this, te); 
            }
        }

        public void OnLayoutFrameRemoved(int layoutId, int frameId)
        {
            var ev = LayoutFrameChanged;
            if (ev != null)
            {
                FrameEventArgs te = new FrameEventArgs(layoutId, frameId, LayoutFrameEventType.Removed);
                ev(this, te);
            }
        }

        public void OnLayoutFrameChanged(int layoutId, int frameId)
        {
            var ev = LayoutFrameChanged;
            if (ev != null)
            {
                FrameEventArgs te = new FrameEventArgs(layoutId, frameId, LayoutFrameEventType.Changed);
                ev(this, te);
            }
        }

        public void OnLayoutFrameActivated(int layoutId, int frameId)
        {
            var ev = LayoutFrameChanged;
            if (ev != null)
            {
                FrameEventArgs te = new FrameEventArgs(layoutId, frameId, LayoutFrameEventType.Activated);
                ev(this, te);
            }
        }

        public void OnLayoutFrameDeactivated(int layoutId, int frameId)
        {
            var ev = LayoutFrameChanged;
            if (ev != null)
            {
                FrameEventArgs te = new FrameEventArgs(layoutId, frameId, LayoutFrameEventType.Deactivated);
                ev(this, te);
            }
        }

        /// <summary>
        /// Font changes use the same argument type as the frame notifications, tagged FontChanged,
        /// but are raised on the separate LayoutTextFrameFontChanged event, so LayoutFrameChanged
        /// handlers do not receive them.
        /// </summary>
        public void OnLayoutTextFrameFontChanged(int layoutId, int frameId)
        {
            var ev = LayoutTextFrameFontChanged;
            if (ev != null)
            {
                FrameEventArgs te = new FrameEventArgs(layoutId, frameId, LayoutFrameEventType.FontChanged);
                ev(this, te);
            }
        }

        /// <summary>
        /// The layout id is wrapped in WindowEventArgs, the type the window notifications use,
        /// because LayoutSelectionChanged is declared with WindowEventHandler.
        /// </summary>
        public void OnLayoutSelectionChanged(int layoutId)
        {
            var ev = LayoutSelectionChanged;
            if (ev != null)
            {
                var te = new WindowEventArgs(layoutId);
                ev(this, te);
            }
        }

        /// <summary>
        /// True while any SuspendEvents call is still waiting for its matching ResumeEvents. For
        /// example, after Suspend, Suspend, Resume the counter is 1 and this returns true.
        /// </summary>
        public bool EventsSuspended
        {
            get { return (_iEventsSuspendedCnt != 0); }
        }

        /// <summary>
        /// Private so that GetEventBroker is the only way to get an instance.
        /// </summary>
        private EventBroker()
        {
        }

        /// <summary>
        /// Returns null for a null name, or when the name resolves to a zero handle. In every other
        /// case the handle is used only for that test and is not stored in the arguments, which
        /// receive the name and a false flag.
        /// </summary>
        TableExternalEventArgs GetTableExternalEventArgs(string tableName)
        {
            if (tableName != null)
            {
                uint h;
                // The third argument makes the comparison ignore case, so "selection" and
                // "SELECTION" both take the selection-table path instead of the alias lookup.
                if (String.Compare(tableName, "Selection", true) == 0)
                {                    
                    h = InteropUtility.GetSelectionTable();
                }
                else
                {
                    h = InteropUtility.TableAliasToHandle(tableName);
                    
                }
                // A zero handle is treated as no table, which stops OnTableOpened and
                // OnTableClosed from raising their events.
                if (h != 0)
                {
                    return new TableExternalEventArgs(tableName, false);
                }
            }
            return null;
        }

        /// <summary>
        /// Nesting depth of SuspendEvents calls. It is unsigned and floored at zero by
        /// ResumeEvents.
        /// </summary>
        private uint _iEventsSuspendedCnt;

        /// <summary>
        /// Holds the single shared instance. It is filled on the first GetEventBroker call and
        /// never reset afterwards.
        /// </summary>
        private static EventBroker _eventBroker = null;
    }
}
