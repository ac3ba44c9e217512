using System.Drawing;
using System.Windows.Forms;

namespace RennoFen.UI.Controls
{
    /// <summary>
    /// A TabControl that paints the selected tab with SelectedBackColor and the others with
    /// UnSelectedBackColor.
    /// </summary>
    public class UTabControl : TabControl
    {
        private Color selectedBackColor = SystemColors.Window;
        private Color unSelectedBackColor = SystemColors.Control;

        public UTabControl()
        {
            DrawMode = TabDrawMode.OwnerDrawFixed;
        }

        public Color SelectedBackColor
        {
            get { return selectedBackColor; }
            set { selectedBackColor = value; Invalidate(); }
        }

        public Color UnSelectedBackColor
        {
            get { return unSelectedBackColor; }
            set { unSelectedBackColor = value; Invalidate(); }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            using (Brush back = new SolidBrush(e.Index == SelectedIndex ? selectedBackColor : unSelectedBackColor))
                e.Graphics.FillRectangle(back, e.Bounds);
            TextRenderer.DrawText(e.Graphics, TabPages[e.Index].Text, Font, e.Bounds, ForeColor);
            base.OnDrawItem(e);
        }
    }
}
