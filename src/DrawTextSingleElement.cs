/*
 * Places one text annotation per map click. A click converts the screen point to map coordinates,
 * adds an empty text element with the shared default symbol to the active view's graphics, and
 * shows an in-place text box at the clicked pixel. Pressing Enter or Escape, or moving focus out
 * of the box, writes the trimmed text into the element from the latest click, hides the box and
 * refreshes the view. The box is created once in CreateMore and hosted by the map control.
 * m_Element is the state that links the mouse handler to the text box handlers.
 */
using System;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using IXVOTEC.MSRP.ElementColorSymbol;

namespace IXVOTEC.MSRP.ElementBuilder
{
    /// <summary>
    /// 绘制单个文本元素
    /// </summary>
    public class DrawTextSingleElement : IXVOTEC.MSRP.BaseCommandAndTool.BaseTool
    {
        /// <summary>
        /// 图面要素对象
        /// </summary>
        IElement m_Element = null;
        /// <summary>
        /// 文本框
        /// </summary>
        private TextBox m_pTextboxInput = null;

        /// <summary>
        /// 按钮标题
        /// </summary>
        public override string Caption
        {
            get
            {
                return "绘制单个文本注记";
            }
        }

        /// <summary>
        /// 工具ID
        /// </summary>
        public override int CmdIndex
        {
            get
            {
                return 9;
            }
        }

        /// <summary>
        /// 工具调用函数名
        /// </summary>
        public override string ClassName
        {
            get
            {
                return "DrawTextSingleElemnt";
            }
        }

        /// <summary>
        /// 位图资源
        /// </summary>
        public override System.Drawing.Bitmap GetBitmap
        {
            get
            {
                return ResToolBarBmp.DrawTextSingleElement;
            }
        }

        /// <summary>
        /// 光标
        /// </summary>
        public override int Cursor
        {
            get
            {
                // The cursor is supplied to the host as the integer value of the icon resource's
                // native handle.
                return ResToolBarIco.PointLineCousor.Handle.ToInt32();
            }
        }

        /// <summary>
        /// 创建额外的控件
        /// </summary>
        public override void CreateMore()
        {
            //添加文本框
            m_pTextboxInput = new TextBox();                                               //以代码形式来添加控件
            // The box stays hidden until OnMouseDown positions and shows it.
            m_pTextboxInput.Visible = false;
            m_pTextboxInput.KeyDown += new KeyEventHandler(m_pTextboxInput_KeyDown);
            m_pTextboxInput.Leave += new EventHandler(m_pTextboxInput_Leave);
            // The box is a child of the map control, so the mouse x and y can be used directly as
            // its position.
            m_pMapControl.Controls.Add(m_pTextboxInput);        
        }

        /// <summary>
        /// Focus leaving the box commits the text the same way Enter does, so clicking elsewhere
        /// keeps what was typed.
        /// </summary>
        void m_pTextboxInput_Leave(object sender, EventArgs e)
        {
            ITextElement pTextElement = m_Element as ITextElement;
            if (m_Element != null)
            {
                // If the box is left empty, the element keeps empty text and stays in the graphics
                // container.
                pTextElement.Text = m_pTextboxInput.Text.Trim();
            }

            m_pTextboxInput.Visible = false;
            m_pActiveView.Refresh();
        }

        void m_pTextboxInput_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter and Escape both commit the trimmed text, so Escape does not discard what was
            // typed.
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                //判断文本元素是否为空
                ITextElement pTextElement = m_Element as ITextElement;
                if (m_Element != null)
                {
                    pTextElement.Text = m_pTextboxInput.Text.Trim();
                }

                m_pTextboxInput.Visible = false;
                m_pActiveView.Refresh();
            }
        }

        /// <summary>
        /// 鼠标按下
        /// </summary>
        /// <param name="button"></param>
        /// <param name="shift"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            //将屏幕坐标转换为图面坐标
            IPoint pPoint = m_pActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);

            //初始化TextElement对象
            ITextElement pTextElement = new TextElementClass();
            pTextElement.Symbol = ElementToolBarDef.TextSymbol;

            // The mouse x and y are pixel coordinates in the map control and are reused as the
            // box's top-left corner.
            m_pTextboxInput.Top = y;
            m_pTextboxInput.Left = x;
            m_pTextboxInput.Text = "";
            m_pTextboxInput.Visible = true;
            // Focus puts the caret in the box so typing starts at once. Focus leaving the box
            // later triggers the Leave handler.
            m_pTextboxInput.Focus();

            //设置默认文本
            pTextElement.Text = "";

            IElement pElement = pTextElement as IElement;
            // This is stored so the key and leave handlers update this element. A later click
            // replaces it, and earlier elements keep their text.
            m_Element = pElement;
            pElement.Geometry = pPoint;

            //添加图形元素，绘制Text
            IGraphicsContainer pGraphicsContainer = m_pActiveView as IGraphicsContainer;
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            // The element is added with the value 0 as its z-order argument.
            pGraphicsContainer.AddElement(pElement, 0);
            m_pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
        }

        /// <summary>
        /// 冻结
        /// </summary>
        /// <returns></returns>
        public override bool Deactivate()
        {
            // This check handles Deactivate being called before CreateMore has created the box.
            if (m_pTextboxInput != null)
                m_pMapControl.Controls.Remove(m_pTextboxInput);
            return true;
        }
    }
}
