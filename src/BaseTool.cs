using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;

namespace IXVOTEC.MSRP.BaseCommandAndTool
{
    /// <summary>
    /// 工具基类: binds a tool to the map control and gives it a right-click menu.
    /// </summary>
    public abstract class BaseTool : ICommand, ITool
    {
        protected MapControl m_pMapControl;
        protected IMap m_pMap;
        protected IActiveView m_pActiveView;
        protected ContextMenuStrip m_RightButton;
        private string m_CmdID;

        public abstract string Caption { get; }
        public abstract string ClassName { get; }
        public abstract int CmdIndex { get; }
        public abstract Bitmap GetBitmap { get; }

        /// <summary>A cursor handle; 0 for the default cursor.</summary>
        public virtual int Cursor { get { return 0; } }

        /// <summary>Whether the tool starts a new group on the toolbar.</summary>
        public virtual bool IsFlowSeparator { get { return false; } }

        public virtual string CmdID
        {
            get { return m_CmdID; }
            set { m_CmdID = value; }
        }

        /// <summary>Takes the map control and binds the map and its view.</summary>
        public virtual void OnCreate(object hook)
        {
            m_pMapControl = (MapControl)hook;
            m_pMap = m_pMapControl.Map;
            m_pActiveView = m_pMapControl.ActiveView;
        }

        /// <summary>The tool is picked: a fresh, empty right-click menu, then what the tool adds.</summary>
        public virtual void OnClick()
        {
            if (m_RightButton != null) m_RightButton.Dispose();
            m_RightButton = new ContextMenuStrip();
            CreateMore();
        }

        /// <summary>Adds the tool's own controls and menu items; Deactivate takes them away again.</summary>
        public virtual void CreateMore() { }

        public virtual void OnMouseDown(int button, int shift, int x, int y) { }
        public virtual void OnMouseMove(int button, int shift, int x, int y) { }
        public virtual void OnMouseUp(int button, int shift, int x, int y) { }
        public virtual void OnDblClick() { }
        public virtual void OnKeyDown(int keyCode, int shift) { }

        public virtual bool Deactivate() { return true; }
    }
}
