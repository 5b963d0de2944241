/*
 * Lets a person change the colours and the size or width of a map symbol in a modal dialog. Each
 * EditSymbol copies the symbol's colours into an array and its size or width into a double, then
 * hands both to the shared Edit. Edit shows them on colour buttons and a number box, shows the
 * dialog, and on OK writes the picked values back into the array and the double. EditSymbol then
 * sets them on the symbol and returns the same symbol object; on Cancel it returns the symbol
 * untouched. Colours cross between the engine and .NET as Win32 COLORREF values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Display;

namespace IXVOTEC.MSRP.MapLayerManagerLib
{
    /// <summary>
    /// 符号编辑窗体: the colours of a symbol (each a button that opens a colour dialog), its size
    /// or width, OK and Cancel. What the four symbol editors share.
    /// </summary>
    public class frmSymbolEditor : Form
    {
        /// <summary>
        /// One button per colour name, in the order the subclass passes the names; while the dialog
        /// is open a button's BackColor is its colour, so Edit reads the result from there.
        /// </summary>
        private readonly Button[] m_ColorButtons;
        /// <summary>
        /// NumericUpDown's minimum stays at its default of 0, so the box holds 0 to 1000; setting a
        /// Value outside that range throws, which is why Edit clamps first.
        /// </summary>
        private readonly NumericUpDown m_Size = new NumericUpDown { DecimalPlaces = 1, Maximum = 1000, Width = 80 };

        protected frmSymbolEditor(string caption, string sizeName, params string[] colorNames)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            var layout = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, AutoSize = true };
            // The number of names fixes the number of buttons; Edit's colour array must not be
            // longer, or indexing a button fails.
            m_ColorButtons = new Button[colorNames.Length];
            for (int i = 0; i < colorNames.Length; i++)
            {
                Button button = m_ColorButtons[i] = new Button { Width = 80 };
                // The delegate captures the button declared inside the loop, so each button opens
                // a dialog for its own colour only.
                button.Click += delegate
                {
                    using (var dialog = new ColorDialog { Color = button.BackColor })
                        if (dialog.ShowDialog(this) == DialogResult.OK) button.BackColor = dialog.Color;
                };
                layout.Controls.Add(new Label { Text = colorNames[i], AutoSize = true });
                layout.Controls.Add(button);
            }
            layout.Controls.Add(new Label { Text = sizeName, AutoSize = true });
            layout.Controls.Add(m_Size);
            // A button with a DialogResult closes the modal dialog with that result, which is what
            // ShowDialog in Edit returns.
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            layout.Controls.Add(ok);
            layout.Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(layout);
            // One 32-pixel row per colour, one for the size, plus 40; for the fill editor's two
            // colours that is 40 + 64 + 32 = 136.
            ClientSize = new Size(200, 40 + 32 * colorNames.Length + 32);
        }

        /// <summary>Shows the colours and the size; on OK they are read back and true returned.</summary>
        protected bool Edit(IColor[] colors, ref double size)
        {
            for (int i = 0; i < colors.Length; i++)
                m_ColorButtons[i].BackColor = MapLayerAOUtil.ConvertEsriColorToDotNetColor(colors[i]);
            // Clamped into the box's range, so a size of 1500 is shown as 1000 and, after OK,
            // comes back as 1000 even if left alone.
            m_Size.Value = (decimal)Math.Max(0, Math.Min(1000, size));
            if (ShowDialog() != DialogResult.OK) return false;
            for (int i = 0; i < colors.Length; i++)
                colors[i] = new RgbColorClass { RGB = ColorTranslator.ToWin32(m_ColorButtons[i].BackColor) };
            size = (double)m_Size.Value;
            return true;
        }
    }

    /// <summary>文本符号编辑</summary>
    public class frmTextSymbolEditor : frmSymbolEditor
    {
        private frmTextSymbolEditor() : base("文本符号", "大小", "颜色") { }

        /// <summary>OK returns the edited symbol, Cancel the one it was given.</summary>
        public static ITextSymbol EditSymbol(ITextSymbol symbol)
        {
            IColor[] colors = { symbol.Color };
            double size = symbol.Size;
            using (var form = new frmTextSymbolEditor())
                if (!form.Edit(colors, ref size)) return symbol;
            symbol.Color = colors[0];
            symbol.Size = size;
            return symbol;
        }
    }

    /// <summary>点符号编辑</summary>
    public class frmMarkerSymbolEditor : frmSymbolEditor
    {
        private frmMarkerSymbolEditor() : base("点符号", "大小", "颜色") { }

        /// <summary>OK returns the edited symbol, Cancel the one it was given.</summary>
        public static IMarkerSymbol EditSymbol(IMarkerSymbol symbol)
        {
            IColor[] colors = { symbol.Color };
            double size = symbol.Size;
            using (var form = new frmMarkerSymbolEditor())
                if (!form.Edit(colors, ref size)) return symbol;
            symbol.Color = colors[0];
            symbol.Size = size;
            return symbol;
        }
    }

    /// <summary>线符号编辑</summary>
    public class frmLineSymbolEditor : frmSymbolEditor
    {
        private frmLineSymbolEditor() : base("线符号", "宽度", "颜色") { }

        /// <summary>OK returns the edited symbol, Cancel the one it was given.</summary>
        public static ILineSymbol EditSymbol(ILineSymbol symbol)
        {
            IColor[] colors = { symbol.Color };
            double width = symbol.Width;
            using (var form = new frmLineSymbolEditor())
                if (!form.Edit(colors, ref width)) return symbol;
            symbol.Color = colors[0];
            symbol.Width = width;
            return symbol;
        }
    }

    /// <summary>面符号编辑: the fill colour, the outline colour and the outline width.</summary>
    public class frmFillSymbolEditor : frmSymbolEditor
    {
        private frmFillSymbolEditor() : base("面符号", "边线宽度", "填充颜色", "边线颜色") { }

        /// <summary>OK returns the edited symbol, Cancel the one it was given.</summary>
        public static IFillSymbol EditSymbol(IFillSymbol symbol)
        {
            // Outline colour and width are changed on this object, so it is assigned back to the
            // symbol at the end; that makes the edit reach the symbol even where Outline hands out
            // a copy, as the stub's fill symbol does.
            ILineSymbol outline = symbol.Outline;
            // Fill first, then outline, matching the order of the colour names given to the base
            // form.
            IColor[] colors = { symbol.Color, outline.Color };
            double width = outline.Width;
            using (var form = new frmFillSymbolEditor())
                if (!form.Edit(colors, ref width)) return symbol;
            symbol.Color = colors[0];
            outline.Color = colors[1];
            outline.Width = width;
            symbol.Outline = outline;
            return symbol;
        }
    }
}
