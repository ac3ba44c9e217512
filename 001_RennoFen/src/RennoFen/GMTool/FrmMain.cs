using System.Drawing;
using System.Windows.Forms;
using RennoFen.GMTool.CommonUtil;
using RennoFen.UI.Controls;

namespace RennoFen.GMTool
{
    /// <summary>
    /// The main window: a tab holding the item list, and a status bar with the status text and a
    /// progress bar.
    /// </summary>
    public class FrmMain : FrmBase, IUMainForm
    {
        private ToolStripStatusLabel lblMessage = new ToolStripStatusLabel();
        private ToolStripProgressBar pbProgress = new ToolStripProgressBar();
        private string completeString;

        public FrmMain()
        {
            this.Name = "FrmMain";
            this.Text = "GM Tool";
            this.ClientSize = new Size(1000, 720);

            TabsBase tabItems = new TabsBase();
            tabItems.Dock = DockStyle.Fill;
            tabItems.Controls.Add(AcItemList.Instance);
            TabPage page = new TabPage("Items");
            page.Controls.Add(tabItems);
            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            tabs.TabPages.Add(page);

            lblMessage.Spring = true;
            lblMessage.TextAlign = ContentAlignment.MiddleLeft;
            pbProgress.Visible = false;
            StatusStrip status = new StatusStrip();
            status.Items.Add(lblMessage);
            status.Items.Add(pbProgress);

            this.Controls.Add(tabs);
            this.Controls.Add(status);
        }

        protected override void setUI()
        {
            setBasicUI(Util.Instance.GetChild(UIConfig.Instance.Root, this.Name));
            // A margin inside the border and its round corners, so the form's background and border show.
            this.Padding = new Padding(2 * this.BorderWidth + this.ArcSize / 2);
        }

        public void StartProgressBar(int minimum, int Maximum)
        {
            pbProgress.Style = ProgressBarStyle.Blocks;
            pbProgress.Minimum = minimum;
            pbProgress.Maximum = Maximum;
            pbProgress.Value = minimum;
            pbProgress.Step = 1;
            pbProgress.Visible = true;
        }

        /// <summary>
        /// A running bar for work of unknown length, with its text; StopProgressBar shows completeString.
        /// </summary>
        public void StartProgressBar(string processingString, string completeString)
        {
            this.completeString = completeString;
            pbProgress.Style = ProgressBarStyle.Marquee;
            pbProgress.Visible = true;
            SetMessage(processingString);
        }

        public void StopProgressBar()
        {
            pbProgress.Visible = false;
            if (completeString != null)
                SetMessage(completeString);
            completeString = null;
        }

        public void SetMessage(string message)
        {
            SetMessage(message, SystemColors.ControlText);
        }

        public void SetMessage(string message, Color c)
        {
            lblMessage.ForeColor = c;
            lblMessage.Text = message;
        }

        /// <summary>
        /// One step of the bar; a background export calls it from its own thread.
        /// </summary>
        public void performBar()
        {
            if (this.InvokeRequired)
                this.Invoke((MethodInvoker)performBar);
            else
                pbProgress.PerformStep();
        }
    }
}
