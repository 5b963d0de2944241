/*
 * Lets the user draw a Bézier curve on the map and keeps it as a line graphic. The first mouse
 * press creates a curve feedback on the screen display and starts it at the pressed map point,
 * each later press adds a point, and moves with the left button held update the preview. A
 * double-click stops the feedback and, when it gives back a non-empty polyline, adds it as a line
 * element in the toolbar line colour. The feedback field is the only state: null means no curve is
 * in progress, and the double-click sets it back to null so the next press starts a new curve.
 */
using System.Drawing;
using IXVOTEC.MSRP.BaseCommandAndTool;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;


namespace IXVOTEC.MSRP.ElementBuilder
{/// <summary>
    /// 用于在地图上绘制曲线注记
    /// </summary>
    public class DrawBezierCurveElement : BaseTool
    {
        private INewBezierCurveFeedback m_pNewBezierCurveFeedback;//定义一个新的曲线画笔
        //tool的鼠标样式
        public override int Cursor
        {
            get
            {
                return ResToolBarIco.PointLineCousor.Handle.ToInt32();
            }
        }
        //tool的图标
        public override Bitmap GetBitmap
        {
            get
            {
                return ResToolBarBmp.DrawBezierCurveElement;
            }
        }
        //tool的编号
        public override int CmdIndex
        {
            get
            {
                return 4;
            }
        }
        public override string ClassName
        {
            get
            {
                return "DrawBezierCurveElement";
            }
        }
        //tool的标题
        public override string Caption
        {
            get
            {
                return "绘制贝塞尔曲线注记";
            }
        }

        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            // Screen pixels are turned into map coordinates, which are the units both the feedback
            // and the stored element use.
            IPoint pPoint = m_pActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
            if (m_pNewBezierCurveFeedback == null)//如果是首次点击地理图，初始化
            {
                m_pNewBezierCurveFeedback = new NewBezierCurveFeedbackClass();
                m_pNewBezierCurveFeedback.Display = m_pActiveView.ScreenDisplay;
                //确定曲线的起点
                m_pNewBezierCurveFeedback.Start(pPoint);//指定新贝塞尔曲线的起点
            }
            else//如果非首次点击地理图，直接加点
            {
                m_pNewBezierCurveFeedback.AddPoint(pPoint);//将新点添加到指定的点集合（贝塞尔曲线）中
            }
        }
        public override void OnMouseMove(int button, int shift, int x, int y)
        {
            IPoint pPoint = m_pActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
            // Only the left button (value 1) moves the preview; moves with no button held, or with
            // another button, are ignored.
            if (button == 1)//左键按下
            {
                if (m_pNewBezierCurveFeedback != null)
                {
                    m_pNewBezierCurveFeedback.MoveTo(pPoint);//在左键按下的情况下，猜测曲线的下一个顶点所在的位置。每次猜测后，NBCF都会发出一个更新
                }
            }
        }
        public override void OnDblClick()
        {
            if (m_pNewBezierCurveFeedback != null)
            {
                // The checks below add nothing when Stop gives back null or an empty polyline.
                IPolyline geometry = m_pNewBezierCurveFeedback.Stop();//终止绘制贝塞尔曲线
                if (geometry != null && !geometry.IsEmpty)
                {
                    IElement ele = new LineElementClass();
                    ILineElement lineEle = ele as ILineElement;
                    ILineSymbol pSym = lineEle.Symbol;
                    pSym.Color = ElementToolBarDef.LineColor;
                    lineEle.Symbol = pSym;
                    ele.Geometry = geometry;
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                    // The 0 is the z-order argument of AddElement.
                    m_pActiveView.GraphicsContainer.AddElement(ele, 0);//在地图上添加注记
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                }
                // Cleared whether or not an element was added, so a curve that gave no geometry
                // does not block the next one.
                m_pNewBezierCurveFeedback = null;//反初始化
            }
        }
    }
}
