using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace RennoFen.GMTool.CommonUtil
{
    /// <summary>
    /// A button cell that can be disabled: it is then painted greyed and can't be clicked.
    /// </summary>
    public class DataGridViewDisableButtonCell : DataGridViewButtonCell
    {
        private bool enabled = true;
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>Rows are made by cloning the column's cell, so the copy keeps Enabled.</summary>
        public override object Clone()
        {
            DataGridViewDisableButtonCell cell = (DataGridViewDisableButtonCell)base.Clone();
            cell.Enabled = enabled;
            return cell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (enabled)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText,
                    cellStyle, advancedBorderStyle, paintParts);
                return;
            }

            if ((paintParts & DataGridViewPaintParts.Background) != 0)
            {
                using (SolidBrush back = new SolidBrush(cellStyle.BackColor))
                    graphics.FillRectangle(back, cellBounds);
            }
            if ((paintParts & DataGridViewPaintParts.Border) != 0)
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);

            Rectangle button = cellBounds;
            button.Inflate(-2, -2);
            ButtonRenderer.DrawButton(graphics, button, PushButtonState.Disabled);
            if (formattedValue is string)
                TextRenderer.DrawText(graphics, (string)formattedValue, cellStyle.Font, button, SystemColors.GrayText);
        }

        /// <summary>
        /// A disabled button has no content to click, so a click on it raises no CellContentClick.
        /// </summary>
        protected override Rectangle GetContentBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
        {
            return enabled ? base.GetContentBounds(graphics, cellStyle, rowIndex) : Rectangle.Empty;
        }
    }
}
