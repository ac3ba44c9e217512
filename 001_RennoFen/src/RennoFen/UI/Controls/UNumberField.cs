using System.Windows.Forms;

namespace RennoFen.UI.Controls
{
    /// <summary>
    /// A field for an integer: it takes digits and a minus sign, and Value reads its text as a number
    /// (0 when the text is not one).
    /// </summary>
    public class UNumberField : MaskedTextBox
    {
        public UNumberField()
        {
            TextAlign = HorizontalAlignment.Right;
        }

        public int Value
        {
            get
            {
                int value;
                int.TryParse(Text, out value);
                return value;
            }
            set { Text = value.ToString(); }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != '-' && !char.IsControl(e.KeyChar))
                e.Handled = true;
            base.OnKeyPress(e);
        }
    }
}
