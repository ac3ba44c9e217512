/*
 * Base form that applies its look when its window handle is created and reapplies it on F12. F12
 * refreshes UIConfig, calls the overridable setUI, then walks every nested control and calls setUI
 * on each IUControl. Derived forms override setUI and can pass a config node to setBasicUI.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using RennoFen.UI.Controls;

namespace RennoFen.GMTool.CommonUtil
{
    public class FrmBase : UForm
    {
        private IContainer components;
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            components = new Container();
        }

        public FrmBase()
        {
            InitializeComponent();

            // KeyPreview lets the form see F12 before the focused child control handles the key.
            this.KeyPreview = true;
            this.KeyDown += new KeyEventHandler(FrmBase_KeyDown);
            this.HandleCreated += new EventHandler(FrmBase_HandleCreated);
        }

        void FrmBase_HandleCreated(object sender, EventArgs e)
        {
            setUI();
        }

        private void FrmBase_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F12)
            {
                UIConfig.Instance.Refresh();
                setUI();
                RefreshUI(this);
                this.Refresh();
            }
        }

        /// <summary>
        /// Recurses depth-first through the control tree, so controls inside panels and group boxes
        /// are also refreshed.
        /// </summary>
        private void RefreshUI(Control ctrl)
        {
            foreach (Control c in ctrl.Controls)
            {
                if (c as IUControl != null)
                    (c as IUControl).setUI();
                RefreshUI(c);
            }
        }

        protected virtual void setUI()
        {
        }

        /// <summary>
        /// A null node leaves the look unchanged. A present node must have all four attributes, or
        /// the missing one throws.
        /// </summary>
        protected void setBasicUI(XmlNode node)
        {
            if (node != null)
            {
                this.BgColor = UIUtil.Instance.GetColor(node.Attributes["backColor"].Value);
                this.BorderColor = UIUtil.Instance.GetColor(node.Attributes["borderColor"].Value);
                this.BorderWidth = Convert.ToInt32(node.Attributes["borderSize"].Value);
                this.ArcSize = Convert.ToInt32(node.Attributes["roundSize"].Value);
            }
        }
    }
}
