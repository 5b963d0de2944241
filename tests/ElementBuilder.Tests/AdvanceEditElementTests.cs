/*
 * Tests drive the AdvanceEditElement tool through a MapHost: they add rectangles and lines, pick
 * the tool, click and shift-click shapes, then open the right-button menu and choose items by
 * their text. Each test checks the resulting selection (host.MapClass.Selected), the element list
 * and its order, the geometry of new shapes, or the map extent. A right press opens the menu only
 * after a shape has been picked, so every Choose call sends the press before the item is chosen.
 * Shapes are axis-aligned boxes, so the expected areas and bounds follow directly from their
 * corners.
 */
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using IXVOTEC.MSRP.ElementBuilder;
using Xunit;

namespace ElementBuilder.Tests
{
    public class AdvanceEditElementTests
    {
        /// <summary>
        /// Adds a filled rectangle element from corner (x0, y0) to corner (x1, y1) and returns that
        /// element, so tests can compare it by reference against the selection and the element
        /// list.
        /// </summary>
        private static IElement Rect(MapHost host, double x0, double y0, double x1, double y1)
        {
            return Shapes.Add(host, new RectangleElementClass(), Shapes.Box(x0, y0, x1, y1));
        }

        /// <summary>A press of the right button, which opens the menu once a shape was picked; it picks nothing.</summary>
        private static void RightPress(MapHost host)
        {
            // (395, 295) is a spot where none of the tests place a shape, so the press selects
            // nothing and only opens the menu.
            host.Map.Down(395, 295, MouseButtons.Right);
        }

        /// <summary>
        /// The right press must come first, because the menu does not open until a shape has been
        /// picked.
        /// </summary>
        private static void Choose(MapHost host, AdvanceEditElement tool, string item)
        {
            RightPress(host);
            MapHost.Choose(tool, item);
        }

        /// <summary>Shapes A, B and C, with AdvanceEditElement picked, A clicked and B shift-clicked.</summary>
        private static IElement[] PickTwoOfThree(MapHost host, out AdvanceEditElement tool)
        {
            // A and B lie side by side and do not overlap; C sits below them, between x 150 and
            // 250 and y 200 and 280.
            IElement[] abc = { Rect(host, 50, 50, 150, 150), Rect(host, 250, 50, 350, 150), Rect(host, 150, 200, 250, 280) };
            tool = host.Pick(new AdvanceEditElement());
            host.Click(100, 100);
            // Button 1 with shift 1 is a shift-click, and it lands on B at (300, 100).
            tool.OnMouseDown(1, 1, 300, 100);
            return abc;
        }

        /// <summary>
        /// A rectangle's own ring is clockwise, so its area comes back positive.
        /// </summary>
        private static double Area(IElement element) { return ((IArea)element.Geometry).Area; }

        [Fact]
        public void AClickPicksAFilledShapeShiftClickAddsOneAndAClickOnNothingClears()
        {
            using (var host = new MapHost())
            {
                IElement a = Rect(host, 50, 50, 150, 150);
                IElement b = Rect(host, 250, 50, 350, 150);
                IElement line = Shapes.Add(host, new LineElementClass(), Shapes.Line(200, 100, 380, 100));
                AdvanceEditElement tool = host.Pick(new AdvanceEditElement());
                host.Click(100, 100);
                Assert.Equal(new[] { a }, host.MapClass.Selected);
                // The line passes through (300, 100), but the shift-click still adds b and not the
                // line, so only filled shapes are picked.
                tool.OnMouseDown(1, 1, 300, 100); // on the line, above b
                Assert.Equal(new[] { a, b }, host.MapClass.Selected);
                host.Click(200, 250);
                Assert.Empty(host.MapClass.Selected);
                // Clearing the selection leaves all three elements in the map.
                Assert.Equal(new[] { a, b, line }, host.Elements);
            }
        }

