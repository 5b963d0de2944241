using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using IXVOTEC.MSRP.BaseCommandAndTool;

namespace ElementBuilder.Tests
{
    /// <summary>The map control with its events raised as Windows Forms raises them.</summary>
    public class TestMapControl : MapControl
    {
        public void Down(int x, int y, MouseButtons button = MouseButtons.Left) { OnMouseDown(new MouseEventArgs(button, 1, x, y, 0)); }
        public void MoveTo(int x, int y, MouseButtons button = MouseButtons.None) { OnMouseMove(new MouseEventArgs(button, 0, x, y, 0)); }
        public void Up(int x, int y, MouseButtons button = MouseButtons.Left) { OnMouseUp(new MouseEventArgs(button, 1, x, y, 0)); }
        public void DoubleClickAt(int x, int y)
        {
            Down(x, y);
            OnDoubleClick(EventArgs.Empty);
            Up(x, y);
        }
        public void Key(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
    }

    /// <summary>
    /// A shown form holding a 400×300 map control (one map unit per pixel, y upward: map y = 300 − pixel y),
    /// with the tools joined to it as the example joins them.
    /// </summary>
    public sealed class MapHost : IDisposable
    {
        public readonly Form Form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
        public readonly TestMapControl Map = new TestMapControl { Dock = DockStyle.Fill };

        public MapHost()
        {
            Form.ClientSize = new Size(400, 300);
            Form.Controls.Add(Map);
            Form.Show();
            Application.DoEvents();
        }

        public MapClass MapClass { get { return (MapClass)Map.Map; } }

        /// <summary>The elements in drawing order, the topmost last.</summary>
        public List<IElement> Elements { get { return MapClass.Elements.ToList(); } }

        private readonly List<BaseTool> m_Tools = new List<BaseTool>();

        public T Pick<T>(T tool) where T : BaseTool
        {
            m_Tools.Add(tool);
            tool.OnCreate(Map);
            tool.OnClick();
            Map.CurrentTool = tool;
            return tool;
        }

        /// <summary>A press at (x0, y0) whose rubber band ends at (x1, y1): the pointer is put there first.</summary>
        public void Drag(int x0, int y0, int x1, int y1)
        {
            Cursor.Position = Map.PointToScreen(new Point(x1, y1));
            Map.Down(x0, y0);
            Map.Up(x1, y1);
        }

        /// <summary>A press and release at (x, y) with the pointer there, so that a rubber band gives a click.</summary>
        public void Click(int x, int y, MouseButtons button = MouseButtons.Left)
        {
            Cursor.Position = Map.PointToScreen(new Point(x, y));
            Map.Down(x, y, button);
            Map.Up(x, y, button);
        }

        /// <summary>A tool's right-click menu.</summary>
        public static ContextMenuStrip Menu(BaseTool tool)
        {
            return (ContextMenuStrip)typeof(BaseTool).GetField("m_RightButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tool);
        }

        /// <summary>Chooses the item labelled text from the tool's shown menu, as a person can: only when it is enabled.</summary>
        public static void Choose(BaseTool tool, string text)
        {
            ContextMenuStrip menu = Menu(tool);
            ToolStripItem item = menu.Items.Cast<ToolStripItem>().Single(i => i.Text == text);
            if (!menu.Visible || !item.Enabled) throw new InvalidOperationException("The menu does not offer " + text);
            item.PerformClick();
        }

        /// <summary>Answers the next modal form of type T from a timer, while the code under test waits on it.</summary>
        public static Timer Answer<T>(Action<T> answer) where T : Form
        {
            return Answer(f => f is T, f => answer((T)f));
        }

        /// <summary>Answers the next modal form that matches; dispose the timer to stop waiting for it.</summary>
        public static Timer Answer(Func<Form, bool> match, Action<Form> answer)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && match(f));
                if (form == null) return;
                timer.Stop();
                answer(form);
            };
            timer.Start();
            return timer;
        }

        /// <summary>Clicks a colour item and answers its colour dialog, which Mono shows as a form owned by the dialog.</summary>
        public static void PickColour(ToolStripItem item, Color color)
        {
            using (MapHost.Answer(f => f.GetType().Name == "DialogForm", f =>
            {
                var dialog = (ColorDialog)f.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                dialog.Color = color;
                f.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            }))
                item.PerformClick();
        }

        /// <summary>Raises KeyDown on a control (a text box's own key handling is not run).</summary>
        public static void Press(Control control, Keys key)
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { new KeyEventArgs(key) });
        }

        public void Dispose()
        {
            foreach (BaseTool tool in m_Tools) Menu(tool).Close();
            Map.CurrentTool = null;
            Form.Dispose();
        }
    }
}
