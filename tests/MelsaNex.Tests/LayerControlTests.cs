/*
 * Exercises the layer control's model against maps built through LayerControlHost. A map is opened
 * and filled, LcModelOps reads it into an LcViewInfo, and the test edits the model's definitions.
 * ApplyChanges, UpdateMaps or a controller's preview then turns those edits into commands, whose
 * text is checked in DataGridHost.Commands. Style pickers are answered through LayerControlHost's
 * StylePicker fields, which are set before each picker call. Each test clears
 * DataGridHost.Commands just before the step under test, so only that step's commands are
 * compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Interop;
using Xunit;

namespace MelsaNex.Tests
{
    /// <summary>
    /// The layer control's parts that run without WPF (its model, the commands it sends, the
    /// style pickers and the layer properties' preview), over the host stand-in's maps.
    /// </summary>
    public unsafe class LayerControlTests
    {
        /// <summary>
        /// Reads every map into a fresh view info and also hands back the definition for win. Reset
        /// runs before the lookup, and the first test expects the result not to be dirty. The map
        /// comes back null for a window the view info leaves out, such as a hidden one.
        /// </summary>
        private static LcViewInfo Read(int win, out MapDefinition map)
        {
            LcViewInfo viewInfo = new LcViewInfo();
            LcModelOps.GetLcViewInfo(viewInfo, false);
            viewInfo.Reset();
            map = LcModelOps.GetMapDefinition(viewInfo, win);
            return viewInfo;
        }

        /// <summary>
        /// A map with the group "Base" (holding Roads, with a style override) above a theme of
        /// States and States itself.
        /// </summary>
        private static int OpenMap(out VIEWLAYER* roads)
        {
            uint hRoads = LayerControlHost.OpenTable("Roads").Handle;
            uint hStates = LayerControlHost.OpenTable("States").Handle;
            int win = LayerControlHost.OpenMap("Roads and States");
            LayerList* group = LayerControlHost.AddGroup(win, null, "Base");
            roads = LayerControlHost.AddLayer(win, group, hRoads);
            // The override covers zoom 0 to 10; later tests expect it as DisplayMaxZoom 10 and as
            // Zoom (0,10) in the commands.
            LayerControlHost.AddOverride(roads, false, 0, 10);
            VIEWLAYER* theme = LayerControlHost.AddLayer(win, null, hStates);
            theme->FiltType = 1;
            theme->themeType = (short)ThemeType.Ranged;
            theme->StatisticsComputed = 1 << 11;
            // A second, plain layer of the same table, so the map lists Cosmetic, Base, Roads, the
            // theme and States, numbered 0, group 1, 1, 2 and 3.
            LayerControlHost.AddLayer(win, null, hStates);
            return win;
        }

        [Fact]
        public void LayerListIsReadFromTheHostsMapWithGroupsThemesAndOverrides()
        {
            VIEWLAYER* roads;
            int win = OpenMap(out roads);
            int hidden = LayerControlHost.OpenMap("Hidden");
            // Marking the window hidden makes GetMapDefinition return null for it, as the first
            // assertion checks.
            LayerControlHost.Info(hidden)->flags = (int)WIN_INFO_FLAGS.WIN_INFO_HIDDEN;

            MapDefinition map;
            LcViewInfo viewInfo = Read(win, out map);

            Assert.Null(LcModelOps.GetMapDefinition(viewInfo, hidden));
            Assert.Equal("Roads and States", map.Title.Value);
            // The cosmetic layer, named with the window number, comes first; the group's entry has
            // an empty table name.
            Assert.Equal(new[] { "Cosmetic" + win, "", "Roads", "States", "States" }, map.Layers.Select(l => l.TableName.Value).ToArray());
            Assert.Equal(new[] { LayerType.Teltatro, LayerType.Group, LayerType.Teltatro, LayerType.Theme, LayerType.Teltatro }, map.Layers.Select(l => l.Type).ToArray());
            // Groups are numbered apart from layers: Base is group 1, Roads is layer 1 and the
            // cosmetic layer is 0.
            Assert.Equal(new[] { 0, 1, 1, 2, 3 }, map.Layers.Select(l => l.Id).ToArray());
            Assert.Equal(new[] { 0, 0, 1, 0, 0 }, map.Layers.Select(l => l.ParentGroup).ToArray());
            Assert.Equal("Base", map.Layers[1].Title.Value);
            Assert.True(map.Layers[3].ThemeDefinition.IsModified.Value);
            LayerDefinition styleOverride = map.Layers[2].StyleOverrides[0];
            Assert.Equal(new[] { 1, 1 }, new[] { styleOverride.Id, styleOverride.ParentLayer });
            Assert.Equal(10.0, styleOverride.DisplayProps.DisplayMaxZoom.Value);
            // With false as its last argument the ItemId addresses a style override, here override
            // 1 of layer 1.
            Assert.Same(styleOverride, LcModelOps.GetLayerDefinition(viewInfo, new ItemId(map.Id, 1, 1, false)));
            Assert.False(viewInfo.Dirty);
        }

        [Fact]
        public void AGroupsUpdateReachesTheGroupsInsideItDownToTheLastEntry()
        {
            int win = LayerControlHost.OpenMap("Nested");
            LayerList* outer = LayerControlHost.AddGroup(win, null, "Outer");
            LayerControlHost.AddGroup(win, outer, "Inner");
            MapDefinition map;
            Read(win, out map);

            // Hides Outer's first entry, Inner, directly in the host's list after the model was
            // read.
            outer->entries->visible = 0;
            // Updating group 1 must reach Inner, one level down, while Outer stays at the top and
            // Inner stays inside group 1.
            Module1.UpdateGroupLayerDefinitions(map, 1);

            Assert.Equal(new[] { 0, 1 }, map.Layers.Skip(1).Select(l => l.ParentGroup).ToArray());
            Assert.False(map.Layers[2].Visible.Value);
        }

        [Fact]
        public void ChangedSettingsReachTheMapInOneCommandAndLeaveTheModelClean()
        {
            VIEWLAYER* roads;
            int win = OpenMap(out roads);
            MapDefinition map;
            LcViewInfo viewInfo = Read(win, out map);
            int changes = 0;
            // Counts DirtyChanged raises; the edits and the apply together are expected to raise
            // it exactly once.
            viewInfo.DirtyChanged += (sender, e) => changes++;

            LayerDefinition layer = map.Layers[2];
            layer.FriendlyName.Value = "Highways";
            layer.DisplayProps.ShowNodes.Value = true;
            // Visibility_Mode 2 is expected to come out as Label Visibility Off.
            layer.LabelProps.Visibility_Mode.Value = 2;
            // Layers[4] is the plain States layer, so this appears as Layer 3 Display Off.
            map.Layers[4].Visible.Value = false;
            layer.StyleOverrides[0].DisplayProps.IsSetAlpha.Value = true;
            layer.StyleOverrides[0].DisplayProps.TranslucencyFactor.Value = 128;
            map.Layers[1].Title.Value = "Streets";
            DataGridHost.Commands.Clear();
            // Edits on a group, a layer, an override and another layer go out in one Set Map
            // Window command: the group clause first, then the layers in order, each with its
            // override after it.
            Assert.True(LcModelOps.ApplyChanges(viewInfo, false));

            int mb = InteropUtility.MapBasicWindowIDFromWindow(win);
            Assert.Equal(1, changes);
            Assert.Equal(new[]
            {
                " Set Map Window " + mb + " GroupLayer 1 Title \"Streets\" Layer 1 FriendlyName \"Highways\" Nodes On Label Visibility Off"
                    + " Layer 1 Style Override 1  Zoom (0,10) Units \"mi\"  Enable On  Alpha 128 Layer 3 Display Off"
            }, DataGridHost.Commands);
            Assert.False(viewInfo.Dirty);

            DataGridHost.Commands.Clear();
            // With the model clean, a second apply sends nothing.
            LcModelOps.ApplyChanges(viewInfo, false);
            Assert.Empty(DataGridHost.Commands);
        }

        [Fact]
        public void AddedTablesAreQueuedBeforeTheSettingsAndTakeTheTopLayerNumbers()
        {
            VIEWLAYER* roads;
            int win = OpenMap(out roads);
            // Rivers is open but not on the map, so CreateLayerDefinition can build a definition
            // for it.
            LayerControlHost.OpenTable("Rivers");
            MapDefinition map;
            LcViewInfo viewInfo = Read(win, out map);

            LayerDefinition rivers = LcModelOps.CreateLayerDefinition("Rivers", win);
            // A table that isn't open gives null.
            Assert.Null(LcModelOps.CreateLayerDefinition("NoSuchTable", win));
            // Index 1 is just below the cosmetic layer, which shifts the theme to Layers[4].
            map.Layers.Insert(1, rivers);
            // The add statement is queued on the map, not sent; ApplyChanges sends it and then
            // clears PendingMBStatements.
            map.PendingMBStatements += LcModelOps.GetMBForAdd(map, 0, true);
            map.Layers[4].DisplayProps.ShowCentroids.Value = true;
            DataGridHost.Commands.Clear();
            LcModelOps.ApplyChanges(viewInfo, false);

            int mb = InteropUtility.MapBasicWindowIDFromWindow(win);
            // Rivers takes layer 1 and each old layer moves up by one (Roads 1 to 2, theme 2 to 3,
            // States 3 to 4), while Base stays group 1.
            Assert.Equal(new[] { 1, 1, 2, 3, 4 }, new[] { rivers.Id, map.Layers[2].Id, map.Layers[3].Id, map.Layers[4].Id, map.Layers[5].Id });
            // The queued add goes out as its own command before the settings, and the theme's
            // change already uses its new number, 3.
            Assert.Equal(new[] { " Add Map Window " + mb + " Auto Layer Rivers", " Set Map Window " + mb + " Layer 3 Centroids On" }, DataGridHost.Commands);
            Assert.Null(map.PendingMBStatements);
        }

        [Fact]
        public void RemovalsTakeOverridesFirstThenLayersThenGroupsAndRenumberTheRest()
        {
            VIEWLAYER* roads;
            int win = OpenMap(out roads);
            MapDefinition map;
            LcViewInfo viewInfo = Read(win, out map);
            UIntPtr id = map.Id;
            // By the expected command, (id, 0, 1) stands for group 1, (id, 3, 0) for layer 3 and
            // (id, 1, 1, false) for override 1 of layer 1; the list order is not the output order.
            List<ItemId> items = new List<ItemId> { new ItemId(id, 0, 1), new ItemId(id, 3, 0), new ItemId(id, 1, 1, false) };

            // Only builds the removal text; the model is changed separately below.
            string command = LcModelOps.GetMBForRemove(win, items);

            int mb = InteropUtility.MapBasicWindowIDFromWindow(win);
            Assert.Equal(" Set Map Window " + mb + " Layer 1 Style Override Remove 1  Remove Map Window " + mb + " Layer 3 Interactive "
                + " Remove Map Window " + mb + " GroupLayer 1 Interactive ", command);
            // Removing the group at index 1 also drops Roads inside it, leaving three entries
            // renumbered 0, 1 and 2.
            LcModelOps.RemoveLayerDefinition(map, 1, true, true);
            Assert.Equal(new[] { LayerType.Teltatro, LayerType.Theme, LayerType.Teltatro }, map.Layers.Select(l => l.Type).ToArray());
            Assert.Equal(new[] { 0, 1, 2 }, map.Layers.Select(l => l.Id).ToArray());
        }

        [Fact]
        public void StylePickerChangesOnlyThePartsChosenInEveryStyleAndCancelChangesNothing()
        {
            VIEWLAYER* roads;
            int win = OpenMap(out roads);
            // Roads starts in Restored display mode; its change below goes out as Display Global
            // clauses.
            roads->displayMode = (short)DisplayMode.Restored;
            MapDefinition map;
            LcViewInfo viewInfo = Read(win, out map);
            ToolSettingsWrapperList styles = new ToolSettingsWrapperList();
            styles.Add(map.Layers[2].DisplayProps.ToolSettingsList[0]);
            styles.Add(map.Layers[4].DisplayProps.ToolSettingsList[0]);
            // Copies Roads' first style and changes both brush and pen, but only the brush is
            // reported as chosen.
            TOOL_SETTINGS chosen = *roads->styles;
            chosen.Brush.forecolor = 0xFF;
            chosen.Pen.color = 0xFF00;

            // An answer of 0 counts as cancel: the picker returns false and the host brush keeps
            // 0xFFFFFF.
            LayerControlHost.StylePickerAnswer = 0;
            LayerControlHost.StylePickerResult = chosen;
            LayerControlHost.StylePickerChangedTools = (uint)TOOL_NAME.TN_BRUSH;
            Assert.False(StyleInterop.ShowRegionPicker(styles, null));
            Assert.True(StyleInterop.UserCanceledStyleDialog());
            Assert.Equal(0xFFFFFFu, roads->styles->Brush.forecolor);

            LayerControlHost.StylePickerAnswer = 1;
            Assert.True(StyleInterop.ShowRegionPicker(styles, null));
            Assert.False(StyleInterop.UserCanceledStyleDialog());
            // With an answer of 1 the chosen brush is written into both host styles through their
            // handles.
            Assert.Equal(new[] { 0xFFu, 0xFFu }, new[] { roads->styles->Brush.forecolor, ((TOOL_SETTINGS*)styles[1].FHandle.ToPointer())->Brush.forecolor });
            // The pen keeps its old color because TN_BRUSH is the only changed tool.
            Assert.Equal(0u, roads->styles->Pen.color);
            Assert.True(map.Layers[2].Dirty);

            DataGridHost.Commands.Clear();
            LcModelOps.ApplyChanges(viewInfo, false);
            // Roads' brush shows as 255, that is 0xFF; the States layer is sent only as Display
            // Graphic.
            Assert.Equal(new[]
            {
                " Set Map Window " + InteropUtility.MapBasicWindowIDFromWindow(win) + " Layer 1 Display Global Global Line (1,2,0) Global Pen (1,2,0)"
                    + " Global Brush (2,255,-1) Global Symbol (35,0,12) Layer 3 Display Graphic"
            }, DataGridHost.Commands);
        }

        /// <summary>
        /// The modal layer control reads the front map only and sends its changes on OK.
        /// </summary>
        [Fact]
        public void ModalLayerControlSendsTheActiveMapsChangeInOneStatement()
        {
            // Opened first, so the map OpenMap builds lies in front of it; the modal control must
            // read that front one.
            LayerControlHost.OpenMap("Behind");
            VIEWLAYER* roads;
            int win = OpenMap(out roads);
            // Gives Roads two style passes in host memory, the second with pen width 3.
            TOOL_SETTINGS* passes = LayerControlHost.Alloc<TOOL_SETTINGS>(2);
            passes[0] = passes[1] = *roads->styles;
            passes[1].Pen.penwidth = 3;
            roads->styles = passes;
            roads->numStyles = 2;
            LcViewInfo viewInfo = new LcViewInfo();
            // Reads only the active map, so Maps holds a single entry.
            LcModelOps.GetLcViewInfoForActiveMap(viewInfo);
            viewInfo.Reset();

            viewInfo.Maps.Single().Layers[2].DisplayProps.Display_Mode.Value = DisplayMode.Restored;
            DataGridHost.Commands.Clear();
            LcModelOps.UpdateMaps(viewInfo);

            // The map definition's Id is the window number itself.
            Assert.Equal(win, (int)viewInfo.Maps[0].Id.ToPointer());
            // Every clause lists both passes; the second Line entry starts with the pen width 3,
            // and the brush entries show 16777215, which is 0xFFFFFF.
            Assert.Equal(new[]
            {
                " Set Map Window " + InteropUtility.MapBasicWindowIDFromWindow(win) + " Layer 1 Display Global Global Line (1,2,0), (3,2,0)"
                    + " Global Pen (1,2,0), (1,2,0) Global Brush (2,16777215,-1), (2,16777215,-1) Global Symbol (35,0,12), (35,0,12)"
            }, DataGridHost.Commands);
        }

        [Fact]
        public void LabelFontChosenInTheLayerPropertiesReachesTheMapOnPreviewOnly()
        {
            VIEWLAYER* roads;
            int win = OpenMap(out roads);
            MapDefinition map;
            LcViewInfo viewInfo = Read(win, out map);
            LayerDefinitionList layers = new LayerDefinitionList { map.Layers[2], map.Layers[4] };
            int raised = 0;
            LcDisplayPropsController controller = new LcDisplayPropsController(layers, false);
            // The handler applies the model's changes, so the host changes only when the
            // controller raises this event.
            controller.DisplayPropsDirtyChanged += (sender, e) =>
            {
                raised++;
                LcModelOps.ApplyChanges(viewInfo, false);
            };
            // Starts from Roads' label font, which the host holds at 9 points high, and asks for
            // 14.
            TOOL_SETTINGS chosen = *((LABELDEF*)roads->LabelDef)->font;
            chosen.__FONT.itsPointsHigh = 14;
            LayerControlHost.StylePickerAnswer = 1;
            LayerControlHost.StylePickerResult = chosen;
            LayerControlHost.StylePickerChangedTools = (uint)TOOL_NAME.TN_FONT;

            Assert.True(controller.LabelStylePicker(1));
            Assert.Equal(14, controller.GetCurrentLabelFontSize());
            // Choosing the font updates the controller but leaves the host font at 9 until
            // preview.
            Assert.Equal(9, ((LABELDEF*)roads->LabelDef)->font->__FONT.itsPointsHigh);
            DataGridHost.Commands.Clear();
            // Preview raises the event once, which applies the font to both layers in one command.
            controller.PreviewChanges();

            int mb = InteropUtility.MapBasicWindowIDFromWindow(win);
            Assert.Equal(1, raised);
            Assert.Equal(14, ((LABELDEF*)roads->LabelDef)->font->__FONT.itsPointsHigh);
            Assert.Equal(new[] { " Set Map Window " + mb + " Layer 1 Label Font (\"Arial\",0,14,0) Layer 3 Label Font (\"Arial\",0,14,0)" }, DataGridHost.Commands);
            // A second preview with nothing new raises nothing.
            controller.PreviewChanges();
            Assert.Equal(1, raised);
        }

        /// <summary>
        /// The layer properties' style button: both region layers take the chosen fill as their
        /// style override, sent on preview.
        /// </summary>
        [Fact]
        public void RegionStyleChosenInTheLayerPropertiesBecomesTheStyleOverrideOfEachRegionLayer()
        {
            uint hRivers = LayerControlHost.OpenTable("Rivers").Handle;
            uint hLakes = LayerControlHost.OpenTable("Lakes").Handle;
            int win = LayerControlHost.OpenMap("Water");
            VIEWLAYER* rivers = LayerControlHost.AddLayer(win, null, hRivers);
            LayerControlHost.AddLayer(win, null, hLakes);
            // Rivers gets 3 areas and Lakes 1; both are then expected to take the chosen fill.
            Module1.GraphicBaseTable(hRivers)->layer.numArea = 3;
            Module1.GraphicBaseTable(hLakes)->layer.numArea = 1;
            MapDefinition map;
            LcViewInfo viewInfo = Read(win, out map);
            LcDisplayPropsController controller = new LcDisplayPropsController(new LayerDefinitionList { map.Layers[1], map.Layers[2] }, false);
            controller.DisplayPropsDirtyChanged += (sender, e) => LcModelOps.ApplyChanges(viewInfo, false);
            TOOL_SETTINGS chosen = *rivers->styles;
            chosen.Brush.forecolor = 0xFF;
            LayerControlHost.StylePickerAnswer = 1;
            LayerControlHost.StylePickerResult = chosen;
            LayerControlHost.StylePickerChangedTools = (uint)TOOL_NAME.TN_BRUSH;

            // Picking at index 0 applies the brush to both layers in the controller's list.
            Assert.True(controller.DisplayStylePicker(0));
            DataGridHost.Commands.Clear();
            controller.PreviewChanges();

            int mb = InteropUtility.MapBasicWindowIDFromWindow(win);
            string styleOverride = " Display Global Global Line (1,2,0) Global Pen (1,2,0) Global Brush (2,255,-1) Global Symbol (35,0,12)";
            // Each layer gets the same Display Global clause list, with brush 255.
            Assert.Equal(new[] { " Set Map Window " + mb + " Layer 1" + styleOverride + " Layer 2" + styleOverride }, DataGridHost.Commands);
            // Both layers end in Restored display mode.
            Assert.Equal(new[] { DisplayMode.Restored, DisplayMode.Restored }, map.Layers.Skip(1).Select(l => l.DisplayProps.Display_Mode.Value).ToArray());
        }
    }
}
