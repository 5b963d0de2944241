/*
 * Tool that turns a dragged rectangle on the active view into an ellipse-shaped polygon graphic
 * element. On mouse-down it tracks a rubber-band envelope and builds a full elliptic arc that fits
 * inside it. It wraps that arc as the single segment of a polygon and fixes the ring's
 * orientation. Last, it adds a polygon element, filled and outlined with the toolbar colours, to
 * the view's graphics container.
 */
namespace IXVOTEC.MSRP.ElementBuilder
{
    using System;

    using System.Drawing;

    using ESRI.ArcGIS.Geometry;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Display;

    using IXVOTEC.MSRP.BaseCommandAndTool;

    public class DrawEllipticArcElement : BaseTool
    {
        #region CommandProperties
        public override int CmdIndex
        {
            get { return 8; }
        }

        public override string Caption
        {
            get { return "绘制椭圆注记"; }
        }

        public override string ClassName
        {
            get
            {
                return "DrawEllipticArcElement";
            }
        }

        public override Bitmap GetBitmap
        {
            get
            {
                return ResToolBarBmp.DrawEllipticArcElement;
            }
        }

        public override bool IsFlowSeparator
        {
            get
            {
                return true;
            }
        }
        #endregion

        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            IRubberBand pRubberEnvelope = new RubberEnvelopeClass();
            IEnvelope pEnvelope = pRubberEnvelope.TrackNew(m_pActiveView.ScreenDisplay, null) as IEnvelope;
            // A click without a drag gives no box to fit an ellipse in.
            if (pEnvelope == null || pEnvelope.IsEmpty || pEnvelope.Width == 0 || pEnvelope.Height == 0) return;
            IPoint pCenterPoint = new PointClass();
            // The centre is the middle of the envelope: lower-left (2, 3) with width 10 and height
            // 4 gives centre (7, 5).
            pCenterPoint.X = pEnvelope.LowerLeft.X + pEnvelope.Width / 2;
            pCenterPoint.Y = pEnvelope.LowerLeft.Y + pEnvelope.Height / 2;

            IEllipticArc pEllipticArc = new EllipticArcClass();
            // The semi-major axis must lie along the longer side. A wider box gets no rotation,
            // semi-major half the width and ratio height/width. A taller box is turned a quarter
            // turn with semi-major half the height. For width 10 and height 4, semi-major is 5 and
            // the ratio is 0.4, so semi-minor is 2. From-angle 0 and a central angle of 2π make
            // the arc a closed, full ellipse.
            if (pEnvelope.Width > pEnvelope.Height)
                pEllipticArc.PutCoordsByAngle(false, pCenterPoint, 0, 2 * Math.PI, 0, pEnvelope.Width / 2, pEnvelope.Height / pEnvelope.Width);
            else
                pEllipticArc.PutCoordsByAngle(true, pCenterPoint, 0, 2 * Math.PI, Math.PI / 2, pEnvelope.Height / 2, pEnvelope.Width / pEnvelope.Height);

            // The closed arc becomes the polygon's only segment, so the ring is exactly the
            // ellipse; Type.Missing leaves the before/after positions unset, so the segment is
            // appended.
            ISegmentCollection pSegmentCollection = new PolygonClass() as ISegmentCollection;
            object missing = Type.Missing;
            pSegmentCollection.AddSegment(pEllipticArc as ISegment, ref missing, ref missing);

            IArea pArea = pSegmentCollection as IArea;
            // A negative area means the ring runs opposite to the orientation the polygon needs;
            // reversing it makes the area positive, so the ellipse fills as an exterior ring.
            if (pArea.Area < 0)
            {
                IPolygon pPolygon = pSegmentCollection as IPolygon;
                pPolygon.ReverseOrientation();
            }

            IFillShapeElement pFillShapeElement = new PolygonElementClass();
            // The fill symbol and its outline are read, recoloured and assigned back: the outline
            // into the fill symbol first, then the fill symbol into the element.
            IFillSymbol pFillSymbol = pFillShapeElement.Symbol;
            pFillSymbol.Color = ElementToolBarDef.FillColor;
            ILineSymbol pLineSymbol = pFillSymbol.Outline;
            pLineSymbol.Color = ElementToolBarDef.LineColor;
            pFillSymbol.Outline = pLineSymbol;
            pFillShapeElement.Symbol = pFillSymbol;

            IElement pElement = pFillShapeElement as IElement;
            pElement.Geometry = pSegmentCollection as IGeometry;

            // The element goes in at index 0 of the graphics container between two graphics-phase
            // refreshes, so the view redraws with the new ellipse shown.
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            m_pActiveView.GraphicsContainer.AddElement(pElement, 0);
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
        }
    }
}
