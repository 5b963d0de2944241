/*
 * Lets the user draw a freehand polyline on the active view's screen display and adds it as a line
 * graphic element. The first mouse-down starts a new-line feedback, and later mouse-downs and
 * left-button drags feed it points. A double-click or Enter stops it and turns the result into a
 * line element in the toolbar line colour, while Escape discards it. The feedback field is the
 * only state these handlers share, and null there means no line is in progress.
 */
namespace IXVOTEC.MSRP.ElementBuilder
{
    using System.Drawing;
    using System.Windows.Forms;

    using ESRI.ArcGIS.Geometry;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Display;

    using IXVOTEC.MSRP.BaseCommandAndTool;

    public class DrawFreeHandLineElement : BaseTool
    {
        /// <summary>
        /// The line being drawn, or null when none is in progress. It is created on the first
        /// mouse-down and reset to null after a double-click, Enter or Escape, so the next
        /// mouse-down starts a new line.
        /// </summary>
        private INewLineFeedback m_pNewLineFeedback;

        #region CommandProperties
        /// <summary>
        /// The cursor is given as the native handle of the icon, converted to an int.
        /// </summary>
        public override int Cursor
        {
            get
            {
                return ResToolBarIco.PointLineCousor.Handle.ToInt32();
            }
        }

        public override string Caption
        {
            get { return "绘制任意线注记"; }
        }

        public override string ClassName
        {
            get
            {
                return "DrawFreeHandLine";
            }
        }

        public override int CmdIndex
        {
            get { return 3; }
        }

        public override Bitmap GetBitmap
        {
            get
            {
                return ResToolBarBmp.DrawFreeHandLine;
            }
        }
        #endregion

        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            // Screen pixels are converted to map coordinates so the stored vertices are in map
            // units.
            IPoint pPoint = m_pActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);

            // The first click starts a new line at the click point; each later click adds a vertex
            // to it.
            if (m_pNewLineFeedback == null)
            {
                m_pNewLineFeedback = new NewLineFeedbackClass();
                m_pNewLineFeedback.Display = m_pActiveView.ScreenDisplay;
                m_pNewLineFeedback.Start(pPoint);
            }
            else
            {
                m_pNewLineFeedback.AddPoint(pPoint);
            }
        }

        public override void OnMouseMove(int button, int shift, int x, int y)
        {
            // Points are added only while the left button (button 1) is held, one vertex per move
            // event, so a drag traces the freehand path densely. Moves before any mouse-down are
            // ignored because there is no feedback yet.
            if (button == 1)
            {
                IPoint pPoint = m_pActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);

                if (m_pNewLineFeedback != null)
                {
                    m_pNewLineFeedback.AddPoint(pPoint);
                }
            }
        }

        public override void OnDblClick()
        {
            if (m_pNewLineFeedback != null)
            {
                // Stop ends the on-screen feedback and returns the polyline drawn so far.
                IPolyline pPolyline = m_pNewLineFeedback.Stop();

                // A null or empty result adds no element, but the feedback is still cleared below.
                if (pPolyline != null && !pPolyline.IsEmpty)
                {
                    // The line element's symbol is read, recoloured with the toolbar line colour
                    // and assigned back.
                    IElement pElement = new LineElementClass();
                    ILineElement pLineElement = pElement as ILineElement;
                    ILineSymbol pLineSymbol = pLineElement.Symbol;
                    pLineSymbol.Color = ElementToolBarDef.LineColor;
                    pLineElement.Symbol = pLineSymbol;

                    pElement.Geometry = pPolyline;

                    // The element is added at index 0 between two graphics-phase refreshes, so the
                    // view redraws with the line shown.
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                    m_pActiveView.GraphicsContainer.AddElement(pElement, 0);
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                }

                // Clearing the field lets the next mouse-down start a fresh line.
                m_pNewLineFeedback = null;
            }
        }

        public override void OnKeyDown(int keyCode, int shift)
        {
            // Enter finishes the line like a double-click, in the toolbar line colour.
            if (keyCode == (int)Keys.Enter)
            {
                if (m_pNewLineFeedback != null)
                {
                    IPolyline pPolyline = m_pNewLineFeedback.Stop();

                    if (pPolyline != null && !pPolyline.IsEmpty)
                    {
                        IElement pElement = new LineElementClass();
                        ILineElement pLineElement = pElement as ILineElement;
                        ILineSymbol pLineSymbol = pLineElement.Symbol;
                        pLineSymbol.Color = ElementToolBarDef.LineColor;
                        pLineElement.Symbol = pLineSymbol;
                        pElement.Geometry = pPolyline;

                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                        m_pActiveView.GraphicsContainer.AddElement(pElement, 0);
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                    }

                    m_pNewLineFeedback = null;
                }
            }

            // Escape stops the feedback and discards the geometry without adding an element.
            if (keyCode == (int)Keys.Escape)
            {
                if (m_pNewLineFeedback != null)
                {
                    // The polyline returned by Stop is ignored here.
                    m_pNewLineFeedback.Stop();

                    m_pNewLineFeedback = null;
                }
            }
        }
    }
}
