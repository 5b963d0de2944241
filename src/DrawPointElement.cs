/*
 * Places a marker graphic at each mouse press, coloured with the toolbar marker colour. No state
 * is kept between presses, so every press adds a separate element and there is no finishing step.
 */
using System.Drawing;
using IXVOTEC.MSRP.BaseCommandAndTool;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;


namespace IXVOTEC.MSRP.ElementBuilder
{/// <summary>
    /// 用于在地图上绘制标注点
    /// </summary>
    public class DrawPointElement : BaseTool
    {
        //Toolbar的Tooltip
        public override string Caption
        {
            get
            {
                return "绘制点注记";
            }
        }
        //Tool的类名
        public override string ClassName
        {
            get
            {
                return "DrawPointElement";
            }
        }
        //tool的编号
        public override int CmdIndex
        {
            get
            {
                return 1;
            }
        }
        //Tool的鼠标样式
        public override int Cursor
        {
            get
            {
                return ResToolBarIco.PointLineCousor.Handle.ToInt32();
            }
        }
        //Tool的图标
        public override Bitmap GetBitmap
        {
            get
            {
                return ResToolBarBmp.DrawPointElement;
            }
        }
        /// <summary>
        /// The setter only passes the value on to the base class.
        /// </summary>
        public override string CmdID
        {
            set
            {
                base.CmdID = value;
            }
        }

        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            // The pressed screen pixel is turned into map coordinates, which become the marker's
            // position.
            IPoint pPoint = m_pActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
            IMarkerElement pMarkerElement = new MarkerElementClass();
            // The element's default marker symbol is recoloured and assigned back, so only its
            // colour changes.
            IMarkerSymbol pMarkerSymbol = pMarkerElement.Symbol;
            pMarkerSymbol.Color = ElementToolBarDef.MarkerColor;
            pMarkerElement.Symbol = pMarkerSymbol;
            IElement pEle = pMarkerElement as IElement;
            //设置当前element挺高的位置
            pEle.Geometry = pPoint;
            // The foreground draw phase is refreshed before and after the add, as in the
            // text-along-line tool.
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewForeground, null, null);
            //增加标记点
            m_pActiveView.GraphicsContainer.AddElement(pEle, 0);
            //刷新界面
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewForeground, null, null);
        }
    }
}
