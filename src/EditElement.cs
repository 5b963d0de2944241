/*
 * Lets the user pick graphics elements in the focus map and edit them with the mouse: move point,
 * line, rectangle and polygon elements, drag line and polygon vertices, resize rectangles, and
 * delete with the Delete key. OnMouseMove hover-tests the selected element and sets the shared
 * flags m_IsCanMove, m_IsVertexSelect and m_IsInTol plus the cursor. OnMouseDown reads those flags
 * to start a display feedback, OnMouseMove drags it, and OnMouseUp stops it and writes the
 * geometry back. A right-button release instead enables items of a context menu built in
 * CreateMore. Colour-toolbar events recolour the selected element's symbol.
 */
using System;
using System.Windows.Forms;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using IXVOTEC.MSRP.BaseCommandAndTool;
using IXVOTEC.MSRP.MapLayerManagerLib;

namespace IXVOTEC.MSRP.ElementBuilder
{
    /// <summary>
    /// CreateMore must run before any mouse event, since it sets m_pScreenDisplay and each mouse
    /// handler converts pixels to map points through it.
    /// </summary>
    public class EditElement : BaseTool
    {

        /// <summary>
        /// Assigned only in CreateMore, from the active view's screen display.
        /// </summary>
        private IScreenDisplay m_pScreenDisplay = null;
        /// <summary>
        /// Feedback for dragging a whole element. OnMouseDown picks its concrete class (point,
        /// line, envelope or polygon move feedback) from the selected geometry, and OnMouseUp casts
        /// it back to the matching interface to Stop it. It is null whenever no whole-element drag
        /// is running.
        /// </summary>
        private IDisplayFeedback m_pDisplayFeedback = null;
        /// <summary>
        /// The single element being edited. It is assigned only from GetHitElement results and is
        /// cleared on a miss or a delete; most handlers return early or do nothing while it is
        /// null.
        /// </summary>
        private IElement m_pElement = null;
        /// <summary>
        /// Assigned only in GetHitElement, from the focus map. Because m_pElement is only ever set
        /// from that method's result, the container is available whenever an element is selected.
        /// </summary>
        private IGraphicsContainer m_pGraphicsContainer = null;
        /// <summary>
        /// Holds every element found by the last GetHitElement, not just the first one; the four
        /// draw-order menu commands pass this whole set.
        /// </summary>
        private IEnumElement m_pEnumElement = null; //保存鼠标位置的Element集合
        /// <summary>
        /// Map point of the right-button release that opened the menu with 插入节点 enabled;
        /// mnuAddNode_Click inserts the new vertex there.
        /// </summary>
        private IPoint m_pNewPoint = null;
        /// <summary>
        /// Non-null only between the press that starts a polygon vertex drag and the left release
        /// that stops it.
        /// </summary>
        private IPolygonMovePointFeedback m_pPolygonMovePF = null; //多边形结点移动反馈接口
        private ILineMovePointFeedback m_pLineMovePF = null;   //线元素移动结点反馈接口
        private IResizeEnvelopeFeedback m_pResEnvelopeFB = null; //矩形元素移动结点的反馈接口

        /// <summary>
        /// Segment index reported by the last vertex hit test in OnMouseMove. OnMouseDown passes it
        /// as the vertex index to the line and polygon point-move feedbacks, and
        /// mnuDeleteNode_Click removes the point at that index.
        /// </summary>
        Int32 m_lngSegIndex = 0;   //顶点索引
        /// <summary>
        /// True when the cursor lies within the tighter Width/200 band of a line, rectangle or
        /// polygon outline. It blocks reselection in OnMouseDown and decides whether OnMouseUp
        /// offers node insertion.
        /// </summary>
        Boolean m_IsInTol = false;
        /// <summary>
        /// True while the last hover test put the cursor close enough to drag the whole element.
        /// </summary>
        Boolean m_IsCanMove = false;
        /// <summary>
        /// True while the cursor is on a vertex, or for rectangles on or near the boundary; a left
        /// press then starts a vertex drag or resize instead of a whole-element move.
        /// </summary>
        Boolean m_IsVertexSelect = false;
        /// <summary>
        /// Icon handle returned through Cursor; the handlers switch it between the normal, move,
        /// vertex and resize icons.
        /// </summary>
        Int32 m_MouseCursor;
        /// <summary>
        /// Set when a right release shows the context menu for line, rectangle and polygon
        /// elements. The next OnMouseDown sees it, skips starting any left-button drag and then
        /// clears it, so the click that dismisses the menu doesn't drag the element.
        /// </summary>
        Boolean m_IsRightButtonDown = false;
        /// <summary>
        /// Screen position of the last mouse release, where the context menu is shown.
        /// </summary>
        System.Drawing.Point m_MDPoint;


        public EditElement()
        {
        }

        #region ICommand Members

        public override int CmdIndex
        {
            get { return 11; }
        }

        public override System.Drawing.Bitmap GetBitmap
        {
            get { return ResToolBarBmp.EditElement; }
        }

        public override string ClassName
        {
            get { return "EditElement"; }
        }

        public override string Caption
        {
            get { return "编辑注记"; }
        }

        #endregion

        #region ITool Members

        /// <summary>
        /// Returns whatever handle the mouse handlers last stored in m_MouseCursor; CreateMore sets
        /// the starting normal icon.
        /// </summary>
        public override int Cursor
        {
            get
            {
                return m_MouseCursor;
            }
        }

        /// <summary>
        /// Detaches the three colour-toolbar handlers that CreateMore attached, so colour picks
        /// made while another tool is active no longer recolour the element this tool last
        /// selected.
        /// </summary>
        public override bool Deactivate()
        {
            ElementToolBarDef.OnMarkerColorChange -= new SelectColorChangeDele(ColorToolBarDef_OnSelectMarkerColorChange);
            ElementToolBarDef.OnLineColorChange -= new SelectColorChangeDele(ColorToolBarDef_OnSelectLineColorChange);
            ElementToolBarDef.OnFillColorChange -= new SelectColorChangeDele(ColorToolBarDef_OnSelectFillColorChange);
            return base.Deactivate();
        }

