/*
 * Tests the WinForms base classes FrmBase and TabsBase, the DataGridViewDisableButtonColumn button
 * cell and the Export method's failure path. The styling test writes a settings file, points
 * UIConfig.FileName at it and refreshes UIConfig.Instance. Its finally block restores the path,
 * the refresh and Util.Instance.IsRun, which are process-wide singletons that other tests read.
 * Input is simulated through GmTool.Press, GmTool.PumpUntil and reflection on Control's protected
 * mouse handlers, so the tests need no real keyboard or mouse.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using RennoFen.GMTool.CommonUtil;
using RennoFen.GMTool.TransferData;
using RennoFen.UI.Controls;
using Xunit;

namespace GMTool.Tests
{
    // The base form and tab, the grid's button column and the Excel export.
    public class FormTests
    {
        /// <summary>
        /// The tab sits inside a Panel, so the assertions on Tab check that styling reaches
        /// controls below the form's direct children.
        /// </summary>
        private class StyledForm : FrmBase
        {
            public TabsBase Tab = new TabsBase();

            public StyledForm()
            {
                Name = "StyledForm";
                Panel panel = new Panel();
                panel.Controls.Add(Tab);
                Controls.Add(panel);
            }

            /// <summary>
            /// Showing the form and pressing F12 both lead here, as the assertions after each show.
            /// </summary>
            protected override void setUI()
            {
                // The settings element is found by the form's Name, so renaming the form would
                // leave it unstyled.
                setBasicUI(Util.Instance.GetChild(UIConfig.Instance.Root, Name));
            }

            public void Apply(XmlNode node)
            {
                setBasicUI(node);
            }
        }

        [Fact]
        public void F12RestylesTheFormAndItsControlsFromTheRereadSettings()
        {
            string settings = Path.GetTempFileName();
            string fileName = UIConfig.FileName;
            bool isRun = Util.Instance.IsRun;
            try
            {
                // The colour is parsed from hex, so #102030 gives RGB 0x10, 0x20, 0x30; borderSize
                // sets BorderWidth and roundSize sets ArcSize.
                File.WriteAllText(settings, "<UI><StyledForm backColor='#102030' borderColor='Gold' borderSize='2' roundSize='4'/></UI>");
                UIConfig.FileName = settings;
                UIConfig.Instance.Refresh();
                // IsRun is set before the form is built because TabsBase picks its back colour in
                // its constructor.
                Util.Instance.IsRun = true;
                using (StyledForm form = new StyledForm())
                {
                    form.Show();
                    Assert.Equal(Color.FromArgb(0x10, 0x20, 0x30).ToArgb(), form.BgColor.ToArgb());
                    Assert.Equal(Color.Gold, form.BorderColor);
                    Assert.Equal(2, form.BorderWidth);
                    Assert.Equal(4, form.ArcSize);
                    Assert.Equal(Color.Transparent, form.Tab.BackColor);

                    // No Refresh follows this write, so the new values can reach the form only if
                    // F12 rereads the file.
                    File.WriteAllText(settings, "<UI><StyledForm backColor='Red' borderColor='Blue' borderSize='5' roundSize='0'/></UI>");
                    // With IsRun now false, the tab's colour after F12 shows that the restyle
                    // follows the current IsRun.
                    Util.Instance.IsRun = false;
                    GmTool.Press(form, Keys.F12);
                    Assert.Equal(Color.Red, form.BgColor);
                    Assert.Equal(5, form.BorderWidth);
                    Assert.Equal(0, form.ArcSize);
                    Assert.Equal(SystemColors.Control, form.Tab.BackColor);

                    // No node leaves the look as it is.
                    form.Apply(null);
                    Assert.Equal(Color.Red, form.BgColor);
                    GmTool.Press(form, Keys.F11);
                    // F11 leaves the border as F12 set it.
                    Assert.Equal(5, form.BorderWidth);
                }
            }
            finally
            {
                Util.Instance.IsRun = isRun;
                UIConfig.FileName = fileName;
                UIConfig.Instance.Refresh();
                File.Delete(settings);
            }
        }

        /// <summary>
        /// Records the thread preLoad ran on and counts SetData calls; Finish invokes the protected
        /// actionCallback with a result.
        /// </summary>
        private class RecordingTab : TabsBase
        {
            public Thread PreLoadThread;
            public int SetDataCalls;

            public override void preLoad()
            {
                PreLoadThread = Thread.CurrentThread;
            }

            public override void SetData()
            {
                SetDataCalls++;
            }

            public void Finish(ResultGroup result)
            {
                actionCallback(result);
            }
        }

        [Fact]
        public void TabsBasePreloadsOnTheUiThreadAndSetsDataWhenARequestFinishes()
        {
            using (Form form = new Form())
            {
                RecordingTab tab = new RecordingTab();
                // Mono raises Load from inside the window's creation, before InvokeRequired can answer
                // true; a handle made while the tab is hidden keeps that race of Mono's out of the test.
                tab.Visible = false;
                form.Controls.Add(tab);
                // Reading Handle creates the window while the tab is hidden, and preLoad has not
                // run yet.
                Assert.NotEqual(IntPtr.Zero, tab.Handle);
                Assert.Null(tab.PreLoadThread);
                tab.Visible = true;
                form.Show();
                // preLoad runs only after the tab becomes visible and the form is shown, so
                // messages are pumped until it has.
                GmTool.PumpUntil(() => tab.PreLoadThread != null);
                // preLoad ran on the test's UI thread, not on a worker thread.
                Assert.Same(Thread.CurrentThread, tab.PreLoadThread);
                Assert.Equal(0, tab.SetDataCalls);
                // An error-free result passed to the callback leads to exactly one SetData call.
                tab.Finish(new ResultGroup());
                Assert.Equal(1, tab.SetDataCalls);
            }
        }

        [Fact]
        public void TabsBaseIsTransparentOnlyWhileTheProgramRuns()
        {
            bool isRun = Util.Instance.IsRun;
            try
            {
                Util.Instance.IsRun = true;
                Assert.Equal(Color.Transparent, new TabsBase().BackColor);
                Util.Instance.IsRun = false;
                Assert.Equal(SystemColors.Control, new TabsBase().BackColor);
            }
            finally
            {
                Util.Instance.IsRun = isRun;
            }
        }

        /// <summary>
        /// Calls Control's protected OnMouseDown, OnMouseUp and OnMouseClick in that order with a
        /// single left click at the point, which the grid turns into CellContentClick on a button
        /// cell.
        /// </summary>
        private static void Click(Control control, Point point)
        {
            foreach (string name in new[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
                typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0) });
        }

        [Fact]
        public void ADisabledButtonCellCantBeClicked()
        {
            using (Form form = new Form())
            {
                DataGridView grid = new DataGridView();
                // No placeholder new row is added, so the grid has exactly the two rows added
                // below.
                grid.AllowUserToAddRows = false;
                DataGridViewDisableButtonColumn column = new DataGridViewDisableButtonColumn();
                column.Text = "Go";
                column.UseColumnTextForButtonValue = true;
                grid.Columns.Add(column);
                grid.Rows.Add(2);
                form.Controls.Add(grid);
                form.Show();
                DataGridViewDisableButtonCell disabled = (DataGridViewDisableButtonCell)grid.Rows[0].Cells[0];
                disabled.Enabled = false;
                Assert.True(((DataGridViewDisableButtonCell)grid.Rows[1].Cells[0]).Enabled);
                // The clone keeps Enabled = false.
                Assert.False(((DataGridViewDisableButtonCell)disabled.Clone()).Enabled);

                int clicks = 0;
                grid.CellContentClick += delegate { clicks++; };
                // Worked case: the click on row 0, which is disabled, leaves clicks at 0; the
                // click on row 1 brings it to 1, so after each row clicks equals the row index.
                for (int row = 0; row < 2; row++)
                {
                    Rectangle cell = grid.GetCellDisplayRectangle(0, row, false);
                    Click(grid, new Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2));
                    Assert.Equal(row, clicks);
                }
                // Drawing the grid runs the paint path of both cells, and the test only needs it
                // not to throw.
                using (Bitmap picture = new Bitmap(grid.Width, grid.Height))
                    grid.DrawToBitmap(picture, new Rectangle(Point.Empty, grid.Size));
            }
        }

        [Fact]
        public void ExportAlertsThatExcelIsMissingAndEnablesTheControlAgain()
        {
            GmTool.Start();
            DataTable table = new DataTable();
            table.Columns.Add("name");
            table.Rows.Add("Sword");
            Button button = new Button();
            // The button starts disabled, so a true value afterwards shows that Export enabled it
            // even though it failed.
            button.Enabled = false;
            // Exactly one message box appears and is closed while the export runs.
            Assert.Equal(1, GmTool.CloseMessageBoxes(() => new Excel().Export(table, true, button)));
            Assert.True(button.Enabled);
            DateTime now = DateTime.Now;
            // The log sits at log/yyyy/MM/yyyyMMdd.txt under AppDir and is read as UTF-16.
            Assert.Contains("Excel Export Error", File.ReadAllText(Path.Combine(Util.Instance.AppDir, "log", now.ToString("yyyy"),
                now.ToString("MM"), now.ToString("yyyyMMdd") + ".txt"), Encoding.Unicode));
        }
    }
}
