/*
 * Lets the user draw a line on the map and place text along it. Each mouse press tracks a new
 * rubber line, makes a text path from its geometry, gives a text element the toolbar text symbol
 * carrying that path, adds the element with empty text to the graphics container, and shows a text
 * box at the pressed point. The text typed into the box is written, trimmed, into that element
 * when the box loses focus or when Enter or Escape is pressed, and the whole view is then
 * refreshed. CreateMore has to run before the first press, since it makes the text box and hooks
 * its events; Deactivate takes the box off the map control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using IXVOTEC.MSRP.BaseCommandAndTool;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;


namespace IXVOTEC.MSRP.ElementBuilder
{/// <summary>
    /// 用在地图上绘制文本标注的工具
    /// </summary>
    public class DrawLineTextElement : BaseTool
    {
        /// <summary>
        /// Holds the element from the latest press; the text box handlers write into it.
        /// </summary>
        private IElement m_Element = null;//定义一个Element
        /// <summary>
        /// Null until CreateMore runs, so OnMouseDown depends on CreateMore having been called.
        /// </summary>
        private TextBox m_pTextboxInput = null;//定义一个Texbox用来显示输入的文本
        //tool的鼠标样式
        public override int Cursor
        {
            get
            {

                return ResToolBarIco.PointLineCousor.Handle.ToInt32();
            }
        }
        //tool的标题
        public override string Caption
        {
            get
            {
                return "绘制沿线文本注记";
            }
        }
        //tool的编号
        public override int CmdIndex
        {
            get
            {
                return 10;
            }
        }
        public override string ClassName
        {
            get
            {
                return "DrawTextElement";
            }
        }
        public override Bitmap GetBitmap
        {
            get
            {
                return ResToolBarBmp.DrawLineTextElement;
            }
        }
        /// <summary>
        /// Item是否开始新的一组
        /// </summary>
        public override bool IsFlowSeparator
        {
            get
            {
                return true;
            }
        }
        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            IRubberBand rubberBand = new RubberLineClass();//画一条新的线
            // TrackNew lets the user draw the line from this press on the screen display and
            // returns its geometry.
            IGeometry pGeometry = rubberBand.TrackNew(m_pActiveView.ScreenDisplay, null);
            //textpath
            ITextPath textPath = new SimpleTextPathClass();
            textPath.Geometry = pGeometry;
            //iTextSymbol
            ISimpleTextSymbol iTextSymbol = new TextSymbolClass();
            iTextSymbol.TextPath = textPath;
            //text element
            ITextElement textElement = new TextElementClass();
            textElement.Symbol = iTextSymbol;
            // The toolbar's text symbol replaces the one set just above, so the path of the
            // tracked line is put on the copy that the element gives back, which is set again.
            textElement.Symbol = ElementToolBarDef.TextSymbol;
            iTextSymbol = (ISimpleTextSymbol)textElement.Symbol;
            iTextSymbol.TextPath = textPath;
            textElement.Symbol = iTextSymbol;
            // The box lies in the map control (see CreateMore), so the pixel position of the press
            // places it at the click point.
            m_pTextboxInput.Top = y;
            m_pTextboxInput.Left = x;
            m_pTextboxInput.Text = "";
            m_pTextboxInput.Visible = true;
            m_pTextboxInput.Focus();
            textElement.Text = "";
            IElement pElement = textElement as IElement;
            m_Element = pElement;
            // The element gets the tracked geometry as well as the text path in its symbol.
            pElement.Geometry = pGeometry;
            IGraphicsContainer pGraphicsContainer = (IGraphicsContainer)m_pActiveView;
            // Here the foreground phase is refreshed, not the graphics phase used by the line and
            // rectangle tools.
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewForeground, null, null);
            pGraphicsContainer.AddElement(pElement, 0);
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewForeground, null, null);
        }
        public override void CreateMore()
        {
            //添加textbox控件用来输入注记文本
            m_pTextboxInput = new TextBox();
            m_pTextboxInput.Visible = false;
            m_pTextboxInput.KeyDown += m_pTextboxInput_KeyDown;
            m_pTextboxInput.Leave += m_pTextboxInput_Leave;
            m_pMapControl.Controls.Add(m_pTextboxInput);
        }
        private void m_pTextboxInput_Leave(object sender, EventArgs e)
        {
            //当鼠标离开文本框时，将element的text设为输入的text
            ITextElement textElement = m_Element as ITextElement;
            if (m_Element != null)
            {
                // Leading and trailing blanks are dropped, so "  river " is stored as "river".
                textElement.Text = m_pTextboxInput.Text.Trim();
            }
            m_pTextboxInput.Visible = false;
            m_pActiveView.Refresh();//如果只是用partialfresh会导致，添加完注记之后，没有隐藏
        }
        private void m_pTextboxInput_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter and Escape both commit the trimmed text, so Escape does not cancel the entry.
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)//当输入文本框时，按回车和退出将element的text设为输入的text
            {
                ITextElement textElement = m_Element as ITextElement;
                if (m_Element != null)
                {
                    textElement.Text = m_pTextboxInput.Text.Trim();
                }
                m_pTextboxInput.Visible = false;
                m_pActiveView.Refresh();//如果只是用partialfresh会导致，添加完注记之后，没有隐藏
            }
        }
        public override bool Deactivate()
        {
            if (m_pTextboxInput != null)
            {
                // Returns true whether or not a text box was made.
                m_pMapControl.Controls.Remove(m_pTextboxInput);
            }
            return true;
        }

    }
}
