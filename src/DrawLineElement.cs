/*
 * Lets the user draw a polyline on the map and keeps it as a line graphic. The first mouse press
 * starts a line feedback at the pressed map point, each later press adds a vertex, and every mouse
 * move previews the next segment to the pointer. A double-click or the Enter key stops the
 * feedback and, if the polyline is not empty, adds a line element in the toolbar line colour;
 * Escape stops it and adds nothing. The feedback field is the only state, null while no line is in
 * progress, and each way of finishing sets it back to null, including an exception while finishing
 * by double-click.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using IXVOTEC.MSRP.BaseCommandAndTool;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;


namespace IXVOTEC.MSRP.ElementBuilder
{/// <summary>
    /// 用于在地图上绘制线注记的工具
    /// </summary>
    public class DrawLineElement : BaseTool
    {
        private INewLineFeedback m_pNewLineFeedback;//定义一个新的线画笔
        //tool的标题
        public override string Caption
        {
            get
            {
                return "绘制线注记";
            }
        }
        public override string ClassName
        {
            get
            {
                return "DrawLineElement";
            }
        }
        /// <summary>
        /// Only a setter is overridden here, and it passes the value straight to the base class.
        /// </summary>
        public override string CmdID
        {
            set
            {
                base.CmdID = value;
            }
        }
        public override int Cursor
        {
            get
            {
                return ResToolBarIco.PointLineCousor.Handle.ToInt32();
            }
        }
        public override Bitmap GetBitmap
        {
            get
            {
                return ResToolBarBmp.DrawLineElement;
            }
        }
        public override int CmdIndex
        {
            get
            {
                return 2;
            }
        }
        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            IPoint pPoint = m_pActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
            if (m_pNewLineFeedback == null)
            {
                m_pNewLineFeedback = new NewLineFeedbackClass();
                m_pNewLineFeedback.Display = m_pActiveView.ScreenDisplay;
                m_pNewLineFeedback.Start(pPoint);
            }
            else
            {
                // Each further press becomes a vertex in press order, so presses at A, B and C
                // give the line A-B-C.
                m_pNewLineFeedback.AddPoint(pPoint);
            }
        }
        public override void OnMouseMove(int button, int shift, int x, int y)
        {
            IPoint pPoint = m_pActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
            if (m_pNewLineFeedback != null)//持续移动，不用管左右键
            {
                m_pNewLineFeedback.MoveTo(pPoint);
            }
        }
        public override void OnDblClick()
        {//绘制线退出的时候需要礼貌一点，否则程序会彻底崩溃
            // Any exception thrown while finishing the line is swallowed, and the feedback is
            // dropped with it, so the next click starts a new line.
            try
            {
                if (m_pNewLineFeedback != null)
                {
                    // Stop ends the feedback and returns the polyline through the points added so
                    // far.
                    IPolyline geometry = m_pNewLineFeedback.Stop();
                    if (geometry != null && !geometry.IsEmpty)
                    {
                        IElement ele = new LineElementClass();
                        ILineElement lineEle = ele as ILineElement;
                        // The element's default symbol is recoloured and assigned back, so only
                        // its colour changes.
                        ILineSymbol pSym = lineEle.Symbol;
                        pSym.Color = ElementToolBarDef.LineColor;
                        lineEle.Symbol = pSym;
                        ele.Geometry = geometry;
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                        // The graphics draw phase is refreshed before and after the add, so the
                        // view's graphics are redrawn with the new line.
                        m_pActiveView.GraphicsContainer.AddElement(ele, 0);
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                    }
                    m_pNewLineFeedback = null;//反初始化
                }
            }
            catch (Exception)
            {
                m_pNewLineFeedback = null;
            }
        }
        public override void OnKeyDown(int keyCode, int shift)
        {
            //enter键;把绘制的结果保存
            if (keyCode == (int)Keys.Enter)
            {
                if (m_pNewLineFeedback != null)
                {
                    IPolyline pGeom = m_pNewLineFeedback.Stop();
                    // Same null and empty check as the double-click path, so both ways of
                    // finishing give the same element.
                    if (pGeom != null && pGeom.IsEmpty != true)
                    {
                        // Lines finished with Enter take the toolbar line colour too.
                        IElement ele = new LineElementClass();
                        ILineElement lineEle = ele as ILineElement;
                        ILineSymbol pSym = lineEle.Symbol;
                        pSym.Color = ElementToolBarDef.LineColor;
                        lineEle.Symbol = pSym;
                        ele.Geometry = pGeom;
                        //刷新界面
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                        //增加线
                        m_pActiveView.GraphicsContainer.AddElement(ele, 0);
                        //刷新界面
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                    }
                    m_pNewLineFeedback = null;//反初始化
                }
            }
            //esc键：放弃绘制
            if (keyCode == (int)Keys.Escape)
            {
                if (m_pNewLineFeedback != null)
                {
                    // The polyline Stop returns is dropped, so nothing is added.
                    m_pNewLineFeedback.Stop();
                    m_pNewLineFeedback = null;
                }
            }
        }
    }
}
