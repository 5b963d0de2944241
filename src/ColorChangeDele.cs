/*
 * Callback signature for passing a newly selected colour to listeners.
 */
namespace IXVOTEC.MSRP.ElementBuilder
{
    using ESRI.ArcGIS.Display;

    public delegate void SelectColorChangeDele(IColor pNewColor);
}
