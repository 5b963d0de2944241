using System.Drawing;
using ESRI.ArcGIS.Display;

namespace IXVOTEC.MSRP.MapLayerManagerLib
{
    /// <summary>
    /// 地图颜色转换
    /// </summary>
    public static class MapLayerAOUtil
    {
        /// <summary>The engine's colour, a Win32 COLORREF, as a .NET colour.</summary>
        public static Color ConvertEsriColorToDotNetColor(IColor pColor)
        {
            return ColorTranslator.FromWin32(pColor.RGB);
        }
    }
}
