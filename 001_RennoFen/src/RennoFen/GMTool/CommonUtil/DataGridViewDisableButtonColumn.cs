/*
 * Builds a button column whose new cells come from the DataGridViewDisableButtonCell template.
 */
using System.Windows.Forms;

namespace RennoFen.GMTool.CommonUtil
{
    public class DataGridViewDisableButtonColumn : DataGridViewButtonColumn
    {
        public DataGridViewDisableButtonColumn()
        {
            CellTemplate = new DataGridViewDisableButtonCell();
        }
    }
}
