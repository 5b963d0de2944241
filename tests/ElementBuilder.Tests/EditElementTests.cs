/*
 * Tests for the EditElement tool on a MapHost, in pixels where map y = 300 − pixel y. An element
 * is placed or drawn, the tool picks it by a click or a dragged box, and the test then drives
 * mouse, keys, toolbar colour items or context-menu items. The checks cover selection, the toolbar
 * colours, moves, vertex and corner edits, deletion, zoom, draw order and symbol edits. Shapes
 * builds geometries from pixels and renders geometries, bounds, extents and element order as short
 * strings so that expected values can be written inline. The toolbar colours are shared statics:
 * the constructor-time fields save them and Dispose restores them after every test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using IXVOTEC.MSRP.BaseCommandAndTool;
using IXVOTEC.MSRP.ElementBuilder;
using IXVOTEC.MSRP.ElementColorSymbol;
using IXVOTEC.MSRP.MapLayerManagerLib;
using Xunit;

namespace ElementBuilder.Tests
{
    public class EditElementTests : IDisposable
    {
        // The toolbar colours are statics: kept here and put back after each test.
        private readonly IColor[] m_Colors = { ElementToolBarDef.MarkerColor, ElementToolBarDef.LineColor, ElementToolBarDef.FillColor };
        /// <summary>
        /// Saved in the same marker, line, fill order as Items, so Dispose can restore them by
        /// index.
        /// </summary>
        private readonly Color[] m_Items = Items.Select(i => i.SelectedColor).ToArray();

        /// <summary>
        /// A new array on each call, in the order marker, line, fill. That order matches m_Colors
        /// and m_Items.
        /// </summary>
        private static ColorToolStripButton[] Items
        {
            get { return new[] { ElementToolBarDef.MarkerToolStripItem, ElementToolBarDef.LineToolStripItem, ElementToolBarDef.FillToolStripItem }; }
        }

        /// <summary>
        /// xUnit creates a fresh instance for each test and calls Dispose after it, so each test
        /// ends with the colours it started with.
        /// </summary>
        public void Dispose()
        {
            ElementToolBarDef.MarkerColor = m_Colors[0];
            ElementToolBarDef.LineColor = m_Colors[1];
            ElementToolBarDef.FillColor = m_Colors[2];
            for (int i = 0; i < 3; i++) Items[i].SelectedColor = m_Items[i];
        }

        /// <summary>An element of the kind named, on the map at pixel (100, 100): a point, text, the line
        /// (50,100)-(150,100)-(250,200), the box (50,50)-(150,150), the diamond (100,50)-(150,100)-(100,150)-(50,100)
        /// or an ellipse drawn in (50,70)-(150,130).</summary>
        private static IElement AddKind(MapHost host, string kind)
        {
            // Every shape covers pixel (100,100), so Picked's click hits it. The line's first
            // segment passes through it, and it is the centre of the box, the diamond and the
            // ellipse.
            switch (kind)
            {
                case "point": return Shapes.Add(host, new MarkerElementClass(), Shapes.Pt(100, 100));
                case "text": return Shapes.Add(host, new TextElementClass { Text = "注记" }, Shapes.Pt(100, 100));
                case "line": return Shapes.Add(host, new LineElementClass(), Shapes.Line(50, 100, 150, 100, 250, 200));
                case "rectangle": return Shapes.Add(host, new RectangleElementClass(), Shapes.Box(50, 50, 150, 150));
                case "polygon": return Shapes.Add(host, new PolygonElementClass(), Shapes.Ring(100, 50, 150, 100, 100, 150, 50, 100));
                default:
                    // The ellipse is drawn with the drawing tool and not built directly. The new
                    // element is the last one in the host's list.
                    host.Pick(new DrawEllipticArcElement());
                    host.Drag(50, 70, 150, 130);
                    return host.Elements.Last();
            }
        }

        /// <summary>The element of the kind named, picked by a click at (100, 100).</summary>
        private static EditElement Picked(MapHost host, string kind, out IElement element)
        {
            // The element is added first and the edit tool picked after that, because AddKind may
            // itself pick the ellipse tool.
            element = AddKind(host, kind);
            EditElement tool = host.Pick(new EditElement());
            host.Click(100, 100);
            return tool;
        }

        private static void RightClick(MapHost host, int x, int y)
        {
            // Hovers first so the pointer is at (x, y) before the right press.
            host.Map.MoveTo(x, y);
            host.Click(x, y, MouseButtons.Right);
        }

        /// <summary>Hover, press, move with the left button down, release.</summary>
        private static void DragFrom(MapHost host, int x0, int y0, int x1, int y1)
        {
            // The hover comes before the press so the tool sees the pointer at the start point
            // first.
            host.Map.MoveTo(x0, y0);
            host.Map.Down(x0, y0);
            host.Map.MoveTo(x1, y1, MouseButtons.Left);
            host.Map.Up(x1, y1);
        }

        private static void AssertShown(int rgb, IColor color, ColorToolStripButton item)
        {
            // The static colour and the toolbar item's colour must both show rgb. The item is
            // compared through ToWin32.
            Assert.Equal(rgb, color.RGB);
            Assert.Equal(rgb, ColorTranslator.ToWin32(item.SelectedColor));
        }

        [Theory]
        [InlineData("point")]
        [InlineData("line")]
        [InlineData("rectangle")]
        public void AClickPicksAnElementAndPutsItsColoursOnTheToolbar(string kind)
        {
            using (var host = new MapHost())
            {
                IElement element = AddKind(host, kind);
                // Sets 0x336699 as the main colour and 0x996633 as the outline. Only the rectangle
                // uses the outline.
                Shapes.Colour(element, 0x336699, 0x996633);
                host.Pick(new EditElement());
                host.Click(100, 100);
                Assert.Equal(new[] { element }, host.MapClass.Selected);
                if (kind == "point") AssertShown(0x336699, ElementToolBarDef.MarkerColor, ElementToolBarDef.MarkerToolStripItem);
                if (kind == "line") AssertShown(0x336699, ElementToolBarDef.LineColor, ElementToolBarDef.LineToolStripItem);
                // For a filled element the fill goes to the fill item and the outline goes to the
                // line item.
                if (kind == "rectangle")
                {
                    AssertShown(0x336699, ElementToolBarDef.FillColor, ElementToolBarDef.FillToolStripItem);
                    AssertShown(0x996633, ElementToolBarDef.LineColor, ElementToolBarDef.LineToolStripItem);
                }
            }
        }

        [Fact]
        public void ABoxDraggedRoundAnElementPicksIt()
        {
            using (var host = new MapHost())
            {
                AddKind(host, "rectangle");
                IElement point = Shapes.Add(host, new MarkerElementClass(), Shapes.Pt(300, 100));
                Shapes.Colour(point, 0x336699, 0);
                host.Pick(new EditElement());
                // The dragged box (250,50)–(350,150) encloses the point at (300,100) but not the
                // rectangle at x 50–150, so only the point is picked.
                host.Drag(250, 50, 350, 150);
                Assert.Equal(new[] { point }, host.MapClass.Selected);
                AssertShown(0x336699, ElementToolBarDef.MarkerColor, ElementToolBarDef.MarkerToolStripItem);
            }
        }

        [Theory]
        [InlineData("point", "点颜色", true)]
        [InlineData("line", "线颜色", true)]
        [InlineData("rectangle", "线颜色", true)]
        [InlineData("rectangle", "面颜色", true)]
        [InlineData("line", "面颜色", false)]
        [InlineData("text", "点颜色", false)]
        public void AColourPickedOnTheToolbarRecoloursThePickedElementOfItsKind(string kind, string itemText, bool recolours)
        {
            using (var host = new MapHost())
            {
                IElement element;
                Picked(host, kind, out element);
                // Read before the colour is picked, so the rows that must not recolour can compare
                // against it.
                int before = ColourOf(element, itemText);
                Color picked = Color.FromArgb(10, 200, 30);
                MapHost.PickColour(Items.Single(i => i.Text == itemText), picked);
                // Color.FromArgb(10, 200, 30) in Win32 order is 0x1EC80A. Rows whose item does not
                // fit the element's kind keep the old colour.
                Assert.Equal(recolours ? ColorTranslator.ToWin32(picked) : before, ColourOf(element, itemText));
            }
        }

        [Fact]
        public void AColourPickedWithAGroupPickedLeavesItsMembersAsTheyAre()
        {
            using (var host = new MapHost())
            {
                var box = new RectangleElementClass { Geometry = Shapes.Box(50, 50, 150, 150) };
                var group = new GroupElement();
                group.AddElement(box);
                // The box is reached only through the group. The click at (100,100) picks the
                // group and not the box on its own.
                Shapes.Add(host, group, null);
                host.Pick(new EditElement());
                host.Click(100, 100);
                MapHost.PickColour(ElementToolBarDef.LineToolStripItem, Color.Lime);
                MapHost.PickColour(ElementToolBarDef.FillToolStripItem, Color.Lime);
                // The box keeps the default fill colour of a new RectangleElementClass.
                Assert.Equal(new RectangleElementClass().Symbol.Color.RGB, box.Symbol.Color.RGB);
            }
        }

        private static int ColourOf(IElement element, string itemText)
        {
            // Text, marker and line are tested before the fill case. For a filled element the item
            // label "线颜色" selects the outline colour and any other label selects the fill colour.
            if (element is ITextElement text) return text.Symbol.Color.RGB;
            if (element is IMarkerElement marker) return marker.Symbol.Color.RGB;
            if (element is ILineElement line) return line.Symbol.Color.RGB;
            IFillSymbol symbol = ((IFillShapeElement)element).Symbol;
            return itemText == "线颜色" ? symbol.Outline.Color.RGB : symbol.Color.RGB;
        }

        [Theory]
        [InlineData("point")]
        [InlineData("line")]
        [InlineData("rectangle")]
        [InlineData("ellipse")]
        public void DraggingAPickedElementMovesItByTheDrag(string kind)
        {
            using (var host = new MapHost())
            {
                IElement element;
                Picked(host, kind, out element);
                // The expected pixels are every vertex shifted by (+30, −20), the same offset as
                // the drag from (100,100) to (130,80). A point at (100,100) becomes "130,80".
                string moved = Shapes.Pixels(element.Geometry, 30, -20);
                DragFrom(host, 100, 100, 130, 80);
                Assert.Equal(moved, Shapes.Pixels(element.Geometry));
            }
        }

        [Theory]
        [InlineData("line", 150, 100)]
        [InlineData("rectangle", 150, 50)]
        public void AClickOnAVertexOrCornerLeavesTheNextDragAMoveOfTheWholeElement(string kind, int x, int y)
        {
            using (var host = new MapHost())
            {
                IElement element;
                Picked(host, kind, out element);
                string moved = Shapes.Pixels(element.Geometry, 30, -20);
                host.Map.MoveTo(x, y);
                // A press and release with no move on a vertex, (150,100) on the line, or a
                // corner, (150,50) on the box. The drag that follows from the middle must still
                // move the whole element.
                host.Map.Down(x, y);
                host.Map.Up(x, y);
                DragFrom(host, 100, 100, 130, 80);
                Assert.Equal(moved, Shapes.Pixels(element.Geometry));
            }
        }

        [Theory]
        [InlineData("line", "50,100 160,60 250,200")]
        [InlineData("polygon", "100,50 160,60 100,150 50,100")]
        public void DraggingAVertexMovesOnlyThatVertex(string kind, string expected)
        {
            using (var host = new MapHost())
            {
                IElement element;
                Picked(host, kind, out element);
                // (150,100) is the line's middle vertex and the diamond's second vertex. Only that
                // vertex goes to (160,60).
                DragFrom(host, 150, 100, 160, 60);
                Assert.Equal(expected, Shapes.Pixels(element.Geometry));
            }
        }

        [Fact]
        public void DraggingNearARectanglesCornerResizesIt()
        {
            using (var host = new MapHost())
            {
                IElement element;
                Picked(host, "rectangle", out element);
                // The press is one pixel off the corner (150,50), and it still takes the corner to
                // (200,20). The opposite corner (50,150) stays fixed, and the result is still four
                // points.
                DragFrom(host, 151, 49, 200, 20);
                Assert.Equal("50,20,200,150", Shapes.Bounds(element.Geometry));
                Assert.Equal(4, ((IPointCollection)element.Geometry).PointCount);
                // This press is on the new right edge at x 200, between top 20 and bottom 150.
                // Only the right side moves, to 220, and the vertical part of the drag leaves top
                // and bottom unchanged.
                DragFrom(host, 200, 85, 220, 60);
                Assert.Equal("50,20,220,150", Shapes.Bounds(element.Geometry));
            }
        }

        [Fact]
        public void TheDeleteKeyAndDeleteItemRemoveThePickedElement()
        {
            using (var host = new MapHost())
            {
                IElement a = Shapes.Add(host, new RectangleElementClass(), Shapes.Box(50, 50, 150, 150));
                IElement b = Shapes.Add(host, new RectangleElementClass(), Shapes.Box(250, 50, 350, 150));
                IElement c = Shapes.Add(host, new MarkerElementClass(), Shapes.Pt(200, 250));
                EditElement tool = host.Pick(new EditElement());
                host.Click(100, 100);
                // The click picked a, and the Delete key removes it, leaving b and c in order.
                host.Map.Key(Keys.Delete);
                Assert.Equal(new[] { b, c }, host.Elements);
                host.Click(300, 100);
                // b is picked by the left click, then removed through the context-menu item.
                RightClick(host, 300, 100);
                MapHost.Choose(tool, "删除标注");
                Assert.Equal(new[] { c }, host.Elements);
            }
        }

        [Theory]
        [InlineData("line", 150, 100, "删除节点")]
        [InlineData("line", 100, 100, "插入节点")]
        [InlineData("polygon", 150, 100, "删除节点")]
        [InlineData("polygon", 125, 75, "插入节点")]
        [InlineData("polygon", 100, 110, "")]
        [InlineData("rectangle", 150, 50, "")]
        [InlineData("rectangle", 100, 150, "")]
        [InlineData("rectangle", 100, 100, "")]
        [InlineData("point", 100, 100, "")]
        [InlineData("text", 100, 100, "")]
        public void TheMenuOpensOnReleaseWithNodeItemsOnlyAtTheOutlineOfALineOrPolygon(string kind, int x, int y, string nodeItems)
        {
            using (var host = new MapHost())
            {
                IElement element;
                EditElement tool = Picked(host, kind, out element);
                host.Map.MoveTo(x, y);
                // The menu must still be hidden after the right press and appear only on the
                // release.
                host.Map.Down(x, y, MouseButtons.Right);
                ContextMenuStrip menu = MapHost.Menu(tool);
                Assert.False(menu.Visible);
                host.Map.Up(x, y, MouseButtons.Right);
                Assert.True(menu.Visible);
                // Lists the enabled node items. In these rows they appear only for a line or a
                // polygon: at a vertex it is "删除节点", on a segment between vertices it is "插入节点",
                // and inside, at a box corner or edge, or on a point or text there are none.
                Assert.Equal(nodeItems, string.Join(" ", menu.Items.Cast<ToolStripItem>()
                    .Where(i => (i.Text == "插入节点" || i.Text == "删除节点") && i.Enabled).Select(i => i.Text)));
                // The symbol item is enabled for every kind and position in these rows.
                Assert.True(menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "设置符号").Enabled);
            }
        }

        [Theory]
        [InlineData("line", 100, 100, "50,100 100,100 150,100 250,200")]
        [InlineData("polygon", 125, 75, "100,50 125,75 150,100 100,150 50,100")]
        public void InsertNodeAddsAVertexWhereTheRightClickWas(string kind, int x, int y, string expected)
        {
            using (var host = new MapHost())
            {
                IElement element;
                EditElement tool = Picked(host, kind, out element);
                // (100,100) lies between the line's vertices (50,100) and (150,100), and (125,75)
                // lies between the diamond's first two vertices. The new vertex goes in between
                // them.
                RightClick(host, x, y);
                MapHost.Choose(tool, "插入节点");
                Assert.Equal(expected, Shapes.Pixels(element.Geometry));
            }
        }

        [Theory]
        [InlineData("line", "50,100 250,200")]
        [InlineData("polygon", "100,50 100,150 50,100")]
        public void DeleteNodeRemovesTheVertexUnderThePointer(string kind, string expected)
        {
            using (var host = new MapHost())
            {
                IElement element;
                EditElement tool = Picked(host, kind, out element);
                // (150,100) is the line's middle vertex and the diamond's second vertex. It is the
                // one removed.
                RightClick(host, 150, 100);
                MapHost.Choose(tool, "删除节点");
                Assert.Equal(expected, Shapes.Pixels(element.Geometry));
            }
        }

        [Fact]
        public void DeleteNodeOnATwoPointLineSaysTooFewNodesAndRemovesNothing()
        {
            using (var host = new MapHost())
            {
                IElement line = Shapes.Add(host, new LineElementClass(), Shapes.Line(50, 100, 250, 100));
                EditElement tool = host.Pick(new EditElement());
                host.Click(100, 100);
                RightClick(host, 250, 100);
                string message = null;
                // The handler is installed before the item is chosen so it can read the message
                // box that the delete raises and close it.
                using (MapHost.Answer(f => f.GetType().Name == "MessageBoxForm", f =>
                {
                    // Mono's message box keeps its text in a field.
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    message = text == null ? f.Text : (string)text.GetValue(f);
                    f.Close();
                }))
                    MapHost.Choose(tool, "删除节点");
                // The message is checked, and the two-point line keeps both of its vertices.
                Assert.Equal("结点过少不能再进行删除!", message);
                Assert.Equal("50,100 250,100", Shapes.Pixels(line.Geometry));
            }
        }

        [Theory]
        [InlineData("text")]
        [InlineData("rectangle")]
        [InlineData("point")]
        [InlineData("line")]
        public void SetSymbolChangesTheSymbolOfThePickedElement(string kind)
        {
            using (var host = new MapHost())
            {
                IElement element;
                EditElement tool = Picked(host, kind, out element);
                RightClick(host, 100, 100);
                // Sets the editor's size to 7 and accepts. SizeOf reads the size or width that the
                // editor edits for this kind.
                Shapes.ChooseSymbol(tool, 7, true);
                Assert.Equal(7, Shapes.SizeOf(element));
            }
        }

        [Fact]
        public void CancellingTheSymbolEditorLeavesTheSymbolAsItWas()
        {
            using (var host = new MapHost())
            {
                IElement element;
                EditElement tool = Picked(host, "line", out element);
                RightClick(host, 100, 100);
                Shapes.ChooseSymbol(tool, 7, false);
                // After Cancel the line keeps width 1, the width it was created with.
                Assert.Equal(1, Shapes.SizeOf(element));
            }
        }

        [Fact]
        public void ZoomItemsSetTheViewAboutItsCentreOrFitItToTheElement()
        {
            using (var host = new MapHost())
            {
                Shapes.Add(host, new RectangleElementClass(), Shapes.Box(100, 50, 300, 250));
                EditElement tool = host.Pick(new EditElement());
                host.Click(200, 150);
                // Each zoom starts from a fresh right-click at the box's centre (200,150) and
                // checks the view extent in map units.
                Action<string, string> zoom = (item, extent) =>
                {
                    RightClick(host, 200, 150);
                    MapHost.Choose(tool, item);
                    Assert.Equal(extent, Shapes.Extent(host));
                };
                // The 400 × 300 view shrinks to 83.3% about (200,150): 333.2 × 249.9, so x runs
                // from 33.4.
                zoom("固定放大", "33.4,25.05,366.6,274.95");
                zoom("缩放到全图", "0,0,400,300");
                // The view grows by 1.2 about (200,150): 480 × 360, so it runs from (−40,−30) to
                // (440,330).
                zoom("固定缩小", "-40,-30,440,330");
                // The element's box x 100–300, y 50–250 is fitted with a margin of 4.8 on each
                // side in x and 3.6 on each side in y.
                zoom("缩放到当前标注", "95.2,46.4,304.8,253.6");
                zoom("缩放到全图", "0,0,400,300");
            }
        }

        [Fact]
        public void DrawOrderItemsMoveThePickedElementAsTheirLabelsSay()
        {
            using (var host = new MapHost())
            {
                // The list starts as ABCD, and the click at (150,150) picks B.
                IElement[] abcd = Shapes.FourBoxes(host);
                EditElement tool = host.Pick(new EditElement());
                host.Click(150, 150);
                Action<string, string> order = (item, expected) =>
                {
                    RightClick(host, 150, 150);
                    MapHost.Choose(tool, item);
                    Assert.Equal(expected, Shapes.Order(host, abcd));
                };
                // B moves one step later in the list (ACBD), then to its end (ACDB), then one step
                // earlier (ACBD), then to its start (BACD).
                order("移动到前面", "ACBD");
                order("移动到最前面", "ACDB");
                order("移动到后面", "ACBD");
                order("移动到最后面", "BACD");
            }
        }

        [Fact]
        public void DrawOrderItemsMoveEveryElementThePickFound()
        {
            using (var host = new MapHost())
            {
                IElement[] abcd = Shapes.FourBoxes(host);
                EditElement tool = host.Pick(new EditElement());
                // The box x 210–390, y 110–190 encloses C (220–280) and D (320–380) but not A or
                // B.
                host.Drag(210, 110, 390, 190);
                RightClick(host, 350, 150);
                MapHost.Choose(tool, "移动到最后面");
                // Both picked elements move to the start and keep their relative order: CDAB.
                Assert.Equal("CDAB", Shapes.Order(host, abcd));
            }
        }
    }

    /// <summary>Elements and geometries given in pixels of the host's first view (map y = 300 − pixel y).</summary>
    internal static class Shapes
    {
        /// <summary>
        /// Flips the pixel y so that pixel row 0 is map y 300.
        /// </summary>
        public static IPoint Pt(double x, double y) { return new PointClass(x, 300 - y); }

        /// <summary>
        /// Both corners are flipped, so the pixel top y0 becomes the larger map y.
        /// </summary>
        public static IEnvelope Box(double x0, double y0, double x1, double y1) { return new EnvelopeClass(x0, 300 - y0, x1, 300 - y1); }

        public static IPolyline Line(params double[] xy) { return Points(new PolylineClass(), xy); }

        public static IPolygon Ring(params double[] xy) { return Points(new PolygonClass(), xy); }

        /// <summary>
        /// Takes x, y pairs from xy, flips each y, and appends the points in order. Type.Missing
        /// for the before and after arguments adds each point at the end.
        /// </summary>
        private static T Points<T>(T geometry, double[] xy) where T : IPointCollection
        {
            object missing = Type.Missing;
            for (int i = 0; i < xy.Length; i += 2) geometry.AddPoint(Pt(xy[i], xy[i + 1]), ref missing, ref missing);
            return geometry;
        }

        public static T Add<T>(MapHost host, T element, IGeometry geometry) where T : IElement
        {
            element.Geometry = geometry;
            host.MapClass.AddElement(element, 0);
            return element;
        }

        /// <summary>Four boxes A, B, C, D side by side round (50,150), (150,150), (250,150), (350,150), in that drawing order.</summary>
        public static IElement[] FourBoxes(MapHost host)
        {
            // Each box is 60 × 60 pixels about (x, 150), spanning x − 30 to x + 30 and y 120 to
            // 180.
            return new[] { 50, 150, 250, 350 }.Select(x => (IElement)Add(host, new RectangleElementClass(), Box(x - 30, 120, x + 30, 180))).ToArray();
        }

        /// <summary>The drawing order, each element as its letter in named (A first).</summary>
        public static string Order(MapHost host, IElement[] named)
        {
            // Each element's index in named becomes a letter, 0 → 'A'. An element not in named
            // gets IndexOf −1 and shows as '@'.
            return string.Concat(host.Elements.Select(e => (char)('A' + Array.IndexOf(named, e))));
        }

        public static void Colour(IElement element, int rgb, int outlineRgb)
        {
            // Each branch changes the element's symbol and sets it back on the element afterwards.
            // Elements of other kinds, such as text, are left as they are.
            if (element is IMarkerElement marker)
            {
                IMarkerSymbol symbol = marker.Symbol;
                symbol.Color = new RgbColorClass { RGB = rgb };
                marker.Symbol = symbol;
            }
            else if (element is ILineElement line)
            {
                ILineSymbol symbol = line.Symbol;
                symbol.Color = new RgbColorClass { RGB = rgb };
                line.Symbol = symbol;
            }
            else if (element is IFillShapeElement fill)
            {
                // For a filled element the outline is changed and set back on the symbol before
                // the symbol is set back on the element.
                IFillSymbol symbol = fill.Symbol;
                ILineSymbol outline = symbol.Outline;
                symbol.Color = new RgbColorClass { RGB = rgb };
                outline.Color = new RgbColorClass { RGB = outlineRgb };
                symbol.Outline = outline;
                fill.Symbol = symbol;
            }
        }

        /// <summary>The size a symbol editor edits: text and marker size, line width, fill outline width.</summary>
        public static double SizeOf(IElement element)
        {
            if (element is ITextElement text) return text.Symbol.Size;
            if (element is IMarkerElement marker) return marker.Symbol.Size;
            if (element is ILineElement line) return line.Symbol.Width;
            // Anything that is not text, marker or line is cast as a fill-shape element, and its
            // outline width is returned.
            return ((IFillShapeElement)element).Symbol.Outline.Width;
        }

        /// <summary>Chooses 设置符号 and answers the symbol editor: the size set, then OK or Cancel.</summary>
        public static void ChooseSymbol(BaseTool tool, decimal size, bool ok)
        {
            // The answer is set up before the item is chosen so it is in place when the editor
            // opens. It sets the size, then clicks the form's accept or cancel button.
            using (MapHost.Answer<frmSymbolEditor>(f =>
            {
                SizeBox(f).Value = size;
                (ok ? f.AcceptButton : f.CancelButton).PerformClick();
            }))
                MapHost.Choose(tool, "设置符号");
        }

        private static NumericUpDown SizeBox(Control control)
        {
            // Depth-first search: the control itself, then each child in order, returning the
            // first NumericUpDown found or null.
            return control as NumericUpDown ?? control.Controls.Cast<Control>().Select(SizeBox).FirstOrDefault(n => n != null);
        }

        /// <summary>The vertices in pixels, moved by (dx, dy).</summary>
        public static string Pixels(IGeometry geometry, double dx = 0, double dy = 0)
        {
            var points = geometry as IPointCollection;
            // A geometry without a point collection is taken as a single point. Offsets are added
            // in pixel space, so a map point (100,200) with dy −20 gives "100,80".
            IEnumerable<IPoint> all = points == null ? new[] { (IPoint)geometry } : Enumerable.Range(0, points.PointCount).Select(points.get_Point);
            return string.Join(" ", all.Select(p => N(p.X + dx) + "," + N(300 - p.Y + dy)));
        }

        /// <summary>The bounds in pixels: left, top, right, bottom.</summary>
        public static string Bounds(IGeometry geometry)
        {
            IEnvelope e = geometry.Envelope;
            // Top is 300 − YMax. The box (50,50)–(150,150) gives "50,50,150,150".
            return string.Join(",", N(e.XMin), N(300 - e.YMin - e.Height), N(e.XMin + e.Width), N(300 - e.YMin));
        }

        /// <summary>The view's extent in map units: xmin, ymin, xmax, ymax.</summary>
        public static string Extent(MapHost host)
        {
            // Unlike Bounds, this stays in map units with no y flip.
            IEnvelope e = host.Map.ActiveView.Extent;
            return string.Join(",", N(e.XMin), N(e.YMin), N(e.XMin + e.Width), N(e.YMin + e.Height));
        }

        /// <summary>
        /// Rounds to two places and formats with the invariant culture, so decimals always use '.':
        /// 33.4 gives "33.4" and 100 gives "100".
        /// </summary>
        private static string N(double value) { return Math.Round(value, 2).ToString(CultureInfo.InvariantCulture); }
    }
}
