/*
 * Provides a map tool that picks filled graphic elements by clicking them and edits them from a
 * right-click menu. The menu covers intersect, union, group, ungroup, fill symbol, delete, zoom
 * and draw-order commands. CreateMore must run first: it builds the menu, caches the screen
 * display and creates the geometry bag that the clicks feed. OnMouseDown hit-tests through
 * GetHitElement, which also caches the map's graphics container that the menu handlers edit, so
 * those handlers rely on at least one earlier left click. The state they share is the current
 * element m_pElement, the selection held by the view's graphics container, and the geometry bag
 * that union consumes and then reseeds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using IXVOTEC.MSRP.MapLayerManagerLib;

namespace IXVOTEC.MSRP.ElementBuilder
{
    /// <summary>
    /// Uses the view, map, map control and the context menu m_RightButton without declaring them
    /// here, so they come from the base tool; this class adds menu items and mouse and key
    /// behaviour.
    /// </summary>
    public class AdvanceEditElement : IXVOTEC.MSRP.BaseCommandAndTool.BaseTool
    {
        #region Private Fields
        /// <summary>
        /// Cached in CreateMore and used only to turn click pixels into map coordinates.
        /// </summary>
        private IScreenDisplay m_pScreenDisplay;

        /// <summary>
        /// Current element. A left click sets it to the element hit, or to null after a miss.
        /// Intersect, union and group set it to the element they create. Escape, Delete, ungroup
        /// and the symbol editor act on it.
        /// </summary>
        private IElement m_pElement;
        /// <summary>
        /// Assigned on every hit test from the focus map. It stays null until the first left click,
        /// so the menu handlers that edit through it need a prior click.
        /// </summary>
        private IGraphicsContainer m_pGraphicsContainer;
        private IEnumElement m_pEnumElement;
        /// <summary>
        /// Geometries gathered by clicks: a plain hit restarts the bag with one geometry, and a
        /// shift hit appends one. Union merges its contents, and its count decides whether a right
        /// click opens the menu.
        /// </summary>
        private IGeometryCollection m_pGeometryCollection = null;
        private int m_MouseCursor;
        /// <summary>
        /// Screen position of the last mouse down, which is where the context menu opens.
        /// </summary>
        private Point m_MDPoint;

        /// <summary>
        /// Menu items are kept as fields; mnuUnGroup is the one that later code changes, being
        /// enabled or disabled on each right click.
        /// </summary>
        private System.Windows.Forms.ToolStripItem mnuUnion = null;
        private System.Windows.Forms.ToolStripItem mnuGroup = null;
        private System.Windows.Forms.ToolStripItem mnuUnGroup = null;
        private System.Windows.Forms.ToolStripItem mnuIntersection = null;
        private System.Windows.Forms.ToolStripItem mnuSymbol = null;
        private System.Windows.Forms.ToolStripItem mnuDeleteElement = null;
        private System.Windows.Forms.ToolStripItem mnuZoomToCurElement = null;
        private System.Windows.Forms.ToolStripItem muFullExtent = null;
        private System.Windows.Forms.ToolStripItem muFixZoomIn = null;
        private System.Windows.Forms.ToolStripItem muFixZoomOut = null;
        private System.Windows.Forms.ToolStripItem mnuBringToFront = null;
        private System.Windows.Forms.ToolStripItem mnuBringForward = null;
        private System.Windows.Forms.ToolStripItem mnuSendToBack = null;
        private System.Windows.Forms.ToolStripItem mnuSendBackward = null;
        #endregion


        #region Public Methods

        /// <summary>
        /// Builds the right-click menu in four groups split by separators and initialises the state
        /// that OnMouseDown reads. It has to run before any mouse event, because clicks add to the
        /// geometry bag created at its end.
        /// </summary>
        public override void  CreateMore()
        {
            this.m_pScreenDisplay = this.m_pActiveView.ScreenDisplay;

            ToolStripItem tItem = new ToolStripSeparator();
            this.m_RightButton.Items.Add(tItem);

            this.mnuIntersection = new ToolStripButton("求交");
            this.mnuIntersection.Name = "mnuIntersection";
            this.mnuIntersection.Click += new EventHandler(this.mnuIntersection_Click);
            this.m_RightButton.Items.Add(this.mnuIntersection);

            this.mnuUnion = new ToolStripButton("合并");
            this.mnuUnion.Name = "mnuUnion";
            this.mnuUnion.Click += new EventHandler(this.mnuUnion_Click);
            this.m_RightButton.Items.Add(this.mnuUnion);

            //添加分组命令
            this.mnuGroup = new ToolStripButton("分组");
            this.mnuGroup.Name = "mnuGroup";
            this.mnuGroup.Click += new EventHandler(this.mnuGroup_Click);
            this.m_RightButton.Items.Add(this.mnuGroup);
             

            //添加取消分组命令
            this.mnuUnGroup = new ToolStripButton("打散");
            this.mnuUnGroup.Name = "mnuUnGroup";
            this.mnuUnGroup.Click += new EventHandler(this.mnuUnGroup_Click);
            this.m_RightButton.Items.Add(this.mnuUnGroup);


            tItem = new ToolStripSeparator();
            this.m_RightButton.Items.Add(tItem);

            this.mnuSymbol = new ToolStripButton("设置符号");
            this.mnuSymbol.Name = "mnuSymbol";
            this.mnuSymbol.Click += new EventHandler(this.mnuSymbol_Click);
            this.m_RightButton.Items.Add(this.mnuSymbol);

            this.mnuDeleteElement = new ToolStripButton("删除标注");
            this.mnuDeleteElement.Name = "mnuDeleteElement";
            this.m_RightButton.Items.Add(this.mnuDeleteElement);
            this.mnuDeleteElement.Click += new EventHandler(this.mnuDeleteElement_Click);

            this.mnuZoomToCurElement = new ToolStripButton("缩放到当前标注");
            this.mnuZoomToCurElement.Name = "mnuZoomToCurElement";
            this.mnuZoomToCurElement.Click += new EventHandler(this.mnuZoomToCurElement_Click);
            this.m_RightButton.Items.Add(this.mnuZoomToCurElement);


            tItem = new ToolStripSeparator();
            this.m_RightButton.Items.Add(tItem);

            this.muFullExtent = new ToolStripButton("缩放到全图");
            this.muFullExtent.Name = "muFullExtent";
            this.muFullExtent.Click += new EventHandler(this.muFullExtent_Click);
            this.m_RightButton.Items.Add(this.muFullExtent);

            this.muFixZoomOut = new ToolStripButton("固定缩小");
            this.muFixZoomOut.Name = "muFixZoomOut";
            this.muFixZoomOut.Click += new EventHandler(this.muFixZoomOut_Click);
            this.m_RightButton.Items.Add(this.muFixZoomOut);

            this.muFixZoomIn = new ToolStripButton("固定放大");
            this.muFixZoomIn.Name = "muFixZoomIn";
            this.muFixZoomIn.Click += new EventHandler(this.muFixZoomIn_Click);
            this.m_RightButton.Items.Add(this.muFixZoomIn);



            tItem = new ToolStripSeparator();
            this.m_RightButton.Items.Add(tItem);

            this.mnuBringForward = new ToolStripButton("移动到前面");
            this.mnuBringForward.Click += new EventHandler(this.mnuBringForward_Click);
            this.m_RightButton.Items.Add(this.mnuBringForward);

            this.mnuBringToFront = new ToolStripButton("移动到最前面");
            this.mnuBringToFront.Click += new EventHandler(this.mnuBringToFront_Click);
            this.m_RightButton.Items.Add(this.mnuBringToFront);

            this.mnuSendBackward = new ToolStripButton("移动到后面");
            this.mnuSendBackward.Click += new EventHandler(this.mnuSendBackward_Click);
            this.m_RightButton.Items.Add(this.mnuSendBackward);

            this.mnuSendToBack = new ToolStripButton("移动到最后面");
            this.mnuSendToBack.Click += new EventHandler(this.mnuSendToBack_Click);
            this.m_RightButton.Items.Add(this.mnuSendToBack);
            
            // Starts from the same icon handle that the Cursor property reports.
            this.m_MouseCursor = ResIco.wsnormal.Handle.ToInt32();
            // An empty bag keeps the right-click menu hidden until a left click hits an element.
            this.m_pGeometryCollection = new GeometryBagClass();
        }

        public override int CmdIndex
        {
            // Constant index reported through the base tool's contract.
            get { return 13; }
        }


        public override string Caption
        {
            get { return "高级编辑"; }
        }

        public override int Cursor
        {
            // Returns the handle of the same icon resource on each call.
            get { return ResIco.wsnormal.Handle.ToInt32(); }
        }

        public override string ClassName
        {
            get { return "AdvanceEditElement"; }
        }

        public override Bitmap GetBitmap
        {
            get { return ResToolBarBmp.AdvanceEditElement; }
        }

        public override bool IsFlowSeparator
        {
            get { return true; }
        }
        #endregion
        #region Event Handlers
        //设置图形类型(线型，颜色，）
        #region 设置图形类型(线型，颜色，）

        private void mnuSymbol_Click(object sender, EventArgs e)
        {
            //Get the selected elements.
            IGraphicsContainerSelect pGraphicsContainerSelect = m_pActiveView as IGraphicsContainerSelect;
            IEnumElement pEnumElement = pGraphicsContainerSelect.SelectedElements;

            if (pEnumElement != null)
            {
                // Each edit in this tool sits between two graphics-phase partial refreshes, one
                // before and one after, so that both the old and the new drawing are redrawn.
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);

                // The symbol editor starts from the fill symbol of the last clicked shape, so
                // nothing is done while m_pElement is not a fill-shape element (null, or a group).
                // The chosen symbol is then applied to every selected fill-shape element.
                IFillShapeElement pFillShapeElement = m_pElement as IFillShapeElement; //as（由基类转换成派生类）
                if (pFillShapeElement == null) return;

                // Opens the editor on the current element's fill symbol; the single symbol it
                // returns is assigned to each selected fill-shape element below.
                IFillSymbol pFillSymbol = frmFillSymbolEditor.EditSymbol(pFillShapeElement.Symbol);

                IElement pElement = pEnumElement.Next();
                while (pElement != null)
                {
                    pFillShapeElement = pElement as IFillShapeElement;
                    if (pFillShapeElement != null) pFillShapeElement.Symbol = pFillSymbol;
                    // Every selected element is passed to UpdateElement, including those whose
                    // symbol was left unchanged.
                    m_pGraphicsContainer.UpdateElement(pElement);

                    pElement = pEnumElement.Next();
                }

                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            }
        }
        #endregion

        //关于求交的一切
        #region 关于求交的一切

        private void mnuIntersection_Click(object sender, EventArgs e)
        {
            //求面的交集
            IGraphicsContainerSelect pGraphicsContainerSelect = m_pActiveView as IGraphicsContainerSelect;
            IEnumElement pEnumElement = pGraphicsContainerSelect.SelectedElements;
            IElement pElement;
            IElement pElement1, pElement2;
            IGeometry pFinalGeometry;
            ITopologicalOperator pTopologicalOperator;
            if (pEnumElement != null)
            {
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphicSelection, null, null);

                // Intersects the selected elements in enumeration order as a running result, so
                // for A, B, C it computes (A∩B)∩C. The first null or empty result clears the
                // result and stops the loop, and then nothing is deleted or added.
                pEnumElement.Reset();
                pElement1 = pEnumElement.Next();
                pElement2 = pEnumElement.Next();
                // With one selected element the loop never runs, and the result is that element's
                // own geometry. The original is then deleted and its geometry re-added as a new
                // polygon element.
                pFinalGeometry = pElement1 == null ? null : pElement1.Geometry;
                while ((pElement1 != null) && (pElement2 != null))
                {
                    pTopologicalOperator = pFinalGeometry as ITopologicalOperator;
                    // Asking for a 2-dimension result keeps only area, so two polygons that merely
                    // touch along an edge yield an empty geometry and end the loop.
                    pFinalGeometry = pTopologicalOperator.Intersect(pElement2.Geometry, esriGeometryDimension.esriGeometry2Dimension);

                    if (pFinalGeometry != null && !pFinalGeometry.IsEmpty)
                    { pElement1 = pElement2; pElement2 = pEnumElement.Next(); }
                    else
                    { pFinalGeometry = null; break; }

                }

                //删除图形: only when an overlap takes their place
                pEnumElement.Reset();
                pElement = pFinalGeometry == null ? null : pEnumElement.Next();
                while (pElement != null)
                {
                    m_pGraphicsContainer.DeleteElement(pElement);
                    pElement = pEnumElement.Next();
                }

                if (pFinalGeometry != null)
                {
                    // The intersection becomes the current element, goes in at index 0 of the
                    // container and is made the only selection.
                    m_pElement = new PolygonElement();
                    m_pElement.Geometry = pFinalGeometry;
                    m_pGraphicsContainer.AddElement(m_pElement, 0);

                    pGraphicsContainerSelect.UnselectAllElements();
                    pGraphicsContainerSelect.SelectElement(m_pElement);
                }
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphicSelection, null, null);
            }
        }
        #endregion

        #region 取消组合一切
        /// <summary>
        /// Takes the current group out of the container and puts each child back into it at index 0
        /// and selects it.
        /// </summary>
        private void mnuUnGroup_Click(object sender, EventArgs e)
        {
            //当没有选中的组合时，菜单取消分组按钮不可用。
            if (m_pElement != null && m_pElement is IGroupElement)
            {
                IGraphicsContainerSelect pGraphicsContainerSelect = m_pActiveView as IGraphicsContainerSelect;
                IGroupElement pGroup = m_pElement as IGroupElement;  //获得当前组合元素（来自mmouse down）
                // The children are read from the group before the group itself is deleted from the
                // container.
                IEnumElement pEnumElement = pGroup.Elements; //获得组合内的下属元素
                IElement pElement = pEnumElement.Next();
                pGraphicsContainerSelect.UnselectAllElements();
                m_pGraphicsContainer.DeleteElement(m_pElement);
                while (pElement != null)
                {
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);

                    // Each child goes in at index 0, so children A, B, C end up in the order C, B,
                    // A at the start of the container, and all of them end up selected.
                    m_pGraphicsContainer.AddElement(pElement, 0);
                    pGraphicsContainerSelect.SelectElement(pElement);

                    pElement = pEnumElement.Next();
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                }
            }
        }
        #endregion
        #region 组合一切
        /// <summary>
        /// Builds a new group from the current selection and makes it the current element and the
        /// only selected one. The selected elements are moved from the container into the group.
        /// </summary>
        private void mnuGroup_Click(object sender, EventArgs e)
        {
            // The new group replaces the current element before the selection is read. With
            // nothing selected, an empty group is still added and selected.
            m_pElement = new GroupElement();

            IGraphicsContainerSelect pGraphicsContainerSelect = m_pActiveView as IGraphicsContainerSelect;
            IEnumElement pEnumElement = pGraphicsContainerSelect.SelectedElements;
            IElement pElement = pEnumElement.Next();
            while (pElement != null)
            {
                IGroupElement pGroup = m_pElement as IGroupElement;
                pGroup.AddElement(pElement);                        //添加到相应组
                // Each element leaves the container as it joins the group, so it is held only by
                // the group afterwards.
                m_pGraphicsContainer.DeleteElement(pElement);
                pElement = pEnumElement.Next();
            }

            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            m_pGraphicsContainer.AddElement(m_pElement, 0);
            pGraphicsContainerSelect.UnselectAllElements();
            pGraphicsContainerSelect.SelectElement(m_pElement);
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
        }
        #endregion


        #region 关于面合并的一切
        private void mnuUnion_Click(object sender, EventArgs e)
        {
            // Union needs at least one collected geometry and a non-null current element. A left
            // click that misses sets m_pElement to null, so such a click just before this makes
            // the command do nothing.
            if ((m_pGeometryCollection != null) && (m_pGeometryCollection.GeometryCount > 0))
            {
                //构成新多边形	
                IPolygon pPolygon = new PolygonClass();
                ITopologicalOperator pTopologicalOperator = pPolygon as ITopologicalOperator;
                // The union is built from the clicked geometries in the bag, whereas the elements
                // removed below come from the view's current selection.
                pTopologicalOperator.ConstructUnion(m_pGeometryCollection as IEnumGeometry);
                if (m_pElement != null)
                {
                    //在第一个多边形处添加新多边形
                    m_pElement = new PolygonElement();
                    m_pElement.Geometry = pPolygon;
                    // The new polygon is added before the originals go. It is not yet selected, so
                    // the delete loop, which walks the selection, leaves it in place.
                    m_pGraphicsContainer.AddElement(m_pElement, 0);

                    IGraphicsContainerSelect pGraphicsContainerSelect = m_pActiveView as IGraphicsContainerSelect;
                    IEnumElement pEnumElement = pGraphicsContainerSelect.SelectedElements;
                    IElement pElement = pEnumElement.Next();
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                    //删除其它已合并的多边形
                    while (pElement != null)
                    {
                        m_pActiveView.GraphicsContainer.DeleteElement(pElement);
                        pElement = pEnumElement.Next();
                    }

                    //选中新多边形
                    pGraphicsContainerSelect.UnselectAllElements();
                    pGraphicsContainerSelect.SelectElement(m_pElement);

                    //重新开始合并
                    object missing = System.Type.Missing;
                    // The bag is reseeded with the union result, so further shift clicks followed
                    // by union grow this polygon.
                    m_pGeometryCollection = new GeometryBagClass();
                    m_pGeometryCollection.AddGeometry(pPolygon, ref missing, ref missing);
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                }
            }
        }
        #endregion

        #region 对overview shp的操作的一切（MSRP的工具专项缩小，放大按钮中找到）
        private void muFullExtent_Click(object sender, System.EventArgs e)
        {
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            // Shows the view's full extent.
            m_pActiveView.Extent = m_pActiveView.FullExtent;
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
        }
        private void mnuZoomToCurElement_Click(object sender, System.EventArgs e)
        {
            IGraphicsContainerSelect pGraphicsContainerSelect = m_pActiveView as IGraphicsContainerSelect;
            IEnumElement pEnumElement = pGraphicsContainerSelect.SelectedElements;
            IElement pElement;
            IEnvelope pEnvelope;
            if (pEnumElement != null)
            {
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);

                // Only the first selected element is zoomed to.
                pElement = pEnumElement.Next();
                if (pElement == null) return;

                pEnvelope = pElement.Geometry.Envelope;

                // Adds one hundredth of the current view size as a margin on each side of the
                // element's envelope. For example, a view 5000 units wide gives a 50-unit margin
                // left and right.
                double dblMapUnit_X = m_pActiveView.Extent.Width / 100;
                double dblMapUnit_Y = m_pActiveView.Extent.Height / 100;
                pEnvelope.Expand(dblMapUnit_X, dblMapUnit_Y, false);
                m_pActiveView.Extent = pEnvelope;
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            }
        }



        private void mnuDeleteElement_Click(object sender, EventArgs e)
        {

            //Get the selected elements.
            IGraphicsContainerSelect pGraphicsContainerSelect = m_pActiveView as IGraphicsContainerSelect;
            IEnumElement pEnumElement = pGraphicsContainerSelect.SelectedElements;
            IElement pElement;
            if (pEnumElement != null)
            {
                // Deleting the selection also clears the current element, so Escape and Delete do
                // nothing until the next hit.
                pElement = pEnumElement.Next();
                while (pElement != null)
                {
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                    m_pGraphicsContainer.DeleteElement(pElement);
                    pElement = pEnumElement.Next();
                    m_MouseCursor = ResIco.wsnormal.Handle.ToInt32();
                    m_pElement = null;
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                }
            }
        }

        private void muFixZoomIn_Click(object sender, EventArgs e)
        {
            // Both fixed zooms keep the centre and scale the view size. Because 0.833 is close to
            // 1/1.2, a width of 1000 zoomed out and then in becomes 1200 and then about 999.6.
            IActiveView pView = (IActiveView)m_pMap;
            IEnvelope pEnvelop = pView.Extent;//当前ArcmapControl的视野范围
            IPoint pPoint = new PointClass();

            pEnvelop.Width = 0.833 * pEnvelop.Width;
            pEnvelop.Height = 0.833 * pEnvelop.Height;
            // The centre is the midpoint of the view extent; CenterAt then moves the resized
            // envelope onto it.
            pPoint.X = pView.Extent.XMin + pView.Extent.Width / 2;
            pPoint.Y = pView.Extent.YMin + pView.Extent.Height / 2;
            pEnvelop.CenterAt(pPoint);

            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            pView.Extent = pEnvelop;
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
        }
         

        private void muFixZoomOut_Click(object sender, EventArgs e)
        {
            IActiveView pView = (IActiveView)m_pMap;
            IEnvelope pEnvelop = pView.Extent;//当前ArcmapControl的视野范围
            // Grows width and height by 20%, so for example 500 by 300 becomes 600 by 360.
            pEnvelop.Width = pEnvelop.Width * 1.2;
            pEnvelop.Height = pEnvelop.Height * 1.2;
            
            IPoint pPoint = new PointClass();


            pPoint.X = pView.Extent.XMin + pView.Extent.Width / 2;
            pPoint.Y = pView.Extent.YMin + pView.Extent.Height / 2;
            pEnvelop.CenterAt(pPoint);

            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            pView.Extent = pEnvelop;
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);

            

        }

        //设置图示（点）顺序
        #region 设置图示（点）顺序

        private void mnuSendToBack_Click(object sender, System.EventArgs e)
        {
            IGraphicsContainerSelect pGraphicsContainerSelect = m_pActiveView as IGraphicsContainerSelect;
            IEnumElement pEnumElement = pGraphicsContainerSelect.SelectedElements;
            IElement pElement;
            if (pEnumElement != null)
            {
                // The first Next only checks that something is selected. The whole enumerator is
                // then handed to the container to move the selected elements to the back.
                pElement = pEnumElement.Next();
                if (pElement != null)
                {
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                    m_pGraphicsContainer.SendToBack(pEnumElement);

                    pElement = pEnumElement.Next();
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                }
            }
        }

        private void mnuSendBackward_Click(object sender, System.EventArgs e)
        {
            IGraphicsContainerSelect pGraphicsContainerSelect = m_pActiveView as IGraphicsContainerSelect;
            IEnumElement pEnumElement = pGraphicsContainerSelect.SelectedElements;
            IElement pElement;
            if (pEnumElement != null)
            {
                // Same pattern as send-to-back, moving the selection one step backward.
                pElement = pEnumElement.Next();
                if (pElement != null)
                {
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                    m_pGraphicsContainer.SendBackward(pEnumElement);

                    pElement = pEnumElement.Next();
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                }
            }
        }

        private void mnuBringForward_Click(object sender, EventArgs e)
        {
            IGraphicsContainerSelect pGraphicsContainerSelect = m_pActiveView as IGraphicsContainerSelect;
            IEnumElement pEnumElement = pGraphicsContainerSelect.SelectedElements;
            IElement pElement;
            if (pEnumElement != null)
            {
                // Same pattern, moving the selection one step forward.
                pElement = pEnumElement.Next();
                if (pElement != null)
                {
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                    m_pGraphicsContainer.BringForward(pEnumElement);

                    pElement = pEnumElement.Next();
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                }
            }
        }

        private void mnuBringToFront_Click(object sender, EventArgs e)
        {
            IGraphicsContainerSelect pGraphicsContainerSelect = m_pActiveView as IGraphicsContainerSelect;
            IEnumElement pEnumElement = pGraphicsContainerSelect.SelectedElements;
            IElement pElement;
            if (pEnumElement != null)
            {
                // Same pattern, moving the selection to the front.
                pElement = pEnumElement.Next();
                if (pElement != null)
                {
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                    m_pGraphicsContainer.BringToFront(pEnumElement);

                    pElement = pEnumElement.Next();
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                }
            }
        }



        #endregion

        #endregion

        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            object missing = System.Type.Missing;
            // Left button: hit-test the click in map units. The result overwrites the current
            // element even when it is null.
            if (button == 1)
            {
                IPoint pPoint = m_pScreenDisplay.DisplayTransformation.ToMapPoint(x, y);  //获取刚点击的point
                IElement pElement = this.GetHitElement(pPoint);  //判断鼠标点击的区域内是否存在Element

                m_pElement = pElement;
                // A shift value of 1 means Shift is held. A hit then adds to the selection and to
                // the bag, while a miss changes neither, although the current element has already
                // been cleared.
                if (shift == 1) //shift set flag is true!the left button waa pressed.
                {
                    if (pElement != null)
                    {
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                        m_pGeometryCollection.AddGeometry(pElement.Geometry, ref missing, ref missing);
                        IGraphicsContainerSelect pGraphicsContainerSelect = m_pActiveView as IGraphicsContainerSelect;
                        pGraphicsContainerSelect.SelectElement(pElement);
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                    }
                }
                else
                {
                    if (pElement != null)
                    {
                        IGraphicsContainerSelect pGraphicsContainerSelect = m_pActiveView as IGraphicsContainerSelect;
                        // A plain hit makes that element the only selection and restarts the bag
                        // with just its geometry.
                        pGraphicsContainerSelect.UnselectAllElements();
                        pGraphicsContainerSelect.SelectElement(pElement);  //鼠标左键点中区域时，选中图形
                        m_pGeometryCollection = new GeometryBagClass();
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                        m_pGeometryCollection.AddGeometry(pElement.Geometry, ref missing, ref missing);
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);

                    }
                    else
                    {
                        // A plain miss clears the selection and redraws the whole view, but leaves
                        // the bag as it was.
                        IGraphicsContainerSelect pGraphicsContainerSelect = m_pActiveView as IGraphicsContainerSelect;
                        pGraphicsContainerSelect.UnselectAllElements();
                        m_pActiveView.Refresh();
                    }
                }
            }

            //右键菜单区域
            m_MDPoint = new Point(x, y);


            // Button 2 opens the menu only when the bag holds a geometry, that is, after some
            // left-click hit since CreateMore.
            if (button == 2 && m_pGeometryCollection.GeometryCount > 0)
            {
                if (m_pElement is IGroupElement)
                {
                    mnuUnGroup.Enabled = true;    //选中组合图像了，所以mnu取消组合可用，默认设置为false
                }
                else
                {
                    mnuUnGroup.Enabled = false;
                }
                m_RightButton.Show(m_pMapControl, m_MDPoint);
            }
        }

        public override void OnKeyDown(int keyCode, int shift)
        {
            // Escape only removes the current element from the selection; any other selected
            // elements stay selected.
            if (keyCode == (int)Keys.Escape && m_pElement != null)/*esri.Key.ESC 即Esc键*/
            {
                //Get the selected elements.
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                IGraphicsContainerSelect pGraphicsContainerSelect = m_pActiveView as IGraphicsContainerSelect;
                pGraphicsContainerSelect.UnselectElement(m_pElement);
                m_pElement = null;
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            }
            else if (keyCode == (int)Keys.Delete && m_pElement != null)
            {
                // Delete removes only the current element from the container, not the rest of the
                // selection.
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                m_pGraphicsContainer.DeleteElement(m_pElement);
                this.m_MouseCursor = ResIco.wsnormal.Handle.ToInt32();
                m_pElement = null;
                m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            }
        }

        public override bool Deactivate()
        {
            // Leaving the tool clears every graphic selection and then returns true.
            this.m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);  
            IGraphicsContainerSelect pGraphicsContainerSelect = m_pActiveView as IGraphicsContainerSelect;
            pGraphicsContainerSelect.UnselectAllElements();
            this.m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);  //释放刷新原图象以覆盖更新
            return true;
        }

        private IElement GetHitElement(IPoint pPoint)
        {

            // Refreshes the cached graphics container from the focus map on each hit test; the
            // menu handlers edit this container.
            IMap pMap = m_pActiveView.FocusMap;
            m_pGraphicsContainer = pMap as IGraphicsContainer;

            // The search tolerance is 1/200 of the view width, for example 10 map units for a view
            // 2000 units wide, so it scales with zoom.
            double tolerance = this.m_pActiveView.Extent.Width / 200;
            IEnumElement pEnumElement = m_pGraphicsContainer.LocateElements(pPoint, tolerance);
            // Every element found by this hit test, not only the one that is returned.
            m_pEnumElement = pEnumElement;
            if (pEnumElement != null)
            {
                pEnumElement.Reset();
                IElement pElement = pEnumElement.Next();

                // Returns the first located element that is a fill-shape element and skips all
                // others. If none qualifies, or nothing is located, the result is null.
                while (pElement != null)
                {
                    if (pElement != null && pElement is IFillShapeElement)
                    {
                        return pElement;
                    }
                    else
                        pElement = pEnumElement.Next();
                }
                return null;
            }
            else
                return null;
        }

        #endregion
    }

}
