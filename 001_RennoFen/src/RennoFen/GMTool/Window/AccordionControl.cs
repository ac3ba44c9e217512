using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RennoFen.GMTool.Window
{
    /// <summary>
    /// Pages stacked under their title bars. One page is open at a time and takes the height the
    /// other title bars leave; a click on a title opens its page. The first page added starts open.
    /// </summary>
    public class AccordionControl : UserControl
    {
        private List<AccordionPage> pages = new List<AccordionPage>();
        private AccordionPage openPage;

        public void Add(AccordionPage page)
        {
            pages.Add(page);
            if (openPage == null)
                openPage = page;
            page.TitleBar.Click += delegate(object sender, EventArgs e)
            {
                openPage = page;
                PerformLayout();
            };
            Controls.Add(page);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int top = 0;
            foreach (AccordionPage page in pages)
            {
                int height = AccordionPage.TitleHeight;
                if (page == openPage)
                    height = Math.Max(height, ClientSize.Height - (pages.Count - 1) * AccordionPage.TitleHeight);
                page.SetBounds(0, top, ClientSize.Width, height);
                top += height;
            }
        }
    }
}
