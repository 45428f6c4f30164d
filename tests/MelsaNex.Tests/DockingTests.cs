/*
 * Drives the process-wide DockingManager as the host does. The tests create, dock, float, close,
 * hide and destroy panes by integer id, save and load the layout as an XML file, tie pane 29 to a
 * preference, clean up per domain, hand out ids, and close floating panes while the frame is
 * minimized. GetDockingManager gives every test the same instance, and most panes are never
 * destroyed. A reused id would therefore make CreatePane throw ArgumentException, as the first
 * test checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TeltaTro.MelsaNex.Docking;
using TeltaTro.MelsaNex.Preferences;
using Xunit;

namespace MelsaNex.Tests
{
    /// <summary>
    /// The docking manager is one per process: each test uses its own pane ids.
    /// </summary>
    public class DockingTests
    {
        /// <summary>
        /// Every test instance receives the same manager, so pane state carries over between tests.
        /// </summary>
        private readonly DockingManager _manager = DockingManager.GetDockingManager();

        [Fact]
        public void PaneStateAndEventsFollowTheHostsCalls()
        {
            List<string> seen = new List<string>();
            EventHandler<DockingPaneEventArgs> created = (s, e) => seen.Add("created " + e.Id);
            EventHandler<DockingPaneEventArgs> opened = (s, e) => seen.Add("opened " + e.Id);
            EventHandler<DockingPaneEventArgs> closed = (s, e) => seen.Add("closed " + e.Id);
            // The handlers are removed in finally because the manager outlives the test.
            _manager.PaneCreated += created;
            _manager.PaneOpened += opened;
            _manager.PaneClosed += closed;
            try
            {
                _manager.CreatePane(101, true, 1);
                _manager.SetPaneTitle(101, "Layers");
                // DockState is cast from 3, and GetDockPosition is expected to give back the same
                // number.
                _manager.DockPane(101, (DockState)3, 250, 300);
                Assert.Equal("Layers", _manager.GetPaneTitle(101));
                Assert.Equal(3, (int)_manager.GetDockPosition(101));
                Assert.Equal(250, _manager.GetDockSizeCX(101));
                Assert.Equal(300, _manager.GetDockSizeCY(101));
                Assert.False(_manager.IsPaneFloating(101));

                _manager.FloatPane(101, 10, 20, 110, 220);
                Assert.True(_manager.IsPaneFloating(101));

                _manager.ClosePane(101);
                // Closing twice is expected to raise PaneClosed only once; seen holds a single
                // "closed 101".
                _manager.ClosePane(101);
                Assert.True(_manager.IsPaneClosed(101));
                _manager.ActivatePane(101);
                Assert.False(_manager.IsPaneClosed(101));
                Assert.True(_manager.IsPaneActive(101));

                // Hiding is expected to unpin and deactivate the pane, and docking it again pins
                // it.
                _manager.HidePane(101);
                Assert.False(_manager.IsPanePinned(101));
                Assert.False(_manager.IsPaneActive(101));
                _manager.DockPane(101, DockState.Left, 200, 200);
                Assert.True(_manager.IsPanePinned(101));

                // Only create, close and reopen raise these events; docking, floating and hiding
                // raise none.
                Assert.Equal(new[] { "created 101", "closed 101", "opened 101" }, seen);
                Assert.Throws<ArgumentException>(() => _manager.CreatePane(101, true, 1));
                // Querying an unknown id throws ArgumentException, while IsPaneInitialized just
                // returns false.
                Assert.Throws<ArgumentException>(() => _manager.IsPaneClosed(199));
                Assert.False(_manager.IsPaneInitialized(199));
            }
            finally
            {
                _manager.PaneCreated -= created;
                _manager.PaneOpened -= opened;
                _manager.PaneClosed -= closed;
            }
        }

        [Fact]
        public void SavedStatesComeBackOnLoadAndToPanesCreatedLater()
        {
            string path = Path.GetTempFileName();
            try
            {
                _manager.CreatePane(201, true, 1);
                _manager.DockPane(201, DockState.Bottom, 120, 80);
                _manager.ClosePane(201);
                // Pane 202 differs from 201 in its second and third creation arguments. The test
                // expects 202 to be left out of the saved file.
                _manager.CreatePane(202, false, 5);
                _manager.SaveState(path);

                // These changes come after the save, so LoadState is expected to undo them, back
                // to Bottom, 120 by 80, closed.
                _manager.DockPane(201, DockState.Top, 10, 10);
                _manager.ActivatePane(201);
                _manager.LoadState(path);
                Assert.Equal(DockState.Bottom, _manager.GetDockPosition(201));
                Assert.Equal(120, _manager.GetDockSizeCX(201));
                Assert.Equal(80, _manager.GetDockSizeCY(201));
                Assert.True(_manager.IsPaneClosed(201));
                Assert.DoesNotContain("\"202\"", File.ReadAllText(path));

                // A pane the host has not registered yet takes its state when it is created.
                File.WriteAllText(path, "<DockingPanes><Pane Id=\"203\" State=\"Float\" CX=\"1\" CY=\"2\" Left=\"5\" Top=\"6\""
                    + " Right=\"305\" Bottom=\"406\" Pinned=\"false\" Closed=\"false\" /></DockingPanes>");
                // Loading a state for the unknown id 203 is not expected to create the pane.
                _manager.LoadState(path);
                Assert.False(_manager.IsPaneInitialized(203));
                // Creation is expected to apply the stored state: floating, unpinned, with CY 2.
                _manager.CreatePane(203, true, 1);
                Assert.True(_manager.IsPaneFloating(203));
                Assert.False(_manager.IsPanePinned(203));
                Assert.Equal(2, _manager.GetDockSizeCY(203));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void PaneVisibilityPreferencesFollowTheTableListPane()
        {
            // Pane 29 drives ProPrefs.TableControl.IsTLVisible: creating sets it true, closing
            // sets it false, activating sets it true again.
            ProPrefs.TableControl.IsTLVisible = false;
            _manager.CreatePane(29, true, 1);
            Assert.True(ProPrefs.TableControl.IsTLVisible);
            _manager.ClosePane(29);
            Assert.False(ProPrefs.TableControl.IsTLVisible);
            _manager.ActivatePane(29);
            Assert.True(ProPrefs.TableControl.IsTLVisible);
            // The pane is destroyed at the end so the shared manager keeps no pane 29.
            _manager.DestroyPane(29);
        }

        [Fact]
        public void UnloadingADomainDestroysOnlyItsPanes()
        {
            // The third CreatePane argument is the owning domain. Unloading domain 7 is expected
            // to destroy 301 and 302 and keep 303, which belongs to domain 8.
            _manager.CreatePane(301, false, 7);
            _manager.CreatePane(302, false, 7);
            _manager.CreatePane(303, false, 8);

            _manager.OnAppdomainUnload(7);

            Assert.False(_manager.IsPaneInitialized(301));
            Assert.False(_manager.IsPaneInitialized(302));
            Assert.True(_manager.IsPaneInitialized(303));
        }

        [Fact]
        public void UniqueIdsSkipIdsInUse()
        {
            int first = _manager.GetUniqueId();
            // The test expects GetUniqueId to skip both the id it has already handed out and any
            // id now taken by a created pane.
            _manager.CreatePane(first + 1, false, 9);

            int second = _manager.GetUniqueId();

            Assert.NotEqual(first, second);
            Assert.NotEqual(first + 1, second);
        }

        [Fact]
        public void AFloatingPaneClosesWhileTheMainWindowIsMinimized()
        {
            // Module1's statics stand for a nonzero frame handle and a minimized frame.
            Module1.s_hFrameWnd = 0x1234;
            Module1.s_frameIconic = true;
            try
            {
                _manager.CreatePane(401, true, 1);
                _manager.FloatPane(401, 0, 0, 100, 100);
                _manager.CreatePane(402, true, 1);

                // Only the floating pane 401 is expected to close. The docked 402 stays open, and
                // the unknown id 499 is ignored without throwing.
                _manager.CloseFloatingPaneIfMinimized(401);
                _manager.CloseFloatingPaneIfMinimized(402);
                _manager.CloseFloatingPaneIfMinimized(499);

                Assert.True(_manager.IsPaneClosed(401));
                Assert.False(_manager.IsPaneClosed(402));
            }
            finally
            {
                // Only the minimized flag is set back; s_hFrameWnd stays set.
                Module1.s_frameIconic = false;
            }
        }
    }
}
