using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXVOTEC.MSRP.ElementColorSymbol
{
    /// <summary>
    /// 颜色按钮: shows its colour, and lets a person pick another with a colour dialog. Setting
    /// SelectedColor from code only shows the colour; ColorPicked is raised for a person's pick.
    /// </summary>
    public class ColorToolStripButton : ToolStripButton
    {
        private Color m_SelectedColor;

        public event EventHandler ColorPicked;

        public ColorToolStripButton(string text, Color color) : base(text)
        {
            DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            SelectedColor = color;
        }

        public Color SelectedColor
        {
            get { return m_SelectedColor; }
            set
            {
                m_SelectedColor = value;
                var swatch = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(swatch)) g.Clear(value);
                Image = swatch;
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            using (var dialog = new ColorDialog())
            {
                dialog.Color = SelectedColor;
                if (dialog.ShowDialog() != DialogResult.OK) return;
                SelectedColor = dialog.Color;
            }
            if (ColorPicked != null) ColorPicked(this, EventArgs.Empty);
        }
    }
}