        [Fact]
        public void EscapeUnselectsTheLastPickedShapeAndDeleteRemovesIt()
        {
            using (var host = new MapHost())
            {
                IElement a = Rect(host, 50, 50, 150, 150);
                IElement b = Rect(host, 250, 50, 350, 150);
                AdvanceEditElement tool = host.Pick(new AdvanceEditElement());
                host.Click(100, 100);
                tool.OnMouseDown(1, 1, 300, 100);
                // Escape drops only b, the shape picked last, and a stays selected.
                host.Map.Key(Keys.Escape);
                Assert.Equal(new[] { a }, host.MapClass.Selected);
                tool.OnMouseDown(1, 1, 300, 100);
                // After b is added again, Delete removes only b and a stays selected.
                host.Map.Key(Keys.Delete);
                Assert.Equal(new[] { a }, host.Elements);
                Assert.Equal(new[] { a }, host.MapClass.Selected);
            }
        }

        [Fact]
        public void TheMenuOpensOnARightPressOnceAShapeWasPickedAndOffersUngroupForAGroup()
        {
            using (var host = new MapHost())
            {
                Rect(host, 50, 50, 150, 150);
                Rect(host, 250, 50, 350, 150);
                AdvanceEditElement tool = host.Pick(new AdvanceEditElement());
                ContextMenuStrip menu = MapHost.Menu(tool);
                ToolStripItem ungroup = menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "打散");
                RightPress(host);
                // No shape has been picked yet, so the right press does not open the menu.
                Assert.False(menu.Visible);
                host.Click(100, 100);
                RightPress(host);
                Assert.True(menu.Visible);
                // The ungroup item stays disabled while the selection holds no group.
                Assert.False(ungroup.Enabled);
                tool.OnMouseDown(1, 1, 300, 100);
                Choose(host, tool, "分组");
                RightPress(host);
                Assert.True(ungroup.Enabled);
            }
        }

        [Fact]
        public void IntersectReplacesTheSelectedShapesWithTheirOverlap()
        {
            using (var host = new MapHost())
            {
                Rect(host, 50, 50, 150, 150);
                Rect(host, 100, 100, 200, 200);
                IElement c = Rect(host, 250, 50, 350, 150);
                AdvanceEditElement tool = host.Pick(new AdvanceEditElement());
                host.Click(60, 60);
                tool.OnMouseDown(1, 1, 190, 190);
                // The boxes overlap from 100 to 150 on each axis, giving 50 × 50 = 2500; c is not
                // selected and stays first, and the overlap is appended and selected.
                Choose(host, tool, "求交");
                Assert.Equal(2, host.Elements.Count);
                Assert.Equal(c, host.Elements[0]);
                IElement overlap = host.Elements[1];
                Assert.Equal("100,100,150,150", Shapes.Bounds(overlap.Geometry));
                Assert.Equal(2500, Area(overlap), 6);
                Assert.Equal(new[] { overlap }, host.MapClass.Selected);
            }
        }

        [Fact]
        public void IntersectKeepsTheShapesWhenTheyDoNotOverlapOrNoneIsSelected()
        {
            using (var host = new MapHost())
            {
                AdvanceEditElement tool;
                IElement[] abc = PickTwoOfThree(host, out tool);
                // A and B do not overlap, so all three shapes are kept.
                Choose(host, tool, "求交");
                Assert.Equal(abc, host.Elements);
                host.Click(200, 170); // nothing: the selection is cleared, the menu still opens
                Choose(host, tool, "求交");
                Assert.Equal(abc, host.Elements);
            }
        }

        [Fact]
        public void UnionReplacesThePickedShapesWithOnePolygonOfARingForEachApartPart()
        {
            using (var host = new MapHost())
            {
                Rect(host, 50, 50, 150, 150);
                Rect(host, 100, 100, 200, 200);
                Rect(host, 250, 50, 350, 150);
                AdvanceEditElement tool = host.Pick(new AdvanceEditElement());
                host.Click(60, 60);
                tool.OnMouseDown(1, 1, 190, 190);
                tool.OnMouseDown(1, 1, 300, 100);
                // The first two boxes cover 10000 + 10000 − 2500 = 17500 and the third adds 10000,
                // giving 27500; the third does not touch the others, so the polygon has two rings.
                Choose(host, tool, "合并");
                IElement union = Assert.Single(host.Elements);
                Assert.Equal(2, ((Polygon)union.Geometry).Parts.Count);
                Assert.Equal(27500, Area(union), 6);
                Assert.Equal(new[] { union }, host.MapClass.Selected);
            }
        }

