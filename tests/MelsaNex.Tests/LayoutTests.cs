/*
 * Tests the layout window's model and helpers: LayoutDocument's z-order, selection and undo,
 * LayoutProvider reading frames from host structs and writing workspace statements, the context
 * menu's commands and the menu states they set, coordinate system translation, the GML writer for
 * collections, and drawing adornments into a frame's image. The host structs are built in
 * unmanaged memory by the helpers below, and their addresses are handed over as integers, which is
 * why the class is unsafe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using miWFSClient;
using TeltaTro.Csys;
using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.Controls.Layout;
using TeltaTro.MelsaNex.Interop;
using Xunit;

namespace MelsaNex.Tests
{
    /// <summary>
    /// The layout window's parts that run without WPF (its controller, view and frame controls
    /// can't load under Mono): its frames in z-order and undo, the frames read from the host's
    /// specs, the workspace statements, the context menu's commands, and Module1.2's coordinate
    /// system translation and GML writer.
    /// </summary>
    public unsafe class LayoutTests
    {
        /// <summary>
        /// Makes a window frame at the given z-order; window is the window handle, and 0 leaves the
        /// frame without a window.
        /// </summary>
        private static LayoutItem Frame(int zIndex, int window = 0)
        {
            return new LayoutItem { Type = LayoutItemType.Window, ZIndex = zIndex, Window = new IntPtr(window) };
        }

        /// <summary>
        /// Copies value into memory from AllocBelow4GB and returns the pointer; the address has to
        /// fit in 32 bits, since callers cast it to int or uint for the host's structs.
        /// </summary>
        private static T* HostMemory<T>(T value) where T : unmanaged
        {
            T* memory = (T*)DataGridHost.AllocBelow4GB(sizeof(T));
            *memory = value;
            return memory;
        }

        private static sbyte* HostText(string text)
        {
            // Module1.HostString makes the host-side copy of the text that a spec struct points
            // to.
            return (sbyte*)Module1.HostString(text);
        }

        [Fact]
        public void FramesStackByZOrderAndMoveToTheFrontOrBack()
        {
            LayoutDocument document = new LayoutDocument();
            LayoutItem back = Frame(0, 7), top = Frame(2), middle = Frame(1, 7), second = Frame(0);

            // Add returns the index the frame takes: it goes after every frame with a lower or
            // equal ZIndex, so middle (1) lands before top (2) and second (0) after back (0), at
            // index 1 each time.
            Assert.Equal(0, document.Add(back));
            Assert.Equal(1, document.Add(top));
            Assert.Equal(1, document.Add(middle));
            Assert.Equal(1, document.Add(second));
            Assert.Equal(new[] { back, second, middle, top }, document.Items);
            // Both back and middle show window 7; the expected match is middle, the higher of the
            // two in z-order.
            Assert.Same(middle, document.FindByWindow(new IntPtr(7)));
            Assert.Null(document.Item(4));

            // BringToFront gives the frame one more than the top ZIndex (2 + 1 = 3) and moves it
            // last; SendToBack gives one less than the lowest (0 - 1 = -1) and moves it first.
            Assert.Equal(3, document.BringToFront(back));
            Assert.Equal(3, back.ZIndex);
            Assert.Equal(0, document.SendToBack(top));
            Assert.Equal(-1, top.ZIndex);
            Assert.Equal(new[] { top, second, middle, back }, document.Items);

            // SelectLast(2) marks the last two items in z-order as selected and all the others as
            // not.
            document.SelectLast(2);
            Assert.Equal(new[] { false, false, true, true }, document.Items.Select(i => i.IsSelected));
        }

        [Fact]
        public void UndoGoesBackToTheFramesAsTheyWereKept()
        {
            LayoutDocument document = new LayoutDocument();
            LayoutItem first = Frame(0), second = Frame(0);
            first.X = 1;
            document.Add(first);
            document.Add(second);

            // SaveState keeps copies of the frames: first.X is changed to 3 after it, yet Undo
            // brings back 1 along with the removed frame.
            document.SaveState();
            document.Remove(second);
            first.X = 3;

            Assert.True(document.Undo());
            Assert.Equal(2, document.Items.Count);
            Assert.Equal(1, document.Items[0].X);
            // Only one state was kept, so a second Undo has nothing to go back to and returns
            // false.
            Assert.False(document.Undo());
        }

        [Fact]
        public void FramesAreReadFromTheHostsSpecs()
        {
            LayoutProvider provider = new LayoutProvider();
            // Shape 4 is read as a line, and a line gets no FillColor even though its brush has
            // pattern 2.
            LayoutShapeFrameSpec line = new LayoutShapeFrameSpec { shape = 4, x = 1, y = 2, width = 3, height = 0.5 };
            line.pen = new s_cpen { penwidth = 2, pattern = 2, color = 0xff };
            line.brush = new XBRUSH { pattern = 2, forecolor = 0xff00 };
            LayoutItem item = provider.ReadShapeFrame((UIntPtr)HostMemory(line));
            Assert.Equal(LayoutShapeKind.Line, item.Shape);
            Assert.Equal(new[] { 1, 2, 3, 0.5 }, new[] { item.X, item.Y, item.Width, item.Height });
            Assert.Equal(0xffu, item.BorderColor);
            Assert.Null(item.FillColor);

            LayoutShapeFrameSpec rectangle = line;
            rectangle.shape = 1;
            // Pen pattern 1 leaves BorderColor null, while brush pattern 2 now gives a FillColor
            // because the shape is a rectangle (1).
            rectangle.pen.pattern = 1;
            item = provider.ReadShapeFrame((UIntPtr)HostMemory(rectangle));
            Assert.Null(item.BorderColor);
            Assert.Equal(0xff00u, item.FillColor);

            LayoutTextFrameSpec text = new LayoutTextFrameSpec { x = 1, angle = 90, text = HostText("Title") };
            text.font.itsPointsHigh = 14;
            item = provider.ReadTextFrame((UIntPtr)HostMemory(text));
            Assert.Equal(LayoutItemType.Text, item.Type);
            Assert.Equal("Title", item.Text);
            Assert.Equal(14, item.Font.itsPointsHigh);
            Assert.Equal(90, item.Angle);

            LayoutImageFrameSpec image = new LayoutImageFrameSpec { width = 2, path = HostText("/data/logo.png"), bFlippedX = 1 };
            // The image reader takes the spec's address as a uint rather than a UIntPtr like the
            // other two readers; bFlippedX = 1 sets FlipX.
            item = provider.ReadImageFrame((uint)HostMemory(image));
            Assert.Equal("/data/logo.png", item.ImagePath);
            Assert.True(item.FlipX);
            Assert.False(item.IsEmpty);
        }

        [Fact]
        public void WorkspaceStatementsMakeTheLayoutAgain()
        {
            // The map is opened on the host so that From Window can name it by the id
            // MapBasicWindowIDFromWindow gives.
            int map = LayerControlHost.OpenMap("Layout map");
            LayoutDocument document = new LayoutDocument();
            LayoutItem mapFrame = Frame(0, map);
            mapFrame.X = 0.5;
            mapFrame.Y = 1;
            mapFrame.Width = 4;
            mapFrame.Height = 3.25;
            mapFrame.Name = "Map";
            mapFrame.BorderColor = 0xff0000;
            mapFrame.BorderWidth = 2;
            document.Add(mapFrame);
            LayoutItem text = new LayoutItem { Type = LayoutItemType.Text, Text = "The \"Roads\"", Angle = 45, ZIndex = 1 };
            text.Font.itsPointsHigh = 12;
            text.Font.b1s.bits = 1;
            document.Add(text);
            document.Add(new LayoutItem { Type = LayoutItemType.Window, ZIndex = 2, Width = 1, Height = 1 });
            document.Add(new LayoutItem { Type = LayoutItemType.Legend, ZIndex = 3, LegendDesignerWin = map, LegendFrameId = 0, Width = 2, Height = 1 });
            LayoutItem title = new LayoutItem { Type = LayoutItemType.Legend, ZIndex = 4, LegendDesignerWin = map, Text = "Roads", Y = 0.5 };
            title.Font.itsPointsHigh = 14;
            document.Add(title);
            document.Add(new LayoutItem { Type = LayoutItemType.Legend, ZIndex = 5, LegendDesignerWin = map, Text = "Survey 2020" });

            // Statements come one per line in z-order after the Layout Designer and page setup
            // lines; a frame's corners are (X, Y) and (X + Width, Y + Height), so the map frame
            // spans (0.5, 1) to (4.5, 4.25).
            string[] lines = new LayoutProvider().GetWorText(document, 0x01000000).Split('\n');

            Assert.Equal("Layout Designer Max", lines[0]);
            Assert.Equal("Set Window FrontWindow() Page Size (8.5, 11) Margins (0, 0, 0, 0) Units \"in\"", lines[1]);
            Assert.Equal(string.Format("Create Frame Into Window FrontWindow() (0.5, 1) (4.5, 4.25) From Window {0} Pen (2, 2, 255) Brush (1, 0, 16777215) Title \"Map\"",
                InteropUtility.MapBasicWindowIDFromWindow(map)), lines[2]);
            // Quotes in text are doubled, the font style comes from b1s.bits, and Angle is written
            // only when non-zero, as the title and Survey lines show.
            Assert.Equal("Create Text Into Window FrontWindow() \"The \"\"Roads\"\"\" (0, 0) (0, 0) Font (\"\", 1, 12, 0) Pen (1, 1, 0) Brush (1, 0, 16777215) Angle 45", lines[3]);
            // A window frame with handle 0 writes no From Window clause.
            Assert.Equal("Create Frame Into Window FrontWindow() (0, 0) (1, 1) Pen (1, 1, 0) Brush (1, 0, 16777215)", lines[4]);
            // A legend item without text becomes a frame From Window with its Legend Frame number;
            // legend items with text become Create Text statements.
            Assert.Equal(string.Format("Create Frame Into Window FrontWindow() (0, 0) (2, 1) From Window {0} Legend Frame 0 Pen (1, 1, 0) Brush (1, 0, 16777215)",
                InteropUtility.MapBasicWindowIDFromWindow(map)), lines[5]);
            Assert.Equal("Create Text Into Window FrontWindow() \"Roads\" (0, 0.5) (0, 0.5) Font (\"\", 0, 14, 0) Pen (1, 1, 0) Brush (1, 0, 16777215)", lines[6]);
            Assert.Equal("Create Text Into Window FrontWindow() \"Survey 2020\" (0, 0) (0, 0) Font (\"\", 0, 0, 0) Pen (1, 1, 0) Brush (1, 0, 16777215)", lines[7]);
        }

        /// <summary>
        /// A frame without fill goes to the style pickers as the hollow pattern, and comes back
        /// without fill; a border keeps its colour both ways.
        /// </summary>
        [Fact]
        public void FramesWithoutFillGoToThePickersHollowAndComeBackWithout()
        {
            // No fill (null) becomes brush pattern 1 and the border colour 0xff gives pattern 2
            // for Border and Pen; reading back, PatternColor gives null for pattern 1 and the
            // colour for pattern 2.
            TOOL_SETTINGS tools = LayoutFramePropertiesController.ToToolSettings(null, 0xff, 2);

            Assert.Equal(new[] { 1, 2, 2 }, new[] { tools.Brush.pattern, tools.Border.pattern, tools.Pen.pattern });
            Assert.Null(LayoutFramePropertiesController.PatternColor(tools.Brush.pattern, tools.Brush.forecolor));
            Assert.Equal(0xffu, LayoutFramePropertiesController.PatternColor(tools.Pen.pattern, tools.Pen.color));
        }

        [Fact]
        public void ContextMenuCommandsActOnlyOnFramesOfTheirKind()
        {
            List<string> done = new List<string>();
            LayoutCommands commands = new LayoutCommands(() => done.Add("page setup"), () => done.Add("fit"), i => done.Add("toggle"),
                i => done.Add("front"), i => done.Add("back"), i => done.Add("properties"), i => done.Add("text style"),
                i => done.Add("add legends"), i => done.Add("refresh legends"), i => done.Add("thematic"));
            LayoutItem mapFrame = Frame(0, LayerControlHost.OpenMap("Menu map"));
            LayoutItem text = new LayoutItem { Type = LayoutItemType.Text };

            commands.PageSetupCommand.Execute(null);
            // TextStyleCommand does nothing for a map frame and runs for a text frame,
            // AddLegendsCommand is the other way round, and BringToFrontCommand with no target
            // does nothing.
            commands.TextStyleCommand.Execute(mapFrame);
            commands.TextStyleCommand.Execute(text);
            commands.AddLegendsCommand.Execute(text);
            commands.AddLegendsCommand.Execute(mapFrame);
            commands.BringToFrontCommand.Execute(null);
            Assert.Equal(new[] { "page setup", "text style", "add legends" }, done);

            try
            {
                // UpdateMenuState enables or disables the host's menu items in
                // Module1.s_menuEnabled by the kind of ContextMenuTarget, null included.
                commands.ContextMenuTarget = text;
                commands.UpdateMenuState();
                Assert.True(Module1.s_menuEnabled[2909]);
                Assert.True(Module1.s_menuEnabled[2906]);
                Assert.False(Module1.s_menuEnabled[2905]);
                Assert.False(Module1.s_menuEnabled[2912]);
                commands.ContextMenuTarget = null;
                commands.UpdateMenuState();
                Assert.True(Module1.s_menuEnabled[2903]);
                Assert.False(Module1.s_menuEnabled[2908]);
            }
            finally
            {
                // The host's menu states are shared with the table list's tests.
                for (int id = 2903; id <= 2912; id++)
                {
                    Module1.s_menuEnabled.Remove(id);
                }
            }
        }

        [Fact]
        public void CoordinateSystemsTranslateBetweenEpsgAndTheHostsClauses()
        {
            // EPSG code 4326 maps to the Earth Projection 1, 104 clause; with an empty source type
            // the urn:ogc:def:crs form is recognised by itself.
            Assert.Equal("CoordSys Earth Projection 1, 104", CSysTranslation.TranslateCoordSys("EPSG", "4326", "CoordSys"));
            Assert.Equal("CoordSys Earth Projection 1, 104", CSysTranslation.TranslateCoordSys("", "urn:ogc:def:crs:EPSG::4326", "CoordSys"));
            // The CoordSys clause is matched without regard to case or doubled spaces and gives
            // 3857.
            Assert.Equal("3857", CSysTranslation.TranslateCoordSys("CoordSys", "coordsys  earth projection 10, 157, \"m\", 0", "EPSG"));
            // An unknown code, a non-Earth system or a code that isn't a number give null rather
            // than throwing.
            Assert.Null(CSysTranslation.TranslateCoordSys("EPSG", "2000", "CoordSys"));
            Assert.Null(CSysTranslation.TranslateCoordSys("CoordSys", "CoordSys NonEarth", "EPSG"));
            Assert.Null(CSysTranslation.TranslateCoordSys("EPSG", "none", "CoordSys"));
        }

        private static polygon Ring(params int[] xy)
        {
            // Coordinates are scaled by 1,000,000 into the integer LPNT points; the GML asserts
            // expect them divided back, so 5 is written as 5.
            LPNT* points = (LPNT*)DataGridHost.AllocBelow4GB(xy.Length / 2 * sizeof(LPNT));
            for (int i = 0; i < xy.Length / 2; i++)
            {
                points[i].x = xy[2 * i] * 1000000;
                points[i].y = xy[2 * i + 1] * 1000000;
            }
            return new polygon { npnt = xy.Length / 2, pnt = points };
        }

        private static OBJECT* Parts(params polygon[] parts)
        {
            polygon* array = (polygon*)DataGridHost.AllocBelow4GB(parts.Length * sizeof(polygon));
            for (int i = 0; i < parts.Length; i++)
            {
                array[i] = parts[i];
            }
            // polygons takes the array's address as an int, which is why the array comes from
            // AllocBelow4GB.
            return HostMemory(new OBJECT { npolygons = parts.Length, polygons = (int)array });
        }

        /// <summary>
        /// A collection of a multipoint, a two-part polyline and a region (an outer ring with a hole,
        /// and an island), written y before x: its parts in 32-bit slots, the region's holes inside
        /// their polygons.
        /// </summary>
        [Fact]
        public void CollectionsWriteTheirPartsAndRegionHolesInsideTheirPolygons()
        {
            OBJECT* collection = HostMemory(new OBJECT
            {
                mpoint_o = (int)Parts(Ring(1, 2, 3, 4)),
                pline_o = (int)Parts(Ring(0, 0, 5, 1), Ring(6, 6, 7, 8)),
                region_o = (int)Parts(Ring(0, 0, 10, 0, 10, 10, 0, 0), Ring(2, 2, 4, 2, 4, 4, 2, 2), Ring(20, 20, 21, 20, 21, 21, 20, 20))
            });
            // m_bSwapAxesOut = 1 writes y before x, so the point (1, 2) comes out as "2,1".
            Gml2Writer* writer = HostMemory(new Gml2Writer { m_szsrsName = Module1.HostString("EPSG:4326"), m_bSwapAxesOut = 1 });
            XmlDocument xml = new XmlDocument();
            XmlElement root = xml.CreateElement("gml", "MultiGeometry", "http://www.opengis.net/gml");
            xml.AppendChild(root);

            Assert.True(Module1.WriteGmlCollection(writer, collection, xml, root));

            XmlNamespaceManager ns = new XmlNamespaceManager(xml.NameTable);
            ns.AddNamespace("gml", "http://www.opengis.net/gml");
            Func<string, string> coordinates = path => string.Join("|", root.SelectNodes("gml:geometryMember/" + path + "/gml:coordinates", ns).Cast<XmlNode>().Select(node => node.InnerText));
            Assert.Equal("EPSG:4326", root.GetAttribute("srsName"));
            Assert.Equal("2,1|4,3", coordinates("gml:MultiPoint/gml:pointMember/gml:Point"));
            Assert.Equal("0,0 1,5|6,6 8,7", coordinates("gml:MultiLineString/gml:lineStringMember/gml:LineString"));
            XmlNodeList polygons = root.SelectNodes("gml:geometryMember/gml:MultiPolygon/gml:polygonMember/gml:Polygon", ns);
            // The ring from 2 to 4 lies inside the first ring from 0 to 10 and becomes its
            // innerBoundaryIs; the ring at 20 to 21 lies outside it and becomes a second polygon
            // without holes.
            Assert.Equal(2, polygons.Count);
            Assert.Equal("2,2 2,4 4,4 2,2", polygons[0].SelectSingleNode("gml:innerBoundaryIs/gml:LinearRing/gml:coordinates", ns).InnerText);
            Assert.Null(polygons[1].SelectSingleNode("gml:innerBoundaryIs", ns));
            Assert.Equal("20,20 20,21 21,21 20,20", polygons[1].SelectSingleNode("gml:outerBoundaryIs/gml:LinearRing/gml:coordinates", ns).InnerText);
        }

        /// <summary>
        /// Adornments made in a map are drawn with the inactive image of its layout frame.
        /// </summary>
        [Fact]
        public void AdornmentsMadeInAMapAreDrawnWithItsFramesImage()
        {
            int map = LayerControlHost.OpenMap("Adorned map");
            // Two adornments are made in the map, so two "adornment ... into" lines naming that
            // map are expected in s_drawn.
            Module1.ShowCreateAdornmentDialog(map, 1);
            Module1.ShowCreateAdornmentDialog(map, 2);

            Assert.True(Module1.DrawInactiveImageAdornments(HostMemory(new InactiveImage { wind = map, isSeamless = 1 }), LayerControlHost.ViewDoc(map)));
            Assert.Equal(2, Module1.s_drawn.Count(line => line.StartsWith("adornment ") && line.EndsWith(" into " + map)));
        }
    }
}