        /// <summary>
        /// The Delete key removes the selected element from the container, resets the cursor and
        /// clears the selection. The view is refreshed before and after, so both the old drawing
        /// and the result get redrawn.
        /// </summary>
        public override void OnKeyDown(int keyCode, int shift)
        {
            // 删除元素
            if (keyCode == (int)Keys.Delete && m_pElement != null)
            {
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null); 
                m_pGraphicsContainer.DeleteElement(m_pElement);
                m_MouseCursor = ResIco.wsnormal.Handle.ToInt32();
                m_pElement = null;
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null); 
            }
        }

        /// <summary>
        /// Dispatches on the kind of the selected element. With a selection, a left press starts
        /// the feedback that the last hover test armed, or tries to reselect when nothing was
        /// armed; without a selection it only hit-tests. Text elements can only be reselected here,
        /// never dragged.
        /// </summary>
        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            // Map point of the press is kept in m_pMouseDownPoint so OnMouseUp can tell a plain
            // click from a drag.
            IPoint pPoint = m_pScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
            m_pMouseDownPoint = pPoint;
            IElement hitElement;

            // The colour toolbar is synced to a hit element only in the no-selection branch below;
            // reselecting from an existing selection leaves the toolbar as it was.
            if (m_pElement != null)
            {
                IGeometry pGeometry = m_pElement.Geometry;
                // Text is tested before geometry because a text element also has a point geometry
                // and would otherwise fall into the point branch.
                if (m_pElement is ITextElement) // 文字元素
                {
                    if (button == 1) // 左键重新选择元素
                    {
                        hitElement = GetHitElement(pPoint);
                        if (hitElement != null)
                        {
                            m_pElement = hitElement;
                            // Re-runs the hover test at the same position for the newly selected
                            // element, so the move and vertex flags and the cursor match it before
                            // the next press.
                            OnMouseMove(button, shift, x, y);
                        }
                        else
                        {
                            m_pElement = null;
                        }
                    }
                }
                else if (pGeometry is IPoint) // 点元素
                {
                    // A point has no vertex mode; only m_IsCanMove, set when the cursor is within
                    // Width/200 of the point, arms a move.
                    if (m_IsCanMove && button == 1 && !m_IsRightButtonDown) // 开始移动点
                    {
                        // The press point is the feedback's anchor, so later MoveTo calls shift
                        // the point by the cursor's offset from here.
                        m_pDisplayFeedback = new MovePointFeedbackClass();
                        m_pDisplayFeedback.Display = m_pScreenDisplay;
                        IMovePointFeedback pMovePF = m_pDisplayFeedback as IMovePointFeedback;
                        pMovePF.Start(pGeometry as IPoint, pPoint);
                    }
                    else if (!m_IsCanMove && button == 1 && !m_IsRightButtonDown) // 重新选择元素
                    {
                        hitElement = GetHitElement(pPoint);
                        if (hitElement != null)
                        {
                            m_pElement = hitElement;
                            OnMouseMove(button, shift, x, y);
                        }
                        else
                        {
                            m_pElement = null;
                        }
                    }
                }
                else if (pGeometry is IPolyline) // 线元素
                {
                    // A vertex drag takes priority over a whole-line move. The polyline hover test
                    // never sets both flags at once, so at most one feedback is started.
                    if (m_IsVertexSelect && button == 1 && !m_IsRightButtonDown) // 开始移动结点
                    {
                        IPolyline pPolyline = (IPolyline)pGeometry;
                        m_pLineMovePF = new LineMovePointFeedbackClass();
                        m_pLineMovePF.Display = m_pScreenDisplay;
                        // m_lngSegIndex, from the last hover hit test, tells the feedback which
                        // vertex follows the cursor.
                        m_pLineMovePF.Start(pPolyline, m_lngSegIndex, pPoint);
                    }
                    else if (m_IsCanMove && button == 1 && !m_IsRightButtonDown) // 开始移动线元素
                    {
                        m_pDisplayFeedback = new MoveLineFeedbackClass();
                        m_pDisplayFeedback.Display = m_pScreenDisplay;
                        IMoveLineFeedback pMovePF = (IMoveLineFeedback)m_pDisplayFeedback;
                        pMovePF.Start((IPolyline)pGeometry, pPoint);
                    }
                    // Reselection runs for any button, but only when the cursor was neither on a
                    // vertex, nor in the move zone, nor inside the tight tolerance band.
                    if (!m_IsVertexSelect && !m_IsCanMove && !m_IsInTol) // 重新选择元素
                    {
                        hitElement = GetHitElement(pPoint);
                        if (hitElement != null)
                        {
                            m_pElement = hitElement;
                            OnMouseMove(button, shift, x, y);
                        }
                        else
                        {
                            m_pElement = null;
                        }
                    }
                }
                else if (m_pElement is IRectangleElement || pGeometry is IEnvelope) // 矩形元素
                {
                    // Here reselection comes before the resize and move checks, so flags that the
                    // re-run hover test sets for a newly hit element are read by the checks below
                    // during the same press.
                    if (!m_IsVertexSelect && !m_IsCanMove && !m_IsInTol) // 重新选择元素
                    {
                        hitElement = GetHitElement(pPoint);
                        if (hitElement != null)
                        {
                            m_pElement = hitElement;
                            OnMouseMove(button, shift, x, y);
                        }
                        else
                        {
                            m_pElement = null;
                        }
                    }
                    if (m_IsVertexSelect && button == 1 && !m_IsRightButtonDown) // 开始改变矩形大小
                    {
                        // The resize feedback starts from the element's envelope and the press
                        // point, which the hover test placed on a corner or near the boundary.
                        IEnvelope pEnvelope = m_pElement.Geometry.Envelope;
                        m_pResEnvelopeFB = new ResizeEnvelopeFeedbackClass();
                        m_pResEnvelopeFB.Display = m_pScreenDisplay;
                        m_pResEnvelopeFB.Start(pEnvelope, pPoint);
                        IRubberBand pRubberBand = new RubberEnvelopeClass();
                        pRubberBand.TrackExisting(m_pScreenDisplay, null, m_pElement.Geometry);
                    }
                    else if (m_IsCanMove && button == 1 && !m_IsRightButtonDown) // 开始移动矩形元素
                    {
                        // A whole-rectangle move drags the envelope of the geometry rather than
                        // the geometry itself.
                        m_pDisplayFeedback = new MoveEnvelopeFeedbackClass();
                        m_pDisplayFeedback.Display = m_pScreenDisplay;
                        IMoveEnvelopeFeedback pMovePF = (IMoveEnvelopeFeedback)m_pDisplayFeedback;
                        pMovePF.Start(pGeometry.Envelope, pPoint);
                    }
                }
                else if (pGeometry is Polygon) // 多边形元素
                {
                    // As for lines, a vertex drag is preferred to a whole-polygon move and
                    // reselection is tried only when no edit was armed.
                    if (m_IsVertexSelect && button == 1 && !m_IsRightButtonDown) // 开始移动多边形结点
                    {
                        IPolygon pPolygon = (IPolygon)pGeometry;
                        m_pPolygonMovePF = new PolygonMovePointFeedbackClass();
                        m_pPolygonMovePF.Display = m_pScreenDisplay;
                        m_pPolygonMovePF.Start(pPolygon, m_lngSegIndex, pPoint);
                    }
                    else if (m_IsCanMove && button == 1 && !m_IsRightButtonDown) // 开始移动多边形元素
                    {
                        m_pDisplayFeedback = new MovePolygonFeedbackClass();
                        m_pDisplayFeedback.Display = m_pScreenDisplay;
                        IMovePolygonFeedback pMovePF = (IMovePolygonFeedback)m_pDisplayFeedback;
                        pMovePF.Start((IPolygon)pGeometry, pPoint);
                    }
                    if (!m_IsVertexSelect && !m_IsCanMove && !m_IsInTol) // 重新选择元素
                    {
                        hitElement = GetHitElement(pPoint);
                        if (hitElement != null)
                        {
                            m_pElement = hitElement;
                            OnMouseMove(button, shift, x, y);
                        }
                        else
                        {
                            m_pElement = null;
                        }
                    }
                }
            }
            else
            {
                // With no selection, a press of any button hit-tests; GetHitElement also lets the
                // user drag a selection box from here.
                hitElement = GetHitElement(pPoint);
                if (hitElement != null)
                {
                    m_pElement = hitElement;
                    UpDateColorToolBar(hitElement);
                }
                else
                {
                    m_pElement = null;
                }
            }

            // Cleared after the checks above have read it, so only the one press right after a
            // context menu is suppressed.
            if (m_IsRightButtonDown)
            {
                m_IsRightButtonDown = false;
            }
        }

        /// <summary>
        /// 根据选中元素的符号更新颜色工具条
        /// </summary>
        private void UpDateColorToolBar(IElement pElement)
        {
            // Marker and line elements update only their own toolbar entry; a fill-shape element
            // updates both the line entry (from its outline) and the fill entry. Any other element
            // kind, text included, leaves the toolbar unchanged.
            if (pElement is IMarkerElement)
            {
                IMarkerElement pMarkerElement = pElement as IMarkerElement;
                IMarkerSymbol pMarkerSymbol = pMarkerElement.Symbol;
                ElementToolBarDef.MarkerColor = pMarkerSymbol.Color;
                ElementToolBarDef.MarkerToolStripItem.SelectedColor = MapLayerAOUtil.ConvertEsriColorToDotNetColor(pMarkerSymbol.Color);
            }
            else if (pElement is ILineElement)
            {
                ILineElement pLineElement = pElement as ILineElement;
                ILineSymbol pLineSymbol = pLineElement.Symbol;
                ElementToolBarDef.LineColor = pLineSymbol.Color;
                ElementToolBarDef.LineToolStripItem.SelectedColor = MapLayerAOUtil.ConvertEsriColorToDotNetColor(pLineSymbol.Color);
            }
            else if (pElement is IFillShapeElement)
            {
                IFillShapeElement pFillShapeElement = pElement as IFillShapeElement;
                IFillSymbol pFillSymbol = pFillShapeElement.Symbol;
                ILineSymbol pLineSymbol = pFillSymbol.Outline;
                ElementToolBarDef.LineColor = pLineSymbol.Color;
                ElementToolBarDef.FillColor = pFillSymbol.Color;
                ElementToolBarDef.LineToolStripItem.SelectedColor = MapLayerAOUtil.ConvertEsriColorToDotNetColor(pLineSymbol.Color);
                ElementToolBarDef.FillToolStripItem.SelectedColor = MapLayerAOUtil.ConvertEsriColorToDotNetColor(pFillSymbol.Color);
            }
        }

        /// <summary>
        /// Does two jobs. While a drag feedback exists and the left button is held, it forwards the
        /// map point to that feedback. Otherwise it hover-tests the selected element and sets the
        /// flags and cursor that OnMouseDown and OnMouseUp read. Tolerances scale with the visible
        /// extent: with a 3000-unit-wide view, Width/150 is 20 and Width/200 is 15 map units.
        /// </summary>
        public override void OnMouseMove(int button, int shift, int x, int y)
        {
            if (m_pElement == null)
                return;

            IGeometry pGeometry = m_pElement.Geometry;

            // 鼠标所在位置地图坐标
            IPoint pMapPoint = m_pScreenDisplay.DisplayTransformation.ToMapPoint(x, y);

            // Text elements get no hover flags, so they can only be reselected, restyled or
            // deleted.
            if (m_pElement is ITextElement) // 文字元素
            {
                return;
            }

            if (pGeometry is IPoint) // 检索是否进入到移动区域
            {
                if (m_pDisplayFeedback != null && button == 1) // 左键按下进行连续移动
                {
                    // The point follows the cursor until OnMouseUp stops the feedback and stores
                    // the result.
                    m_pDisplayFeedback.MoveTo(pMapPoint);
                    return;
                }
                // IsNearToFeature uses Width/200, so within 15 units of the point in a 3000-wide
                // view the element becomes movable.
                if (IsNearToFeature(pMapPoint, pGeometry as IPoint, m_pActiveView)) //单击左键移动
                {
                    m_MouseCursor = ResIco.cui_allMove.Handle.ToInt32();
                    m_IsCanMove = true;
                }
                else
                {
                    m_MouseCursor = ResIco.wsnormal.Handle.ToInt32();
                    m_IsCanMove = false;
                }
                return;
            }
            else if (pGeometry is IPolyline) //线要素和多边形的结点
            {
                // The vertex feedback is checked before the whole-line feedback, so if both were
                // set the vertex drag is the one that moves.
                if (m_pLineMovePF != null && button == 1) // 左键按下连续移动结点
                {
                    m_pLineMovePF.MoveTo(pMapPoint);
                    return;
                }
                if (m_pDisplayFeedback != null && button == 1) // 左键按下连续移动线元素
                {
                    m_pDisplayFeedback.MoveTo(pMapPoint);
                    return;
                }

                IPolyline pPolyline = pGeometry as IPolyline;
                IHitTest pHitTest = pPolyline as IHitTest;    // 用于判定接近顶点的碰撞

                IPoint pHitPoint = new PointClass(); // 最近的碰撞点
                double dblHitDist = -1;             // 最近碰撞点的距离
                Int32 intHitPartIndex = -1;         // 碰撞点所在线的部分索引
                Int32 intHitSegmentIndex = -1;      // 碰撞点所在线部分的线段索引
                Boolean blnRightSide = false;       // 碰撞点是否在线部件右边

                //生成容差范围大小的矩形--用tolerance
                bool blnHit = pHitTest.HitTest(pMapPoint,
                   m_pActiveView.Extent.Width / 150,
                   esriGeometryHitPartType.esriGeometryPartVertex,
                   pHitPoint, ref dblHitDist,
                   ref intHitPartIndex, ref intHitSegmentIndex, ref blnRightSide);
                // HitTest searched vertices only, within Width/150; on a hit the segment index it
                // reports becomes the vertex index later used for dragging or deleting.
                if (blnHit)
                {
                    m_lngSegIndex = intHitSegmentIndex;
                    m_IsVertexSelect = true;
                    m_IsCanMove = false;
                    m_IsInTol = false;
                    m_MouseCursor = ResIco.moveico.Handle.ToInt32();
                    return;
                }
                else//移动线要素元素
                {
                    m_IsVertexSelect = false;
                    // Not on a vertex: the move zone uses the wider Width/150, while m_IsInTol
                    // below uses Width/200. With width 3000, a cursor 17 units from the line gives
                    // m_IsCanMove true but m_IsInTol false; at 10 units both are true.
                    double dblMinDis = GetDistanceBetweenTwoGeo(pGeometry, pMapPoint);

                    if (dblMinDis < m_pActiveView.Extent.Width / 150)
                    {
                        m_MouseCursor = ResIco.cui_allMove.Handle.ToInt32();
                        m_IsCanMove = true;
                        // pGeometry and pPolyline are the same object, so this measures the same
                        // distance again against the tighter bound.
                        if (GetDistanceBetweenTwoGeo(pPolyline, pMapPoint) < m_pActiveView.Extent.Width / 200)
                            m_IsInTol = true;
                        else
                            m_IsInTol = false;
                        return;
                    }
                    else
                    {
                        m_IsCanMove = false;
                        m_IsInTol = false;
                        m_MouseCursor = ResIco.wsnormal.Handle.ToInt32();
                        return;
                    }
                }
            }
            else if ((pGeometry is IEnvelope) || m_pElement is IRectangleElement) // 矩形元素
            {
                // A resize in progress is forwarded before a move in progress, matching the order
                // in which OnMouseUp stops them.
                if (m_pResEnvelopeFB != null && button == 1) // 左键按下连续移动元素
                {
                    m_pResEnvelopeFB.MoveTo(pMapPoint);
                    return;
                }

                if (m_pDisplayFeedback != null && button == 1) // 左键按下连续移动元素
                {
                    m_pDisplayFeedback.MoveTo(pMapPoint);
                    return;
                }

                // Vertex testing runs on the envelope of the geometry, so the hit points are its
                // four corners.
                IEnvelope pEnvelope = pGeometry.Envelope;
                IHitTest pHitTest = pEnvelope as IHitTest;    // 用于判定接近顶点的碰撞
                IPoint pHitPoint = new PointClass(); // 最近的碰撞点
                double dblHitDist = -1;             // 最近碰撞点的距离
                Int32 intHitPartIndex = -1;         // 碰撞点所在线的部分索引
                Int32 intHitSegmentIndex = -1;      // 碰撞点所在线部分的线段索引
                Boolean blnRightSide = false;       // 碰撞点是否在线部件右边

                //生成容差范围大小的矩形--用tolerance
                bool blnHit = pHitTest.HitTest(pMapPoint,
                    m_pActiveView.Extent.Width / 200,
                    esriGeometryHitPartType.esriGeometryPartVertex,
                    pHitPoint, ref dblHitDist,
                    ref intHitPartIndex, ref intHitSegmentIndex, ref blnRightSide);
                // For envelopes the vertex tolerance is the tighter Width/200, unlike the
                // Width/150 used for lines and polygons.
                if (blnHit)
                {
                    m_lngSegIndex = intHitSegmentIndex;
                    m_IsVertexSelect = true;
                    m_IsCanMove = false;
                    m_IsInTol = false;
                    // The resize cursor is chosen by the corner that was hit.
                    if (pHitPoint.X == pEnvelope.UpperLeft.X && pHitPoint.Y == pEnvelope.UpperLeft.Y ||
                        (pHitPoint.X == pEnvelope.LowerRight.X && pHitPoint.Y == pEnvelope.LowerRight.Y))
                    {
                        // Upper-left and lower-right share one diagonal cursor, upper-right and
                        // lower-left the other; the hit point is a returned corner, so exact
                        // equality is expected. If no corner compares equal, the cursor keeps its
                        // previous icon.
                        m_MouseCursor = ResIco.ReziseLowerRightEvelope.Handle.ToInt32();
                    }
                    else if (pHitPoint.X == pEnvelope.UpperRight.X && pHitPoint.Y == pEnvelope.UpperRight.Y ||
                        (pHitPoint.X == pEnvelope.LowerLeft.X && pHitPoint.Y == pEnvelope.LowerLeft.Y))
                    {
                        m_MouseCursor = ResIco.ReziseLowerLeftEvelope.Handle.ToInt32();
                    }
                    return;
                }
                else//移动矩形元素元素
                {
                    m_IsVertexSelect = false;
                    // Inside the rectangle ReturnDistance is zero, so the move zone is the whole
                    // interior plus a Width/200 margin outside.
                    double dblMinDis = GetDistanceBetweenTwoGeo(pGeometry, pMapPoint);

                    if (dblMinDis < m_pActiveView.Extent.Width / 200)
                    {
                        m_MouseCursor = ResIco.cui_allMove.Handle.ToInt32();
                        m_IsCanMove = true;
                        if (GetDistanceToBoundary(pGeometry as IPolygon, pMapPoint) < m_pActiveView.Extent.Width / 200)
                        {
                            m_IsInTol = true;
                            // Near the boundary the rectangle is also put in vertex mode, so a
                            // left press there starts a resize instead of a move.
                            m_IsVertexSelect = true;
                        }
                        else
                            m_IsInTol = false;
                        return;
                    }
                    else
                    {
                        m_IsCanMove = false;
                        m_IsInTol = false;
                        m_MouseCursor = ResIco.wsnormal.Handle.ToInt32();
                        return;
                    }
                }
            }
            else if (pGeometry is IPolygon)
            {
                // As for lines, a vertex drag is forwarded before a whole-polygon drag.
                if (m_pPolygonMovePF != null && button == 1) // 左键按下连续移动多边形结点
                {
                    m_pPolygonMovePF.MoveTo(pMapPoint);
                    return;
                }

                if (m_pDisplayFeedback != null && button == 1) // 左键按下连续移动元素
                {
                    m_pDisplayFeedback.MoveTo(pMapPoint);
                    return;
                }

                IPolygon pPolygon = pGeometry as IPolygon;
                IHitTest pHitTest = pPolygon as IHitTest;    // 用于判定接近顶点的碰撞
                IPoint pHitPoint = new PointClass(); // 最近的碰撞点
                double dblHitDist = -1;              // 最近碰撞点的距离
                Int32 intHitPartIndex = -1;          // 碰撞点所在线的部分索引
                Int32 intHitSegmentIndex = -1;       // 碰撞点所在线部分的线段索引
                Boolean blnRightSide = false;        // 碰撞点是否在线部件右边

                //生成容差范围大小的矩形--用tolerance
                bool blnHit = pHitTest.HitTest(pMapPoint,
                    m_pActiveView.Extent.Width / 150,
                    esriGeometryHitPartType.esriGeometryPartVertex,
                    pHitPoint, ref dblHitDist,
                    ref intHitPartIndex, ref intHitSegmentIndex, ref blnRightSide);
                // Vertex tolerance is Width/150, as for lines, while the move zone below uses
                // Width/200.
                if (blnHit)
                {
                    m_lngSegIndex = intHitSegmentIndex;
                    m_IsVertexSelect = true;
                    m_IsCanMove = false;
                    m_IsInTol = false;
                    m_MouseCursor = ResIco.moveico.Handle.ToInt32();
                    return;
                }
                else//移动多边形元素元素
                {
                    m_IsVertexSelect = false;
                    double dblMinDis = GetDistanceBetweenTwoGeo(pGeometry, pMapPoint);

                    // Because ReturnDistance is zero anywhere inside, any cursor inside the
                    // polygon, or up to Width/200 outside it, can start a move.
                    if (dblMinDis < m_pActiveView.Extent.Width / 200)
                    {

                        m_MouseCursor = ResIco.cui_allMove.Handle.ToInt32();
                        m_IsCanMove = true;
                        // Inside the polygon dblMinDis is zero, so this extra test on the outline
                        // decides whether "插入节点" is offered. Only points within Width/200 of an
                        // edge qualify.
                        if (GetDistanceToBoundary(pPolygon, pMapPoint) < m_pActiveView.Extent.Width / 200)
                            m_IsInTol = true;
                        else
                            m_IsInTol = false;
                        return;
                    }
                    else
                    {
                        m_IsCanMove = false;
                        m_IsInTol = false;
                        m_MouseCursor = ResIco.wsnormal.Handle.ToInt32();
                        return;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Ends what OnMouseDown started. A left release stops the active feedback, writes its
        /// geometry into the element and updates it in the container. A right release enables the
        /// context-menu items that fit the last hover state and shows the menu at the release
        /// position.
        /// </summary>
        public override void OnMouseUp(int button, int shift, int x, int y)
        {
            IPoint point = m_pScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
            // Kept so the context menu opens where the button was released.
            m_MDPoint = new System.Drawing.Point(x, y);

            // 左键单击未移动时不做处理: a feedback that the press started is dropped
            if (m_pElement != null && button == 1 &&
                Math.Abs(point.X - m_pMouseDownPoint.X) < 0.01f &&
                Math.Abs(point.Y - m_pMouseDownPoint.Y) < 0.01f)
            {
                // The feedbacks are discarded without Stop, so the element's geometry stays
                // unchanged. The test compares map units: a release that differs from the press by
                // less than 0.01 in both X and Y counts as no movement.
                m_pDisplayFeedback = null;
                m_pLineMovePF = null;
                m_pPolygonMovePF = null;
                m_pResEnvelopeFB = null;
                return;
            }

            if (m_pElement == null)
                return;

            IGeometry pGeometry = m_pElement.Geometry;
            // Text elements: a right release offers only deletion and symbol setting, with no node
            // items.
            if (m_pElement is ITextElement)
            {
                if (button == 2) // 右键
                {
                    mnuAddNode.Enabled = false;
                    mnuDeleteNode.Enabled = false;
                    mnuDeleteElement.Enabled = true;
                    mnuSymbolSetting.Enabled = true;

                    m_RightButton.Show(m_pMapControl, m_MDPoint);
                }
                return;
            }
            else if (pGeometry is IPoint)
            {
                // For points, only the whole-element move feedback can be active.
                if (button == 1) // 左键放开--结束当前移动元素(点)并保存
                {
                    if (m_pDisplayFeedback != null)
                    {
                        IMovePointFeedback pMovePF = m_pDisplayFeedback as IMovePointFeedback;
                        IGeometry pFbGeometry = pMovePF.Stop();

                        // Stop returns the geometry at the last dragged position; assigning it and
                        // calling UpdateElement is what makes the move persist in the container.
                        m_pElement.Geometry = pFbGeometry;
                        m_pGraphicsContainer.UpdateElement(m_pElement);

                        m_pDisplayFeedback = null;
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null); 
                    }
                }
                else if (button == 2) // 右键
                {
                    mnuAddNode.Enabled = false;
                    mnuDeleteNode.Enabled = false;
                    mnuDeleteElement.Enabled = false;
                    mnuSymbolSetting.Enabled = true;
                    // The menu appears only when the last hover test found the cursor on the
                    // point. The flag and cursor are reset, and unlike the other shapes
                    // m_IsRightButtonDown is not set here.
                    if (m_IsCanMove)
                    {
                        m_IsCanMove = false;
                        m_MouseCursor = ResIco.wsnormal.Handle.ToInt32();
                        mnuDeleteElement.Enabled = true;
                        m_RightButton.Show(m_pMapControl, m_MDPoint);
                    }
                }
                return;
            }
            else if (pGeometry is IPolyline)
            {
                // A vertex drag is ended before a whole-line drag, and each branch returns after
                // the first feedback it finds.
                if (button == 1) // 左键放开--结束当前移动元素(线或结点)并保存
                {
                    if (m_pLineMovePF != null)
                    {
                        IGeometry pFbGeometry = m_pLineMovePF.Stop();
                        m_pElement.Geometry = pFbGeometry;
                        m_pGraphicsContainer.UpdateElement(m_pElement);

                        m_pLineMovePF = null;
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null); 
                        return;
                    }
                    if (m_pDisplayFeedback != null)
                    {
                        IMoveLineFeedback pMovePF = m_pDisplayFeedback as IMoveLineFeedback;
                        IGeometry pFbGeometry = pMovePF.Stop();

                        m_pElement.Geometry = pFbGeometry;
                        m_pGraphicsContainer.UpdateElement(m_pElement);

                        m_pDisplayFeedback = null;
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null); 
                        return;
                    }
                }
                else if (button == 2) // 右键
                {
                    // Every item is disabled first, and then only the ones matching the hover
                    // state are enabled: on a vertex, delete node; within Width/200 of the line,
                    // insert node at this release point plus delete element; otherwise delete
                    // element and bring to front.
                    mnuAddNode.Enabled = false;
                    mnuDeleteNode.Enabled = false;
                    mnuDeleteElement.Enabled = false;
                    mnuBringToFront.Enabled = false;
                    mnuSymbolSetting.Enabled = true;

                    if (m_IsVertexSelect)
                    {
                        mnuDeleteNode.Enabled = true;
                    }
                    else
                    {
                        if (m_IsInTol)
                        {
                            m_pNewPoint = point;
                            mnuAddNode.Enabled = true;
                            mnuDeleteElement.Enabled = true;
                        }
                        else
                        {
                            mnuDeleteElement.Enabled = true;
                            mnuBringToFront.Enabled = true;
                        }
                    }
                    m_IsRightButtonDown = true;
                    m_RightButton.Show(m_pMapControl, m_MDPoint);
                    return;
                }
            }
            else if ((pGeometry is IEnvelope) || m_pElement is IRectangleElement) // 矩形元素
            {
                // Same order as for lines: a resize feedback is stopped before a move feedback.
                if (button == 1) // 左键放开--结束当前移动元素(多边形或结点)并保存
                {
                    if (m_pResEnvelopeFB != null)
                    {
                        IGeometry pFbGeometry = m_pResEnvelopeFB.Stop();
                        m_pElement.Geometry = pFbGeometry;
                        m_pGraphicsContainer.UpdateElement(m_pElement);

                        m_pResEnvelopeFB = null;
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null); 
                        return;
                    }

                    if (m_pDisplayFeedback != null)
                    {
                        IMoveEnvelopeFeedback pMovePF = m_pDisplayFeedback as IMoveEnvelopeFeedback;
                        IGeometry pFbGeometry = pMovePF.Stop();

                        m_pElement.Geometry = pFbGeometry;
                        m_pGraphicsContainer.UpdateElement(m_pElement);

                        m_pDisplayFeedback = null;
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null); 
                        return;
                    }
                }
                else if (button == 2) // 右键
                {
                    // Rectangles never enable node insertion or deletion. Delete and
                    // bring-to-front are enabled when the cursor was on a corner, near the
                    // boundary or inside the move zone; otherwise the menu shows only the items
                    // these branches leave untouched.
                    mnuAddNode.Enabled = false;
                    mnuDeleteNode.Enabled = false;
                    mnuDeleteElement.Enabled = false;
                    mnuSymbolSetting.Enabled = true;
                    if (m_IsVertexSelect)
                    {
                        mnuDeleteElement.Enabled = true;
                        mnuBringToFront.Enabled = true;
                        m_IsRightButtonDown = true;
                        m_RightButton.Show(m_pMapControl, m_MDPoint);
                    }
                    else
                    {
                        if (m_IsInTol)
                        {
                            m_pNewPoint = point;
                            mnuDeleteElement.Enabled = true;
                            mnuBringToFront.Enabled = true;
                            m_IsRightButtonDown = true;
                            m_RightButton.Show(m_pMapControl, m_MDPoint);
                        }
                        else
                        {
                            if (m_IsCanMove)
                            {
                                mnuDeleteElement.Enabled = true;
                                m_IsRightButtonDown = true;
                                m_RightButton.Show(m_pMapControl, m_MDPoint);
                                mnuBringToFront.Enabled = true;
                            }
                            else
                            {
                                m_IsRightButtonDown = true;
                                m_RightButton.Show(m_pMapControl, m_MDPoint);
                            }
                        }
                    }
                    return;
                }
            }
            else if (pGeometry is IPolygon)
            {
                // A vertex drag is stopped before a whole-polygon move, and each branch returns
                // after the first feedback it finds.
                if (button == 1) // 左键放开--结束当前移动元素(多边形或结点)并保存
                {
                    if (m_pPolygonMovePF != null)
                    {
                        IGeometry pFbGeometry = m_pPolygonMovePF.Stop();
                        m_pElement.Geometry = pFbGeometry;
                        m_pGraphicsContainer.UpdateElement(m_pElement);

                        m_pPolygonMovePF = null;
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null); 
                        return;
                    }

                    if (m_pDisplayFeedback != null)
                    {
                        IMovePolygonFeedback pMovePF = m_pDisplayFeedback as IMovePolygonFeedback;
                        IGeometry pFbGeometry = pMovePF.Stop();
                        // pNewEn holds the envelope from before the move, so that area is
                        // refreshed to clear the old drawing before the new geometry is stored and
                        // redrawn.
                        IEnvelope pNewEn = m_pElement.Geometry.Envelope;
                        m_pElement.Geometry = pFbGeometry;
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, pNewEn); 
                        m_pGraphicsContainer.UpdateElement(m_pElement);

                        m_pDisplayFeedback = null;
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null); 
                        return;
                    }
                }
                else if (button == 2) // 右键
                {
                    // Polygons: a vertex hit enables delete node as well as delete and bring to
                    // front; a near-edge hover enables insert node at this release point; any
                    // other hover inside the move zone enables delete and bring to front.
                    mnuAddNode.Enabled = false;
                    mnuDeleteNode.Enabled = false;
                    mnuDeleteElement.Enabled = false;
                    mnuSymbolSetting.Enabled = true;
                    if (m_IsVertexSelect)
                    {
                        mnuDeleteNode.Enabled = true;
                        mnuDeleteElement.Enabled = true;
                        mnuBringToFront.Enabled = true;
                        m_IsRightButtonDown = true;
                        m_RightButton.Show(m_pMapControl, m_MDPoint);
                    }
                    else
                    {
                        if (m_IsInTol)
                        {
                            m_pNewPoint = point;
                            mnuAddNode.Enabled = true;
                            mnuDeleteElement.Enabled = true;
                            mnuBringToFront.Enabled = true;
                            m_IsRightButtonDown = true;
                            m_RightButton.Show(m_pMapControl, m_MDPoint);
                        }
                        else
                        {
                            if (m_IsCanMove)
                            {
                                mnuDeleteElement.Enabled = true;
                                m_IsRightButtonDown = true;
                                m_RightButton.Show(m_pMapControl, m_MDPoint);
                                mnuBringToFront.Enabled = true;
                            }
                            else
                            {
                                m_IsRightButtonDown = true;
                                m_RightButton.Show(m_pMapControl, m_MDPoint);
                            }
                        }
                    }
                    return;
                }
            }
            return;
        }

        #endregion

        #region 右键菜单实现代码

        /// <summary>
        /// Context-menu items created in CreateMore; OnMouseUp sets their Enabled state before each
        /// display.
        /// </summary>
        private ToolStripItem mnuAddNode = null;
        private ToolStripItem mnuDeleteNode = null;
        private ToolStripItem mnuDeleteElement = null;
        private ToolStripItem mnuZoomToCurElement = null;
        private ToolStripItem muFullExtent = null;
        private ToolStripItem muFixZoomIn = null;
        private ToolStripItem muFixZoomOut = null;
        private ToolStripItem mnuBringToFront = null;
        private ToolStripItem mnuBringForward = null;
        private ToolStripItem mnuSendToBack = null;
        private ToolStripItem mnuSendBackward = null;
        private ToolStripItem mnuSymbolSetting = null;
        /// <summary>
        /// Null until the first press. OnMouseUp only reads it when an element is selected, and
        /// selecting requires a prior press that sets it.
        /// </summary>
        private IPoint m_pMouseDownPoint = null;

        /// <summary>
        /// Runs once the active view is known. It caches the screen display, appends zoom, node,
        /// delete, symbol and draw-order items to m_RightButton, set off by separators, sets the
        /// normal cursor, and subscribes to the colour-toolbar events that Deactivate later
        /// removes.
        /// </summary>
        public override void CreateMore()
        {
            m_pScreenDisplay = m_pActiveView.ScreenDisplay;

            //右键菜单
            ToolStripItem item = null;
            item = new ToolStripSeparator();
            m_RightButton.Items.Add(item);

            // 缩放到全图
            muFullExtent = new ToolStripButton("缩放到全图");
            muFullExtent.Name = "muFullExtent";
            muFullExtent.Click += new EventHandler(muFullExtent_Click);
            m_RightButton.Items.Add(muFullExtent);

            // 加上固定放大
            muFixZoomIn = new ToolStripButton("固定放大");
            muFixZoomIn.Name = "muFixZoomIn";
            muFixZoomIn.Click += new EventHandler(muFixZoomIn_Click);
            m_RightButton.Items.Add(muFixZoomIn);

            // 加上固定缩小
            muFixZoomOut = new ToolStripButton("固定缩小");
            muFixZoomOut.Name = "muFixZoomOut";
            muFixZoomOut.Click += new EventHandler(muFixZoomOut_Click);
            m_RightButton.Items.Add(muFixZoomOut);

            item = new ToolStripSeparator();
            m_RightButton.Items.Add(item);

            mnuAddNode = new ToolStripButton("插入节点");
            mnuAddNode.Name = "mnuAddNode";
            m_RightButton.Items.Add(mnuAddNode);
            mnuAddNode.Click += new EventHandler(mnuAddNode_Click);

            mnuDeleteNode = new ToolStripButton("删除节点");
            mnuDeleteNode.Name = "mnuDeleteNode";
            m_RightButton.Items.Add(mnuDeleteNode);
            mnuDeleteNode.Click += new EventHandler(mnuDeleteNode_Click);

            mnuDeleteElement = new ToolStripButton("删除标注");
            mnuDeleteElement.Name = "mnuDeleteElement";
            m_RightButton.Items.Add(mnuDeleteElement);
            mnuDeleteElement.Click += new EventHandler(mnuDeleteElement_Click);

            mnuZoomToCurElement = new ToolStripButton("缩放到当前标注");
            mnuZoomToCurElement.Name = "mnuZoomToCurElement";
            mnuZoomToCurElement.Click += new EventHandler(mnuZoomToCurElement_Click);
            m_RightButton.Items.Add(mnuZoomToCurElement);

            // 设置符号
            mnuSymbolSetting = new ToolStripButton("设置符号");
            mnuSymbolSetting.Name = "mnuSymbolSetting";
            mnuSymbolSetting.Click += new EventHandler(mnuSymbolSetting_Click);
            m_RightButton.Items.Add(mnuSymbolSetting);
            // 分割线
            item = new ToolStripSeparator();
            m_RightButton.Items.Add(item);
            // 移动到最前
            mnuBringToFront = new ToolStripButton("移动到最前面");
            mnuBringToFront.Click += new EventHandler(mnuBringToFront_Click);
            m_RightButton.Items.Add(mnuBringToFront);
            // 前移一步
            mnuBringForward = new ToolStripButton("移动到前面");
            mnuBringForward.Click += new EventHandler(mnuBringForward_Click);
            m_RightButton.Items.Add(mnuBringForward);
            // 后移一步
            mnuSendBackward = new ToolStripButton("移动到后面");
            mnuSendBackward.Click += new EventHandler(mnuSendBackward_Click);
            m_RightButton.Items.Add(mnuSendBackward);
            // 移动到最后
            mnuSendToBack = new ToolStripButton("移动到最后面");
            mnuSendToBack.Click += new EventHandler(mnuSendToBack_Click);
            m_RightButton.Items.Add(mnuSendToBack);

            // 设置鼠标
            m_MouseCursor = ResIco.wsnormal.Handle.ToInt32();
            // Each of the three handlers acts on whatever m_pElement is at the moment the colour
            // changes.
            ElementToolBarDef.OnMarkerColorChange += new SelectColorChangeDele(ColorToolBarDef_OnSelectMarkerColorChange);
            ElementToolBarDef.OnLineColorChange += new SelectColorChangeDele(ColorToolBarDef_OnSelectLineColorChange);
            ElementToolBarDef.OnFillColorChange += new SelectColorChangeDele(ColorToolBarDef_OnSelectFillColorChange);
        }

        /// <summary>
        /// 选择的点符号颜色改变
        /// </summary>
        private void ColorToolBarDef_OnSelectMarkerColorChange(IColor pNewColor)
        {
            if (m_pElement == null)
                return;
            // Marker colour is applied only to a marker element; text also has a point geometry.
            if (m_pElement is IMarkerElement)
            {
                IMarkerElement pMarkerElement = m_pElement as IMarkerElement;

                IMarkerSymbol pMarkerSymbol = pMarkerElement.Symbol;

                pMarkerSymbol.Color = pNewColor;
                // The symbol is assigned back to the element so the new colour applies whether or
                // not the getter returned the element's own symbol object. The container is then
                // updated and the view refreshed before and after.
                pMarkerElement.Symbol = pMarkerSymbol;
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                m_pGraphicsContainer.UpdateElement(m_pElement);
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            }
        }

        /// <summary>
        /// 选择的线符号颜色改变
        /// </summary>
        private void ColorToolBarDef_OnSelectLineColorChange(IColor pNewColor)
        {
            if (m_pElement == null)
                return;

            // Line elements change the line colour. Fill-shape elements, rectangles included, change
            // the outline of their fill symbol instead; a group has neither.
            if (m_pElement is ILineElement)
            {
                ILineElement pLineElement = m_pElement as ILineElement;
                ILineSymbol pLineSymbol = pLineElement.Symbol;
                pLineSymbol.Color = pNewColor;
                pLineElement.Symbol = pLineSymbol;
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                m_pGraphicsContainer.UpdateElement(m_pElement);
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            }
            else if (m_pElement is IFillShapeElement)
            {
                IFillShapeElement pFillShapeElement = m_pElement as IFillShapeElement;
                IFillSymbol pFillSymbol = pFillShapeElement.Symbol;
                ILineSymbol pLineSymbol = pFillSymbol.Outline;

                // Only the outline colour changes; the fill colour is left as it was.
                pLineSymbol.Color = pNewColor;
                pFillSymbol.Outline = pLineSymbol;
                pFillShapeElement.Symbol = pFillSymbol;

                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                m_pGraphicsContainer.UpdateElement(m_pElement);
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            }
        }

        /// <summary>
        /// 选择的区符号颜色改变
        /// </summary>
        private void ColorToolBarDef_OnSelectFillColorChange(IColor pNewColor)
        {
            if (m_pElement == null)
                return;

            // Only fill-shape elements have a fill colour; other element kinds ignore the event.
            if (m_pElement is IFillShapeElement)
            {
                IFillShapeElement pFillShapeElement = m_pElement as IFillShapeElement;
                IFillSymbol pFillSymbol = pFillShapeElement.Symbol;
                pFillSymbol.Color = pNewColor;
                pFillShapeElement.Symbol = pFillSymbol;
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                m_pGraphicsContainer.UpdateElement(m_pElement);
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            }
        }


        /// <summary>
        /// 显示符号设置对话框
        /// </summary>
        private void mnuSymbolSetting_Click(object sender, EventArgs e)
        {
            // Opens the editor dialog that matches the element's kind and stores the symbol it
            // returns. Text and fill-shape are exclusive branches, while the marker and line tests
            // are separate if statements, so each matching interface opens its own dialog in turn.
            if (m_pElement != null)
            {
                if (m_pElement is ITextElement)// 文字
                {
                    ITextElement pTextElement = m_pElement as ITextElement;
                    pTextElement.Symbol = frmTextSymbolEditor.EditSymbol(pTextElement.Symbol);

                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                    m_pGraphicsContainer.UpdateElement(m_pElement);
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                }
                else if (m_pElement is IFillShapeElement)// 区
                {
                    IFillShapeElement pFillShapeElement = m_pElement as IFillShapeElement;
                    pFillShapeElement.Symbol = frmFillSymbolEditor.EditSymbol(pFillShapeElement.Symbol);
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                    m_pGraphicsContainer.UpdateElement(m_pElement);
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                }

                if (m_pElement is IMarkerElement)// 点
                {
                    IMarkerElement pMarkerElement = m_pElement as IMarkerElement;
                    pMarkerElement.Symbol = frmMarkerSymbolEditor.EditSymbol(pMarkerElement.Symbol);
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                    m_pGraphicsContainer.UpdateElement(m_pElement);
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                }

                if (m_pElement is ILineElement)// 线
                {
                    ILineElement pLineElement = m_pElement as ILineElement;
                    pLineElement.Symbol = frmLineSymbolEditor.EditSymbol(pLineElement.Symbol);
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                    m_pGraphicsContainer.UpdateElement(m_pElement);
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                }
            }
        }

        /// <summary>
        /// Reorders every element found by the last GetHitElement (m_pEnumElement), which after a
        /// box drag may be several, not only m_pElement.
        /// </summary>
        private void mnuSendToBack_Click(object sender, EventArgs e)
        {
            if (m_pElement != null)
            {
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                m_pGraphicsContainer.SendToBack(m_pEnumElement);
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            }
        }

        /// <summary>
        /// Moves the same element set as mnuSendToBack_Click, one step back.
        /// </summary>
        private void mnuSendBackward_Click(object sender, EventArgs e)
        {
            if (m_pElement != null)
            {
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                m_pGraphicsContainer.SendBackward(m_pEnumElement);
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            }
        }

        /// <summary>
        /// Moves the same element set one step forward.
        /// </summary>
        private void mnuBringForward_Click(object sender, EventArgs e)
        {
            if (m_pElement != null)
            {
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                m_pGraphicsContainer.BringForward(m_pEnumElement);
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            }
        }

        /// <summary>
        /// Moves the same element set to the top of the drawing order.
        /// </summary>
        private void mnuBringToFront_Click(object sender, EventArgs e)
        {
            if (m_pElement != null)
            {
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                m_pGraphicsContainer.BringToFront(m_pEnumElement);
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            }
        }
        // 固定缩小
        private void muFixZoomOut_Click(object sender, EventArgs e)
        {
            // Grows the extent by 20% in each direction around the current centre, e.g. 1000 × 800
            // becomes 1200 × 960.
            IActiveView pActiveView = m_pMap as IActiveView;
            IEnvelope pMapEnvelope = pActiveView.Extent;

            {
                pMapEnvelope.Width = pMapEnvelope.Width * 1.2;
                pMapEnvelope.Height = pMapEnvelope.Height * 1.2;
            }

            IPoint pPoint = new PointClass();
            // The centre is computed from the view's extent, and the resized envelope is
            // re-centred on it before being set as the new extent.
            pPoint.X = pActiveView.Extent.XMin + pActiveView.Extent.Width / 2;
            pPoint.Y = pActiveView.Extent.YMin + pActiveView.Extent.Height / 2;
            pMapEnvelope.CenterAt(pPoint);

            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            pActiveView.Extent = pMapEnvelope;
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
        }
        // 固定放大
        private void muFixZoomIn_Click(object sender, EventArgs e)
        {
            // 0.833 is about 1/1.2, so a fixed zoom-in roughly undoes one fixed zoom-out: 1200 ×
            // 960 becomes 999.6 × 799.68.
            IActiveView pActiveView = m_pMap as IActiveView;
            IEnvelope pMapEnvelope = pActiveView.Extent;
            IPoint pPoint = new PointClass();

            {
                pMapEnvelope.Width = 0.833 * pMapEnvelope.Width;
                pMapEnvelope.Height = 0.833 * pMapEnvelope.Height;
            }

            pPoint.X = pActiveView.Extent.XMin + pActiveView.Extent.Width / 2;
            pPoint.Y = pActiveView.Extent.YMin + pActiveView.Extent.Height / 2;
            pMapEnvelope.CenterAt(pPoint);

            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            pActiveView.Extent = pMapEnvelope;
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
        }
        // 缩放到全图
        private void muFullExtent_Click(object sender, EventArgs e)
        {
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            // Sets the view to its full extent, with the same refresh before and after as the
            // other zoom commands.
            m_pActiveView.Extent = m_pActiveView.FullExtent;
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
        }

        // 缩放到当前元素范围
        private void mnuZoomToCurElement_Click(object sender, EventArgs e)
        {
            if (m_pElement == null) return;
            IEnvelope pEnvelope = m_pElement.Geometry.Envelope;
            // Expand with asRatio false adds dx to both X sides and dy to both Y sides, so the
            // element gets a margin of 1% of the current extent on each side. In a view 5000 wide,
            // 50 units are added left and right; a point element's zero-size envelope becomes 100
            // units wide.
            double dblMapUnit_X = m_pActiveView.Extent.Width / 100;
            double dblMapUnit_Y = m_pActiveView.Extent.Height / 100;

            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            pEnvelope.Expand(dblMapUnit_X, dblMapUnit_Y, false);
            m_pActiveView.Extent = pEnvelope;
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
        }

        // 删除图形元素
        private void mnuDeleteElement_Click(object sender, EventArgs e)
        {
            if (m_pElement != null)
            {
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                m_pGraphicsContainer.DeleteElement(m_pElement);
                // Hover flags are reset along with the selection, so no move or vertex state from
                // the deleted element remains.
                m_IsVertexSelect = false;
                m_IsCanMove = false;
                m_IsInTol = false;
                m_MouseCursor = ResIco.wsnormal.Handle.ToInt32();
                m_pElement = null;
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null); 
            }
        }

        // 删除节点
        private void mnuDeleteNode_Click(object sender, EventArgs e)
        {
            // Removes the vertex at m_lngSegIndex, the index recorded by the last vertex hover
            // hit, and stores the geometry back. Geometries with two or fewer points are refused
            // with a message.
            if (m_pElement == null)
            {
                MessageBox.Show("当前选中标注为空");
                return;
            }
            IPointCollection pPointCol = m_pElement.Geometry as IPointCollection;
            if (pPointCol.PointCount <= 2)
            {
                MessageBox.Show("结点过少不能再进行删除!");
                return;
            }
            IPoint pPoint = pPointCol.get_Point(m_lngSegIndex);
            pPointCol.RemovePoints(m_lngSegIndex, 1);
            pPointCol.UpdatePoint(0, pPointCol.get_Point(0));

            // 修改线元素
            IGeometry pGeometry = pPointCol as IGeometry;
            m_pElement.Geometry = pGeometry;

            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null); 
            m_pGraphicsContainer.UpdateElement(m_pElement);
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null); 
        }
        // 插入节点 
        private void mnuAddNode_Click(object sender, EventArgs e)
        {
            if (m_pElement == null)
            {
                MessageBox.Show("当前选中标注为空");
                return;
            }

            bool blnState = false;
            int newPointIndex = -1;
            int newSegIndex = -1;
            IGeometry pGeometry = m_pElement.Geometry;
            // SplitAtPoint with projectOnto true and createPart false inserts a vertex where
            // m_pNewPoint projects onto the nearest segment, without starting a new part. A
            // geometry that is neither polygon nor polyline is left unchanged but still updated.
            if (pGeometry is IPolygon)
            {
                IPolygon pPoly = pGeometry as IPolygon;
                // 修改要素
                pPoly.SplitAtPoint(m_pNewPoint, true, false, out blnState, out newPointIndex, out newSegIndex);
            }
            else if (pGeometry is IPolyline)
            {
                IPolyline pLine = pGeometry as IPolyline;
                // 修改要素
                pLine.SplitAtPoint(m_pNewPoint, true, false, out blnState, out newPointIndex, out newSegIndex);
            }

            m_pElement.Geometry = pGeometry;
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null); 
            m_pGraphicsContainer.UpdateElement(m_pElement);
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null); 
        }

        #endregion
 
        #region<子方法>

        /// <summary>
        /// 获取鼠标位置下的元素
        /// </summary>
        private IElement GetHitElement(IPoint pPoint)
        {
            // Also caches the focus map's graphics container in m_pGraphicsContainer, which the
            // rest of the tool uses.
            IMap pMap = m_pActiveView.FocusMap;
            m_pGraphicsContainer = pMap as IGraphicsContainer;

            // 选择元素
            IGraphicsContainerSelect pGraphicsContainerSelect = pMap as IGraphicsContainerSelect;
            IRubberBand pRubberBand = new RubberEnvelopeClass();
            // TrackNew lets the user drag a box from the current press. A plain click yields an
            // empty envelope, which switches to a point search with tolerance Width/200.
            IEnvelope pEnvelope = pRubberBand.TrackNew(m_pActiveView.ScreenDisplay, null) as IEnvelope;

            IEnumElement pEnumElement;
            if (pEnvelope.IsEmpty)
            {
                double mapTolerance = m_pActiveView.Extent.Width / 200;
                pEnumElement = m_pGraphicsContainer.LocateElements(pPoint, mapTolerance);
            }
            else
            {
                pEnumElement = m_pGraphicsContainer.LocateElementsByEnvelope(pEnvelope);
            }
            // Kept for the draw-order menu commands.
            m_pEnumElement = pEnumElement;

            IElement pTmpElement = null;
            if (pEnumElement != null)
            {
                // 取出第一个元素
                pGraphicsContainerSelect.UnselectAllElements();
                pEnumElement.Reset();
                pTmpElement = pEnumElement.Next();
                if (pTmpElement != null)
                {
                    pGraphicsContainerSelect.SelectElement(pTmpElement);
                }
            }
            else
            {
                pGraphicsContainerSelect.UnselectAllElements();
            }
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null); 
            return pTmpElement;
        }

        /// <summary>
        /// 获取两个几何体间的最小距离--最近点
        /// </summary>
        /// <param name="pGeometryOne"></param>
        /// <param name="pGeometryOther"></param>
        /// <returns></returns>
        private double GetDistanceBetweenTwoGeo(IGeometry pGeometryOne, IGeometry pGeometryOther)
        {
            // ReturnDistance gives the shortest distance between the two geometries; for a polygon
            // it is zero when the point is inside, which is why the hover code uses
            // GetDistanceToBoundary for outline tests.
            IProximityOperator pProximity = pGeometryOne as IProximityOperator;
            //用邻近算子返回最近点
            double dblDistance = pProximity.ReturnDistance(pGeometryOther);

            return dblDistance;
        }

        /// <summary>
        /// 判断鼠标与几何体内部的边界距离
        /// </summary>
        /// <param name="pPolygon"></param>
        /// <param name="pPoint"></param>
        /// <returns></returns>
        public double GetDistanceToBoundary(IPolygon pPolygon, IPoint pPoint)
        {
            // The polygon's boundary is its outline as a polyline. QueryPointAndDistance without
            // extension reports the distance from the point to the nearest spot on that outline,
            // which stays positive inside the polygon.
            ITopologicalOperator pTopo = pPolygon as ITopologicalOperator;
            IPolyline pPolyline = pTopo.Boundary as IPolyline;
            ICurve pCurve = pPolyline as ICurve;

            IPoint pPointOn = new PointClass();
            double dblDistance = -1;
            bool blnRightSide = false;

            double distAlongCurve = -1;
            pCurve.QueryPointAndDistance(esriSegmentExtension.esriNoExtension, pPoint, false, pPointOn, ref distAlongCurve, ref dblDistance, ref blnRightSide);
            return dblDistance;
        }

        /// <summary>
        /// 用来判断是否接近元素
        /// </summary>
        private bool IsNearToFeature(IPoint pPoint, IPoint pPoint2, IActiveView pActiveView)
        {
            // Uses Width/200, e.g. 15 map units in a 3000-unit-wide view.
            if (TwoPointDistance(pPoint, pPoint2) < pActiveView.Extent.Width / 200)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 用来返回两点间的距离
        /// </summary>
        private double TwoPointDistance(IPoint InPoint1, IPoint InPoint2)
        {
            // Null, empty or identical points all give 0, which IsNearToFeature treats as near.
            // Otherwise it builds a two-point polyline whose Length is the straight-line distance,
            // e.g. (0,0) to (3,4) gives 5.
            if (InPoint1 == null) return 0;
            if (InPoint2 == null) return 0;
            if (InPoint1.IsEmpty) return 0;
            if (InPoint2.IsEmpty) return 0;
            if (InPoint1.X == InPoint2.X && InPoint1.Y == InPoint2.Y) return 0;
            IPointCollection pPointCol = new PolylineClass();
            object empty = Type.Missing; //This method has optional arguments; using a missing value,
            pPointCol.AddPoint(InPoint1, ref empty, ref empty);
            pPointCol.AddPoint(InPoint2, ref empty, ref empty);
            IPolyline pPolyline = pPointCol as IPolyline;

            return pPolyline.Length;
        }
        #endregion
    }
}
