/*
 * Tests for the drawing tools, each run on a MapHost whose map turns a pixel (x, y) into map (x,
 * 300 − y). A test picks one tool, feeds it presses, moves, keys and double-clicks, then checks
 * the elements it added: their kind, their vertices or box, and their colours. The colours are
 * compared with the static toolbar colours on ElementToolBarDef. The last test changes one of
 * those statics and puts it back, because every test reads the same values.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using IXVOTEC.MSRP.ElementBuilder;
using Xunit;

namespace ElementBuilder.Tests
{
    public class DrawingToolTests
    {
        /// <summary>The geometry's vertices, in order, are the given pixels (x, y pairs) in map units.</summary>
        private static void AssertVertices(IGeometry geometry, params int[] pixels)
        {
            var points = (IPointCollection)geometry;
            Assert.Equal(pixels.Length / 2, points.PointCount);
            for (int i = 0; i < points.PointCount; i++)
            {
                Assert.Equal(pixels[2 * i], points.get_Point(i).X, 6);
                // The map's y axis runs up while the pixel y axis runs down, so every pixel y is
                // flipped against the 300-pixel height.
                Assert.Equal(300 - pixels[2 * i + 1], points.get_Point(i).Y, 6);
            }
        }

        /// <summary>The geometry's envelope is the box of the pixels (x0, y0) to (x1, y1) in map units.</summary>
        private static void AssertBox(IGeometry geometry, int x0, int y0, int x1, int y1)
        {
            IEnvelope box = geometry.Envelope;
            Assert.Equal(x0, box.XMin, 6);
            // Because of the flip, the bottom pixel y1 gives the lowest map y. The box (20,
            // 30)–(120, 90) has XMin 20, YMin 210, width 100 and height 60. It assumes x0 ≤ x1 and
            // y0 ≤ y1.
            Assert.Equal(300 - y1, box.YMin, 6);
            Assert.Equal(x1 - x0, box.Width, 6);
            Assert.Equal(y1 - y0, box.Height, 6);
        }

        /// <summary>
        /// Checks the fill colour and the outline colour of a filled element's symbol by their RGB
        /// values.
        /// </summary>
        private static void AssertFill(IElement element, IColor fill, IColor outline)
        {
            IFillSymbol symbol = ((IFillShapeElement)element).Symbol;
            Assert.Equal(fill.RGB, symbol.Color.RGB);
            Assert.Equal(outline.RGB, symbol.Outline.Color.RGB);
        }

        private static int LineRgb(IElement element)
        {
            return ((ILineElement)element).Symbol.Color.RGB;
        }

        [Fact]
        public void PointToolAddsAMarkerAtTheClickInTheMarkerColour()
        {
            using (var host = new MapHost())
            {
                host.Pick(new DrawPointElement());
                // A single press places the marker. Pixel (100, 50) becomes the map point (100,
                // 250).
                host.Map.Down(100, 50);
                IElement element = Assert.Single(host.Elements);
                var point = (IPoint)element.Geometry;
                Assert.Equal(100, point.X, 6);
                Assert.Equal(250, point.Y, 6);
                Assert.Equal(ElementToolBarDef.MarkerColor.RGB, ((IMarkerElement)element).Symbol.Color.RGB);
            }
        }

        [Fact]
        public void LineToolDropsOnEscapeAndEndsByEnterOrDoubleClickInTheLineColour()
        {
            using (var host = new MapHost())
            {
                host.Pick(new DrawLineElement());
                host.Map.Down(20, 20);
                host.Map.Down(60, 60);
                // Escape throws away the two points clicked so far, so no element comes from them.
                host.Map.Key(Keys.Escape);
                host.Map.Down(50, 250);
                // A move with no button held adds no vertex: the first line has only the two
                // pressed points.
                host.Map.MoveTo(100, 220);
                host.Map.Down(150, 200);
                // Enter ends the line at its pressed points (50,250) and (150,200).
                host.Map.Key(Keys.Enter);
                host.Map.Down(100, 50);
                host.Map.Down(200, 150);
                // The double-click point becomes the last vertex, which gives this line three
                // vertices.
                host.Map.DoubleClickAt(300, 100);

                // Exactly two elements: the dropped line left nothing behind.
                Assert.Equal(2, host.Elements.Count);
                Assert.All(host.Elements, e => Assert.IsAssignableFrom<ILineElement>(e));
                AssertVertices(host.Elements[0].Geometry, 50, 250, 150, 200);
                Assert.Equal(ElementToolBarDef.LineColor.RGB, LineRgb(host.Elements[0]));
                AssertVertices(host.Elements[1].Geometry, 100, 50, 200, 150, 300, 100);
                Assert.Equal(ElementToolBarDef.LineColor.RGB, LineRgb(host.Elements[1]));
            }
        }

        [Fact]
        public void FreeHandToolAddsTheMovesWithTheLeftButtonHeldAndEndsByDoubleClick()
        {
            using (var host = new MapHost())
            {
                host.Pick(new DrawFreeHandLineElement());
                host.Map.Down(50, 250);
                // Moves with the left button held add vertices.
                host.Map.MoveTo(100, 200, MouseButtons.Left);
                // A move without a button adds nothing, so (150,220) is not among the vertices.
                host.Map.MoveTo(150, 220);
                host.Map.MoveTo(200, 150, MouseButtons.Left);
                // The release falls at the last moved point and adds no second copy of it, which
                // the vertex count of four shows.
                host.Map.Up(200, 150);
                host.Map.DoubleClickAt(250, 100);

                IElement element = Assert.Single(host.Elements);
                Assert.IsAssignableFrom<ILineElement>(element);
                AssertVertices(element.Geometry, 50, 250, 100, 200, 200, 150, 250, 100);
                Assert.Equal(ElementToolBarDef.LineColor.RGB, LineRgb(element));
            }
        }

        [Fact]
        public void BezierToolAddsALineThroughTheClicksEndedByDoubleClick()
        {
            using (var host = new MapHost())
            {
                host.Pick(new DrawBezierCurveElement());
                host.Map.Down(50, 250);
                // Unlike the free-hand tool, a move with the left button held adds no vertex here.
                // Only the pressed and double-clicked points appear.
                host.Map.MoveTo(100, 100, MouseButtons.Left);
                host.Map.Down(150, 150);
                host.Map.DoubleClickAt(250, 200);

                IElement element = Assert.Single(host.Elements);
                Assert.IsAssignableFrom<ILineElement>(element);
                AssertVertices(element.Geometry, 50, 250, 150, 150, 250, 200);
                Assert.Equal(ElementToolBarDef.LineColor.RGB, LineRgb(element));
            }
        }

        [Fact]
        public void RectangleToolDropsOnEscapeAndEndsByEnterOrDoubleClickInTheToolbarColours()
        {
            using (var host = new MapHost())
            {
                host.Pick(new DrawEnvelopElement());
                host.Map.Down(10, 10);
                host.Map.MoveTo(30, 30);
                // Escape drops the box being dragged out from (10,10).
                host.Map.Key(Keys.Escape);
                host.Map.Down(20, 30);
                host.Map.MoveTo(120, 90);
                // Enter commits the box from the press at (20,30) to the last move at (120,90).
                host.Map.Key(Keys.Enter);
                host.Map.Down(50, 50);
                host.Map.MoveTo(200, 150);
                // A double-click at the last moved point ends the second box.
                host.Map.DoubleClickAt(200, 150);

                Assert.Equal(2, host.Elements.Count);
                foreach (IElement element in host.Elements)
                {
                    Assert.IsAssignableFrom<IRectangleElement>(element);
                    var polygon = Assert.IsAssignableFrom<IPolygon>(element.Geometry);
                    // Each rectangle polygon holds exactly four points.
                    Assert.Equal(4, ((IPointCollection)polygon).PointCount);
                }
                AssertBox(host.Elements[0].Geometry, 20, 30, 120, 90);
                // The box is 100 × 60 pixels, and one pixel is one map unit, so its area is 6000.
                Assert.Equal(100 * 60, ((IArea)host.Elements[0].Geometry).Area, 6);
                AssertFill(host.Elements[0], ElementToolBarDef.FillColor, ElementToolBarDef.LineColor);
                AssertBox(host.Elements[1].Geometry, 50, 50, 200, 150);
                Assert.Equal(150 * 100, ((IArea)host.Elements[1].Geometry).Area, 6);
                AssertFill(host.Elements[1], ElementToolBarDef.FillColor, ElementToolBarDef.LineColor);
            }
        }

        [Theory]
        [InlineData(100, 50, 300, 150)]
        [InlineData(250, 280, 150, 20)]
        public void EllipseToolFitsAClockwiseFilledEllipseInTheDraggedBox(int x0, int y0, int x1, int y1)
        {
            using (var host = new MapHost())
            {
                host.Pick(new DrawEllipticArcElement());
                host.Drag(x0, y0, x1, y1);

                IElement element = Assert.Single(host.Elements);
                Assert.IsAssignableFrom<IPolygon>(element.Geometry);
                // A positive area is taken as a clockwise ring, as the message says.
                Assert.True(((IArea)element.Geometry).Area > 0, "the ring is not clockwise");
                // The expected box is normalised with min and max. For the second row that is
                // (150,20)–(250,280).
                AssertBox(element.Geometry, System.Math.Min(x0, x1), System.Math.Min(y0, y1),
                    System.Math.Max(x0, x1), System.Math.Max(y0, y1));
                AssertFill(element, ElementToolBarDef.FillColor, ElementToolBarDef.LineColor);
            }
        }

        [Fact]
        public void EllipseToolAddsNothingForAClickWithoutADrag()
        {
            using (var host = new MapHost())
            {
                host.Pick(new DrawEllipticArcElement());
                // A press and release at one point must not leave a zero-sized ellipse.
                host.Click(100, 50);
                Assert.Empty(host.Elements);
            }
        }

        [Fact]
        public void SingleTextToolAddsAtTheClickTheTextTypedCommittedByEnterEscapeOrLeaving()
        {
            using (var host = new MapHost())
            {
                host.Pick(new DrawTextSingleElement());
                // Picking the tool leaves exactly one TextBox on the map control, and all typing
                // goes through it.
                TextBox box = host.Map.Controls.OfType<TextBox>().Single();
                host.Map.Down(100, 50);
                // The surrounding spaces are trimmed off: the element's text is "Hello".
                box.Text = " Hello ";
                MapHost.Press(box, Keys.Enter);
                Assert.False(box.Visible);
                host.Map.Down(200, 100);
                Assert.True(box.Visible);
                box.Text = "World";
                // Escape commits the typed text too, rather than throwing it away.
                MapHost.Press(box, Keys.Escape);
                Assert.False(box.Visible);
                Assert.Equal(new[] { "Hello", "World" }, host.Elements.Select(e => ((ITextElement)e).Text));
                host.Map.Down(300, 150);
                box.Text = "Left";
                // A press somewhere else commits the open text ("Left" at (300,150)) and opens the
                // box again at the new point.
                host.Map.Down(50, 200);
                // Enter with nothing typed still adds an element, whose text is empty.
                MapHost.Press(box, Keys.Enter);

                Assert.Equal(4, host.Elements.Count);
                var texts = host.Elements.Select(e => Assert.IsAssignableFrom<ITextElement>(e)).ToList();
                Assert.Equal(new[] { "Hello", "World", "Left", "" }, texts.Select(t => t.Text));
                // The four press points in order. Each text element sits at its press, with y
                // flipped.
                int[] clicks = { 100, 50, 200, 100, 300, 150, 50, 200 };
                for (int i = 0; i < 4; i++)
                {
                    var point = (IPoint)host.Elements[i].Geometry;
                    Assert.Equal(clicks[2 * i], point.X, 6);
                    Assert.Equal(300 - clicks[2 * i + 1], point.Y, 6);
                }
                Assert.All(texts, t => Assert.Equal(ElementToolBarDef.TextSymbol.Color.RGB, t.Symbol.Color.RGB));
            }
        }

        [Fact]
        public void LineTextToolAddsTheTypedTextAlongTheDraggedLine()
        {
            using (var host = new MapHost())
            {
                host.Pick(new DrawLineTextElement());
                TextBox box = host.Map.Controls.OfType<TextBox>().Single();
                // The drag from (50,250) to (250,150) gives the line that the text runs along.
                host.Drag(50, 250, 250, 150);
                box.Text = "Along";
                MapHost.Press(box, Keys.Enter);

                var text = Assert.IsAssignableFrom<ITextElement>(Assert.Single(host.Elements));
                Assert.Equal("Along", text.Text);
                Assert.Equal(ElementToolBarDef.TextSymbol.Color.RGB, text.Symbol.Color.RGB);
                AssertVertices(host.Elements[0].Geometry, 50, 250, 250, 150);
                // The text symbol's text path carries the same two-point line as the element's
                // geometry.
                AssertVertices(((ISimpleTextSymbol)text.Symbol).TextPath.Geometry, 50, 250, 250, 150);
            }
        }

        [Fact]
        public void ColourPickedInTheLineItemIsUsedByTheNextLine()
        {
            // The toolbar colour and the item's selected colour are statics, so they are saved
            // here and restored in finally for the tests that follow.
            IColor oldColor = ElementToolBarDef.LineColor;
            Color oldSelected = ElementToolBarDef.LineToolStripItem.SelectedColor;
            try
            {
                using (var host = new MapHost())
                {
                    MapHost.PickColour(ElementToolBarDef.LineToolStripItem, Color.Lime);

                    host.Pick(new DrawLineElement());
                    host.Map.Down(50, 250);
                    host.Map.DoubleClickAt(150, 200);
                    // RGB values use the Win32 byte order, so Lime (0, 255, 0) is compared through
                    // ColorTranslator.ToWin32.
                    Assert.Equal(ColorTranslator.ToWin32(Color.Lime), LineRgb(Assert.Single(host.Elements)));
                }
            }
            finally
            {
                // The statics are restored even when an assertion above fails.
                ElementToolBarDef.LineColor = oldColor;
                ElementToolBarDef.LineToolStripItem.SelectedColor = oldSelected;
            }
        }
    }
}
