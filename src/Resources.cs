using System.Drawing;
using System.Windows.Forms;

namespace IXVOTEC.MSRP.ElementBuilder
{
    /// <summary>
    /// 工具条图标. The art is missing: each tool gets a blank 16×16 placeholder.
    /// </summary>
    internal static class ResToolBarBmp
    {
        private static Bitmap Blank { get { return new Bitmap(16, 16); } }

        internal static Bitmap DrawPointElement { get { return Blank; } }
        internal static Bitmap DrawLineElement { get { return Blank; } }
        internal static Bitmap DrawFreeHandLine { get { return Blank; } }
        internal static Bitmap DrawBezierCurveElement { get { return Blank; } }
        internal static Bitmap DrawEnvelopElement { get { return Blank; } }
        internal static Bitmap DrawEllipticArcElement { get { return Blank; } }
        internal static Bitmap DrawTextSingleElement { get { return Blank; } }
        internal static Bitmap DrawLineTextElement { get { return Blank; } }
        internal static Bitmap EditElement { get { return Blank; } }
        internal static Bitmap AdvanceEditElement { get { return Blank; } }
    }

    /// <summary>
    /// 绘制工具的光标. The art is missing: the stock cursor that fits the name stands in.
    /// </summary>
    internal static class ResToolBarIco
    {
        internal static Cursor PointLineCousor { get { return Cursors.Cross; } }
    }

    /// <summary>
    /// 编辑工具的光标. The art is missing: the stock cursors that fit the names stand in.
    /// </summary>
    internal static class ResIco
    {
        internal static Cursor wsnormal { get { return Cursors.Default; } }
        internal static Cursor cui_allMove { get { return Cursors.SizeAll; } }
        internal static Cursor moveico { get { return Cursors.Hand; } }
        internal static Cursor ReziseLowerRightEvelope { get { return Cursors.SizeNWSE; } }
        internal static Cursor ReziseLowerLeftEvelope { get { return Cursors.SizeNESW; } }
    }
}
