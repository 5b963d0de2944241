// Stand-in for the GIS engine's map control, which cannot be had here: holds the map, passes the
// mouse and keys to the current tool and paints the elements plainly.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;

namespace ESRI.ArcGIS.Controls
{
    public class MapControl : Control
    {
        private readonly MapClass m_Map = new MapClass();
        private ITool m_CurrentTool;

        public MapControl()
        {
            DoubleBuffered = true;
            BackColor = System.Drawing.Color.White;
            m_Map.Display.Control = this;
        }

        public IMap Map { get { return m_Map; } }

        public IActiveView ActiveView { get { return m_Map; } }

        /// <summary>Setting it calls the old tool's Deactivate; false keeps the old tool.</summary>
        public ITool CurrentTool
        {
            get { return m_CurrentTool; }
            set
            {
                if (value == m_CurrentTool) return;
                if (m_CurrentTool != null && !m_CurrentTool.Deactivate()) return;
                m_CurrentTool = value;
                ShowToolCursor();
            }
        }

        /// <summary>
        /// This stub shows a tool's cursor handle only when it matches a stock cursor, and the
        /// default arrow otherwise, whereas the engine's control shows the cursor for whatever
        /// handle the tool gives.
        /// </summary>
        private void ShowToolCursor()
        {
            int handle = m_CurrentTool == null ? 0 : m_CurrentTool.Cursor;
            Cursor = typeof(Cursors).GetProperties().Select(p => (Cursor)p.GetValue(null, null))
                .FirstOrDefault(c => c.Handle.ToInt32() == handle) ?? Cursors.Default;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            m_Map.SetDeviceSize(ClientSize.Width, ClientSize.Height);
            base.OnSizeChanged(e);
        }

        private static int Button(MouseEventArgs e)
        {
            return (e.Button == MouseButtons.Left ? 1 : 0) | (e.Button == MouseButtons.Right ? 2 : 0)
                | (e.Button == MouseButtons.Middle ? 4 : 0);
        }

        private static int Shift
        {
            get
            {
                return ((ModifierKeys & Keys.Shift) != 0 ? 1 : 0) | ((ModifierKeys & Keys.Control) != 0 ? 2 : 0)
                    | ((ModifierKeys & Keys.Alt) != 0 ? 4 : 0);
            }
        }

        /// <summary>Passes an event to the current tool, unless a rubber band is tracking the mouse.</summary>
        private void Pass(Action<ITool> call)
        {
            if (m_CurrentTool == null || m_Map.Display.Tracking) return;
            call(m_CurrentTool);
            ShowToolCursor();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            if (m_Map.Display.Tracking) return;
            m_Map.Display.PressPoint = e.Location;
            Pass(t => t.OnMouseDown(Button(e), Shift, e.X, e.Y));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Pass(t => t.OnMouseMove(Button(e), Shift, e.X, e.Y));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Pass(t => t.OnMouseUp(Button(e), Shift, e.X, e.Y));
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            Pass(t => t.OnDblClick());
        }

        protected override bool IsInputKey(Keys keyData) { return true; }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            Pass(t => t.OnKeyDown((int)e.KeyCode, Shift));
        }

        /// <summary>Each element plainly in its symbol's colour; the vertices of selected ones marked.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // This stub paints only the graphic elements, as flat shapes in their symbol colours,
            // whereas the engine's control also draws the map's layers.
            base.OnPaint(e);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            foreach (IElement element in m_Map.Elements) PaintElement(e.Graphics, element);
            foreach (IElement element in m_Map.Selected.Where(s => MapClass.Drawable(s.Geometry)))
                foreach (PointF p in Pixels(element.Geometry).SelectMany(part => part))
                    e.Graphics.FillRectangle(Brushes.Cyan, p.X - 3, p.Y - 3, 6, 6);
        }

        private static System.Drawing.Color ColorOf(IColor color)
        {
            return ColorTranslator.FromWin32(color.RGB);
        }

        private List<PointF[]> Pixels(IGeometry g)
        {
            IEnumerable<IEnumerable<IPoint>> parts = g is Polycurve c ? c.Parts : (IEnumerable<IEnumerable<IPoint>>)new[] { new[] { (IPoint)g } };
            return parts.Select(part => part.Select(p => m_Map.Display.FromMapPoint(p)).ToArray()).ToList();
        }

        private void PaintElement(Graphics graphics, IElement element)
        {
            if (element is GroupElement group)
            {
                IEnumElement members = group.Elements;
                for (IElement member = members.Next(); member != null; member = members.Next()) PaintElement(graphics, member);
                return;
            }
            if (!MapClass.Drawable(element.Geometry)) return;
            List<PointF[]> parts = Pixels(element.Geometry);
            if (parts.SelectMany(p => p).Any(p => Math.Abs(p.X) > 1e6 || Math.Abs(p.Y) > 1e6)) return;
            if (element is ITextElement text)
            {
                using (var brush = new SolidBrush(ColorOf(text.Symbol.Color)))
                using (var font = new Font(Font.FontFamily, (float)Math.Max(text.Symbol.Size, 1)))
                    graphics.DrawString(text.Text ?? "", font, brush, parts[0][0]);
            }
            else if (element is IMarkerElement marker)
            {
                float size = (float)marker.Symbol.Size;
                using (var brush = new SolidBrush(ColorOf(marker.Symbol.Color)))
                    graphics.FillRectangle(brush, parts[0][0].X - size / 2, parts[0][0].Y - size / 2, size, size);
            }
            else if (element is ILineElement line)
            {
                using (var pen = new Pen(ColorOf(line.Symbol.Color), (float)line.Symbol.Width))
                    foreach (PointF[] part in parts.Where(p => p.Length > 1)) graphics.DrawLines(pen, part);
            }
            else if (element is IFillShapeElement fill)
            {
                IFillSymbol symbol = fill.Symbol;
                ILineSymbol outline = symbol.Outline;
                using (var path = new System.Drawing.Drawing2D.GraphicsPath())
                using (var brush = new SolidBrush(ColorOf(symbol.Color)))
                using (var pen = new Pen(ColorOf(outline.Color), (float)outline.Width))
                {
                    foreach (PointF[] ring in parts.Where(p => p.Length > 2)) path.AddPolygon(ring);
                    graphics.FillPath(brush, path);
                    graphics.DrawPath(pen, path);
                }
            }
        }
    }
}
