/*
 * Keeps the shared engine colours that new elements take and the three toolbar items that set
 * them. The static constructor seeds each colour from its item's starting colour and hooks the
 * item's ColorPicked. A colour a person picks is then converted, stored and passed to the matching
 * event. Setting an item's SelectedColor from code changes no field.
 */
using System.Drawing;
using ESRI.ArcGIS.Display;
using IXVOTEC.MSRP.ElementColorSymbol;

namespace IXVOTEC.MSRP.ElementBuilder
{
    /// <summary>
    /// 注记工具条的颜色: the colours that new elements take, and the three colour items that set
    /// them. A colour picked in an item is set and its event raised with it.
    /// </summary>
    public static class ElementToolBarDef
    {
        /// <summary>
        /// Assigning these from code neither repaints the items nor raises an event.
        /// </summary>
        public static IColor MarkerColor;
        public static IColor LineColor;
        public static IColor FillColor;
        public static ITextSymbol TextSymbol = new TextSymbolClass();

        public static event SelectColorChangeDele OnMarkerColorChange;
        public static event SelectColorChangeDele OnLineColorChange;
        public static event SelectColorChangeDele OnFillColorChange;

        public static readonly ColorToolStripButton MarkerToolStripItem = new ColorToolStripButton("点颜色", Color.Red);
        public static readonly ColorToolStripButton LineToolStripItem = new ColorToolStripButton("线颜色", Color.Blue);
        public static readonly ColorToolStripButton FillToolStripItem = new ColorToolStripButton("面颜色", Color.Yellow);

        static ElementToolBarDef()
        {
            MarkerColor = ToEsriColor(MarkerToolStripItem.SelectedColor);
            LineColor = ToEsriColor(LineToolStripItem.SelectedColor);
            FillColor = ToEsriColor(FillToolStripItem.SelectedColor);
            MarkerToolStripItem.ColorPicked += delegate
            {
                // Stored before the event is raised, so a handler that reads the field sees the
                // new colour.
                MarkerColor = ToEsriColor(MarkerToolStripItem.SelectedColor);
                if (OnMarkerColorChange != null) OnMarkerColorChange(MarkerColor);
            };
            LineToolStripItem.ColorPicked += delegate
            {
                LineColor = ToEsriColor(LineToolStripItem.SelectedColor);
                if (OnLineColorChange != null) OnLineColorChange(LineColor);
            };
            FillToolStripItem.ColorPicked += delegate
            {
                FillColor = ToEsriColor(FillToolStripItem.SelectedColor);
                if (OnFillColorChange != null) OnFillColorChange(FillColor);
            };
        }

        private static IColor ToEsriColor(Color color)
        {
            // ToWin32 puts red in the low byte: Color.Red gives 0x0000FF and Color.Blue 0xFF0000.
            // Each call makes a new object, so an IColor taken earlier keeps the old colour.
            return new RgbColorClass { RGB = ColorTranslator.ToWin32(color) };
        }
    }
}