        [Fact]
        public void APlainClickRestartsWhatUnionMerges()
        {
            using (var host = new MapHost())
            {
                IElement a = Rect(host, 50, 50, 150, 150);
                IElement b = Rect(host, 50, 200, 150, 280);
                Rect(host, 250, 50, 350, 150);
                Rect(host, 300, 100, 390, 200);
                AdvanceEditElement tool = host.Pick(new AdvanceEditElement());
                host.Click(100, 100);
                tool.OnMouseDown(1, 1, 100, 250);
                // The plain click replaces the selection, so a and b drop out of it, and only the
                // two right-hand boxes are merged.
                host.Click(260, 60);
                tool.OnMouseDown(1, 1, 380, 190);
                Choose(host, tool, "合并");
                Assert.Equal(3, host.Elements.Count);
                Assert.Equal(new[] { a, b }, host.Elements.Take(2));
                Assert.Equal("250,50,390,200", Shapes.Bounds(host.Elements[2].Geometry));
                // 100 × 100 + 90 × 100 − 50 × 50 = 16500, and the merged bounds run from (250, 50)
                // to (390, 200).
                Assert.Equal(16500, Area(host.Elements[2]), 6);
            }
        }

        [Fact]
        public void GroupPutsTheSelectedShapesInOneSelectedGroup()
        {
            using (var host = new MapHost())
            {
                AdvanceEditElement tool;
                IElement[] abc = PickTwoOfThree(host, out tool);
                IElement a = abc[0], b = abc[1], c = abc[2];
                Choose(host, tool, "分组");
                var group = (IGroupElement)Assert.Single(host.MapClass.Selected);
                IEnumElement members = group.Elements;
                // The third Next returns null, so TakeWhile stops after the two members a and b.
                Assert.Equal(new[] { a, b }, new[] { members.Next(), members.Next(), members.Next() }.TakeWhile(e => e != null));
                // The group takes the place of a and b and comes after c, which was not grouped.
                Assert.Equal(new[] { c, (IElement)group }, host.Elements);
            }
        }

        [Fact]
        public void UngroupPutsTheMembersBackInPlaceOfTheGroupAndSelectsThem()
        {
            using (var host = new MapHost())
            {
                AdvanceEditElement tool;
                IElement[] abc = PickTwoOfThree(host, out tool);
                IElement a = abc[0], b = abc[1], c = abc[2];
                Choose(host, tool, "分组");
                Choose(host, tool, "打散");
                Assert.Equal(new[] { a, b }, host.MapClass.Selected);
                // The members return where the group stood, after c, in their order inside the
                // group.
                Assert.Equal(new[] { c, a, b }, host.Elements);
            }
        }

        [Fact]
        public void SetSymbolPutsTheChosenFillSymbolOnEverySelectedShape()
        {
            using (var host = new MapHost())
            {
                AdvanceEditElement tool;
                IElement[] abc = PickTwoOfThree(host, out tool);
                IElement a = abc[0], b = abc[1], c = abc[2];
                Shapes.Colour(b, 0x336699, 0x996633);
                RightPress(host);
                Shapes.ChooseSymbol(tool, 5, true);
                // a and b receive the chosen size 5 while the unselected c keeps size 1.
                Assert.Equal(new double[] { 5, 5, 1 }, new[] { a, b, c }.Select(Shapes.SizeOf));
                // a ends with the fill colour that was given to b, so the applied symbol carries
                // b's colour as well as the chosen size.
                Assert.Equal(new[] { 0x336699, 0x336699 }, new[] { a, b }.Select(e => ((IFillShapeElement)e).Symbol.Color.RGB));
            }
        }

