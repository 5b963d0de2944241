// Stand-in for the GIS engine's command and tool interfaces, which cannot be had here: only what
// the map control and the example host call.
namespace ESRI.ArcGIS.SystemUI
{
    public interface ICommand
    {
        string Caption { get; }
        void OnCreate(object hook);
        void OnClick();
    }

    public interface ITool
    {
        /// <summary>A cursor handle; 0 for the default cursor.</summary>
        int Cursor { get; }
        void OnMouseDown(int button, int shift, int x, int y);
        void OnMouseMove(int button, int shift, int x, int y);
        void OnMouseUp(int button, int shift, int x, int y);
        void OnDblClick();
        void OnKeyDown(int keyCode, int shift);
        bool Deactivate();
    }
}
