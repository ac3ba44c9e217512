using System.Windows.Forms;

namespace RennoFen.GMTool.Window
{
    /// <summary>
    /// A page of an AccordionControl: a title bar, and below it the controls added to the page.
    /// </summary>
    public class AccordionPage : Panel
    {
        internal const int TitleHeight = 22;
        internal readonly Button TitleBar = new Button();
        private readonly Panel body = new Panel();

        /// <param name="content">a control the page starts with, or null</param>
        public AccordionPage(Control content)
        {
            TitleBar.Dock = DockStyle.Top;
            TitleBar.Height = TitleHeight;
            TitleBar.FlatStyle = FlatStyle.Flat;
            TitleBar.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            body.Dock = DockStyle.Fill;
            // The Fill body is added before the title bar, which docks first.
            Controls.Add(body);
            Controls.Add(TitleBar);
            if (content != null)
                Add(content);
        }

        public string Title
        {
            get { return TitleBar.Text; }
            set { TitleBar.Text = value; }
        }

        public void Add(Control control)
        {
            body.Controls.Add(control);
        }
    }
}