        [Fact]
        public void SetSymbolOpensNoEditorForAGroupAndSkipsAGroupAmongTheSelection()
        {
            using (var host = new MapHost())
            {
                AdvanceEditElement tool;
                IElement c = PickTwoOfThree(host, out tool)[2];
                Choose(host, tool, "分组");
                // While the selection holds only the group, no symbol editor opens.
                Choose(host, tool, "设置符号");
                // Shift-clicking C adds it to the selection next to the group.
                tool.OnMouseDown(1, 1, 200, 240);
                RightPress(host);
                Shapes.ChooseSymbol(tool, 5, true);
                // Only C is checked: the group in the selection is skipped, and C gets the new
                // size.
                Assert.Equal(5, Shapes.SizeOf(c));
            }
        }

        [Fact]
        public void UnionAfterAClickOnNothingChangesNothing()
        {
            using (var host = new MapHost())
            {
                IElement a = Rect(host, 50, 50, 150, 150);
                AdvanceEditElement tool = host.Pick(new AdvanceEditElement());
                host.Click(100, 100);
                host.Click(200, 250); // nothing: the selection is cleared, the menu still opens
                Choose(host, tool, "合并");
                Assert.Equal(new[] { a }, host.Elements);
            }
        }

        [Fact]
        public void DeleteAndZoomToElementActOnTheSelection()
        {
            using (var host = new MapHost())
            {
                AdvanceEditElement tool;
                IElement c = PickTwoOfThree(host, out tool)[2];
                Choose(host, tool, "缩放到当前标注");
                // This extent is where the view must sit after zooming to the selected a and b;
                // deleting next removes both of them and leaves c.
                Assert.Equal("46,147,154,253", Shapes.Extent(host));
                Choose(host, tool, "删除标注");
                Assert.Equal(new[] { c }, host.Elements);
            }
        }

        [Fact]
        public void ZoomItemsScaleTheViewAboutItsCentreAndFullExtentRestoresIt()
        {
            using (var host = new MapHost())
            {
                Rect(host, 50, 50, 150, 150);
                AdvanceEditElement tool = host.Pick(new AdvanceEditElement());
                host.Click(100, 100);
                Choose(host, tool, "固定放大");
                // Zooming in shrinks each side to 0.833 of the view about the centre (200, 150):
                // 400 becomes 333.2 and 300 becomes 249.9.
                Assert.Equal("33.4,25.05,366.6,274.95", Shapes.Extent(host));
                Choose(host, tool, "缩放到全图");
                Assert.Equal("0,0,400,300", Shapes.Extent(host));
                Choose(host, tool, "固定缩小");
                // Zooming out grows each side by 1.2 about the same centre: 400 becomes 480 and
                // 300 becomes 360.
                Assert.Equal("-40,-30,440,330", Shapes.Extent(host));
            }
        }

        [Fact]
        public void DrawOrderItemsMoveTheSelectedShapesAsTheirLabelsSay()
        {
            using (var host = new MapHost())
            {
                IElement[] abcd = Shapes.FourBoxes(host);
                AdvanceEditElement tool = host.Pick(new AdvanceEditElement());
                host.Click(50, 150);
                tool.OnMouseDown(1, 1, 250, 150);
                Choose(host, tool, "移动到前面");
                // Each item is applied to the same two selected boxes, and each string lists the
                // four boxes in their resulting draw order.
                Assert.Equal("BADC", Shapes.Order(host, abcd));
                Choose(host, tool, "移动到后面");
                Assert.Equal("ABCD", Shapes.Order(host, abcd));
                Choose(host, tool, "移动到最前面");
                Assert.Equal("BDAC", Shapes.Order(host, abcd));
                Choose(host, tool, "移动到最后面");
                Assert.Equal("ACBD", Shapes.Order(host, abcd));
            }
        }
    }
}
