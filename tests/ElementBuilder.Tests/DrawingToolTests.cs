using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using IXVOTEC.MSRP.ElementBuilder;
using Xunit;

namespace ElementBuilder.Tests
{
    public class DrawingToolTests
    {
        [Fact]
        public void PointToolAddsAMarkerAtTheClickInTheMarkerColour()
        {
            using (var host = new MapHost())
            {
                host.Pick(new DrawPointElement());
                host.Map.Down(100, 50);
                IElement element = Assert.Single(host.Elements);
                var point = (IPoint)element.Geometry;
                Assert.Equal(100, point.X, 6);
                Assert.Equal(250, point.Y, 6);
                Assert.Equal(ElementToolBarDef.MarkerColor.RGB, ((IMarkerElement)element).Symbol.Color.RGB);
            }
        }
    }
}
