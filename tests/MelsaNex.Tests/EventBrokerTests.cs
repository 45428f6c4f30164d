/*
 * Checks the shared EventBroker: host notifications reaching subscribed handlers with their
 * arguments, nested suspension, and table events filtered by which tables the host has open or is
 * opening in bulk. Each test subscribes its own handlers and removes them in a finally block,
 * because the broker outlives the test and a handler left behind would also run in later tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using TeltaTro.MelsaNex;
using Xunit;

namespace MelsaNex.Tests
{
    /// <summary>
    /// The broker is one instance for the whole program, so its tests run one at a time.
    /// </summary>
    [Collection("EventBroker")]
    public class EventBrokerTests
    {
        /// <summary>
        /// GetEventBroker hands back the one shared broker, so its suspension depth and subscribers
        /// carry over from test to test.
        /// </summary>
        private readonly EventBroker _broker = EventBroker.GetEventBroker();

        [Fact]
        public void HostNotificationsReachSubscribersWithTheirArguments()
        {
            // The window is opened on the host first, so that a layer event for window 7001 can
            // report the MapBasicWindowID checked below.
            int mapBasicId = Module1.HostOpenWindow(7001);
            object sender = null;
            LayerEventArgs added = null;
            LayerEventHandler onAdded = (s, e) => { sender = s; added = e; };
            // Handled is set only for command 305, so RaiseCommandExecuted is expected to return
            // true for 305 and false for 306.
            CommandEventHandler onCommand = (s, e) => e.Handled = e.CommandID == 305;
            _broker.LayerAdded += onAdded;
            _broker.CommandExecuted += onCommand;
            bool handled305, handled306;
            try
            {
                _broker.OnLayerAdded(7001, 3);
                handled305 = Module1.RaiseCommandExecuted(305);
                handled306 = Module1.RaiseCommandExecuted(306);
            }
            finally
            {
                _broker.LayerAdded -= onAdded;
                _broker.CommandExecuted -= onCommand;
            }

            Assert.Same(_broker, sender);
            Assert.Equal(7001, added.GetMapWindowID());
            Assert.Equal(3, added.GetLayerID());
            Assert.Equal(LayerEventTypes.Added, added.GetLayerEventType());
            Assert.False(added.GetIdIsGroup());
            Assert.Equal(mapBasicId, added.MapBasicWindowID);
            Assert.True(handled305);
            Assert.False(handled306);
        }

        [Fact]
        public void SuspensionsNestAndAnUnmatchedResumeIsIgnored()
        {
            // Suspension is counted: two suspends and one resume leave a depth of 1, still
            // suspended, and the second resume brings it to 0.
            _broker.SuspendEvents();
            _broker.SuspendEvents();
            _broker.ResumeEvents();
            Assert.True(_broker.EventsSuspended);
            _broker.ResumeEvents();
            Assert.False(_broker.EventsSuspended);

            // A resume at depth 0 is dropped rather than going to -1; otherwise the next suspend
            // would only return the depth to 0 and EventsSuspended would stay false.
            _broker.ResumeEvents();
            _broker.SuspendEvents();
            Assert.True(_broker.EventsSuspended);
            _broker.ResumeEvents();
            Assert.False(_broker.EventsSuspended);
        }

        [Fact]
        public void TableOpenedAndClosedOnlyForTablesTheHostHasOpen()
        {
            Module1.HostOpenTable("Cities");
            List<TableEventArgs> raised = new List<TableEventArgs>();
            TableEventHandler handler = (s, e) => raised.Add(e);
            _broker.TableOpened += handler;
            _broker.TableClosed += handler;
            _broker.TableTypeChanged += handler;
            try
            {
                // The alias is matched to the open table without regard to case, and the event
                // carries the alias as passed, so "cities" is what the handler sees.
                _broker.OnTableOpened("cities");
                _broker.OnTableOpened("NotOpen");
                _broker.OnTableOpened(null);
                // With no selection table set, closing "Selection" raises nothing; once the
                // selection table is an open table (Query1), "SELECTION" is raised.
                Module1.HostSelectionTable = 0;
                _broker.OnTableClosed("Selection");
                Module1.HostSelectionTable = Module1.HostOpenTable("Query1");
                _broker.OnTableClosed("SELECTION");
                // A type change is raised even for a table that is not open, and its args are not
                // TableExternalEventArgs.
                _broker.OnTableTypeChanged("NotOpen");
            }
            finally
            {
                Module1.HostSelectionTable = 0;
                _broker.TableOpened -= handler;
                _broker.TableClosed -= handler;
                _broker.TableTypeChanged -= handler;
            }

            Assert.Equal(new[] { "cities", "SELECTION", "NotOpen" }, raised.Select(e => e.GetTableAlias()));
            Assert.False(((TableExternalEventArgs)raised[0]).RaiseExternalEvent());
            Assert.IsNotType<TableExternalEventArgs>(raised[2]);
        }

        /// <summary>
        /// The host opens tables in bulk: the table events in between are dropped, not queued.
        /// </summary>
        [Fact]
        public unsafe void TablesOpenedInBulkRaiseNoEventEachUntilTheBulkEnds()
        {
            Module1.HostOpenTable("Cities");
            List<string> raised = new List<string>();
            TableEventHandler onOpened = (s, e) => raised.Add(e.GetTableAlias());
            MultipleTablesEventHandler onBulk = (s, e) => raised.Add("bulk " + e.SuspendEvents);
            _broker.TableOpened += onOpened;
            _broker.MultipleTablesOpened += onBulk;
            // StringToHGlobalAnsi makes an unmanaged ANSI copy of the alias for the native
            // RaiseTableOpened; it is freed in the finally block.
            sbyte* cities = (sbyte*)Marshal.StringToHGlobalAnsi("Cities");
            try
            {
                // A flag of 1 starts the bulk with SuspendEvents true; the table opened before the
                // call with 0 raises no TableOpened, and only the one after it does.
                Module1.RaiseMultipleTablesOpened(1);
                Module1.RaiseTableOpened(cities);
                Module1.RaiseMultipleTablesOpened(0);
                Module1.RaiseTableOpened(cities);
            }
            finally
            {
                Marshal.FreeHGlobal((System.IntPtr)cities);
                _broker.TableOpened -= onOpened;
                _broker.MultipleTablesOpened -= onBulk;
            }

            Assert.Equal(new[] { "bulk True", "bulk False", "Cities" }, raised);
        }
    }
}
