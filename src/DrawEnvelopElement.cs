/*
 * Lets the user drag out a rectangle on the map and keeps it as a filled rectangle graphic. The
 * first mouse press starts an envelope feedback at the pressed map point, and every mouse move,
 * with or without a button, stretches it to the pointer. A double-click or the Enter key stops the
 * feedback and, if the envelope is not empty, adds a rectangle element filled in the toolbar fill
 * colour and outlined in the toolbar line colour; Escape stops it and adds nothing. The feedback
 * field is the only state, null while no rectangle is in progress, and each way of finishing sets
 * it back to null.
 */
using System.Drawing;
using System.Windows.Forms;
using IXVOTEC.MSRP.BaseCommandAndTool;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;


namespace IXVOTEC.MSRP.ElementBuilder
{/// <summary>
    /// 用在地图上绘制矩形注记的工具
    /// </summary>
    public class DrawEnvelopElement : BaseTool
    {
        private INewEnvelopeFeedback m_pNewEnvelopeFeedback;//定义一个新的矩形画笔
        public override string Caption
        {
            get
            {
                return "绘制矩形注记";
            }
        }
        public override string ClassName
        {
            get
            {
                return "DrawEnvelopElement";
            }
        }
        public override int CmdIndex
        {
            get
            {
                return 6;
            }
        }
        public override Bitmap GetBitmap
        {
            get
            {
                return ResToolBarBmp.DrawEnvelopElement;
            }
        }
        public override int Cursor
        {
            get
            {
                return ResToolBarIco.PointLineCousor.Handle.ToInt32();
            }
        }
        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            IPoint pPoint = m_pActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
            // Presses while a rectangle is already in progress do nothing, since the rectangle is
            // set by its start point and the pointer position.
            if (m_pNewEnvelopeFeedback == null)
            {
                m_pNewEnvelopeFeedback = new NewEnvelopeFeedbackClass();
                m_pNewEnvelopeFeedback.Display = m_pActiveView.ScreenDisplay;
                m_pNewEnvelopeFeedback.Start(pPoint);
            }
        }
        public override void OnMouseMove(int button, int shift, int x, int y)
        {
            IPoint pPoint = m_pActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
            if (m_pNewEnvelopeFeedback != null)//持续移动，不用管左右键
            {
                m_pNewEnvelopeFeedback.MoveTo(pPoint);
            }
        }
        public override void OnDblClick()
        {
            if (m_pNewEnvelopeFeedback != null)
            {
                // The envelope spans the start point and the last moved-to point: a start at (10,
                // 20) and a last move to (40, 5) give x from 10 to 40 and y from 5 to 20.
                IEnvelope pEnv = m_pNewEnvelopeFeedback.Stop();
                if (pEnv != null && !pEnv.IsEmpty)
                {
                    IFillShapeElement prec = new RectangleElementClass();
                    IFillSymbol fillSymbol = prec.Symbol;
                    fillSymbol.Color = ElementToolBarDef.FillColor;
                    // The outline is recoloured and put back into the fill symbol before the fill
                    // symbol is put on the element, so both colours reach it.
                    ILineSymbol pLineSymbol = fillSymbol.Outline;
                    pLineSymbol.Color = ElementToolBarDef.LineColor;
                    fillSymbol.Outline = pLineSymbol;
                    prec.Symbol = fillSymbol;
                    IElement pEle = prec as IElement;
                    //设置矩形的空间位置
                    pEle.Geometry = pEnv;
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                    m_pActiveView.GraphicsContainer.AddElement(pEle, 0);
                    m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                }
                m_pNewEnvelopeFeedback = null;//反初始化
            }
        }


        /// <summary>
        /// Keys other than Enter and Escape fall through both checks and change nothing.
        /// </summary>
        public override void OnKeyDown(int keyCode, int shift)
        {
            //enter键;把绘制的结果保存
            if (keyCode == (int)Keys.Enter)
            {
                if (m_pNewEnvelopeFeedback != null)
                {
                    IEnvelope penv = m_pNewEnvelopeFeedback.Stop();
                    if (penv != null && penv.IsEmpty != true)
                    {
                        // Enter sets the toolbar colours, as a double-click does.
                        IElement pEle = new RectangleElementClass();
                        IFillShapeElement prec = pEle as IFillShapeElement;
                        IFillSymbol fillSymbol = prec.Symbol;
                        fillSymbol.Color = ElementToolBarDef.FillColor;
                        ILineSymbol pLineSymbol = fillSymbol.Outline;
                        pLineSymbol.Color = ElementToolBarDef.LineColor;
                        fillSymbol.Outline = pLineSymbol;
                        prec.Symbol = fillSymbol;
                        pEle.Geometry = penv;
                        //刷新界面
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                        //增加矩形
                        m_pActiveView.GraphicsContainer.AddElement(pEle, 0);
                        //刷新界面
                        m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                    }
                    m_pNewEnvelopeFeedback = null;//反初始化
                }
            }
            //esc键：放弃绘制
            if (keyCode == (int)Keys.Escape)
            {
                if (m_pNewEnvelopeFeedback != null)
                {
                    // Stop ends the rubber-band display; the envelope it returns is dropped.
                    m_pNewEnvelopeFeedback.Stop();
                    m_pNewEnvelopeFeedback = null;
                }
            }
        }
    }
}
