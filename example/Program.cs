/*
 * Builds a window in which a map control fills the space below a flowing toolbar. The toolbar has
 * one button per annotation tool, sorted by CmdIndex, then a separator and the three colour items.
 * Each tool is bound to the map control before any click. A click on a tool's button calls the
 * tool's OnClick, makes it the control's current tool and checks that button alone.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Controls;
using IXVOTEC.MSRP.BaseCommandAndTool;
using IXVOTEC.MSRP.ElementBuilder;

namespace ElementBuilder.Example
{
    /// <summary>
    /// The host program's part: a map control under a toolbar of the ten annotation tools and the
    /// three colour items.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            var form = new Form { Text = "ElementBuilder", Width = 1000, Height = 700 };
            var mapControl = new MapControl { Dock = DockStyle.Fill };
            var toolStrip = new ToolStrip { LayoutStyle = ToolStripLayoutStyle.Flow };
            BaseTool[] tools =
            {
                new DrawPointElement(), new DrawLineElement(), new DrawFreeHandLineElement(),
                new DrawBezierCurveElement(), new DrawEnvelopElement(), new DrawEllipticArcElement(),
                new DrawTextSingleElement(), new DrawLineTextElement(), new EditElement(), new AdvanceEditElement()
            };
            // OrderBy is stable, so tools with the same CmdIndex keep their order in the array.
            foreach (BaseTool tool in tools.OrderBy(t => t.CmdIndex))
            {
                BaseTool picked = tool;
                if (tool.IsFlowSeparator) toolStrip.Items.Add(new ToolStripSeparator());
                var button = new ToolStripButton(tool.Caption, tool.GetBitmap);
                tool.OnCreate(mapControl);
                button.Click += delegate
                {
                    // A second click on the current tool's button does nothing, so its OnClick is
                    // not run twice.
                    if (mapControl.CurrentTool == picked) return;
                    picked.OnClick();
                    mapControl.CurrentTool = picked;
                    // Also unchecks the three colour items, since they derive from
                    // ToolStripButton.
                    foreach (ToolStripButton b in toolStrip.Items.OfType<ToolStripButton>()) b.Checked = b == button;
                };
                toolStrip.Items.Add(button);
            }
            toolStrip.Items.Add(new ToolStripSeparator());
            toolStrip.Items.Add(ElementToolBarDef.MarkerToolStripItem);
            toolStrip.Items.Add(ElementToolBarDef.LineToolStripItem);
            toolStrip.Items.Add(ElementToolBarDef.FillToolStripItem);
            // Docking is laid out from the last-added control back, so the toolbar takes the top
            // first and the map fills what remains.
            form.Controls.Add(mapControl);
            form.Controls.Add(toolStrip);
            Application.Run(form);
        }
    }
}
