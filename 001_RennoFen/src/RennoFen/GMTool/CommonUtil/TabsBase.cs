/*
 * Base user control for tab pages that defers their loading. Construction sets up the layout and
 * background and hooks Load. Load starts preLoader off the UI thread, and preLoader hands preLoad
 * back to the UI thread. Subclasses override preLoad and SetData, and actionCallback reruns
 * SetData.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using RennoFen.GMTool.Window;
using RennoFen.GMTool.TransferData;

namespace RennoFen.GMTool.CommonUtil {
    public class TabsBase : UserControl, IUControl {
        #region Designer Method
        //UserControl의 Override된 Dispose 메서드는 구성 요소 목록을 정리합니다.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //디자이너에 필요합니다.
        private System.ComponentModel.IContainer components = null;

        // 디자이너를 사용하여 이 메서드를 수정하지 마십시오. 
        // 코드 편집기를 사용하여 수정하지 마십시오.
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // TabsBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "TabsBase";
            this.Size = new System.Drawing.Size(1000, 660);
            this.ResumeLayout(false);

        }
        #endregion

        #region Constructor
        public TabsBase()
        {
            InitializeComponent();
            setUI();
            this.Load += new EventHandler(TabsBase_Load);
        }
        #endregion


        void TabsBase_Load(object sender, EventArgs e)
        {
            preloadDelegate dn = new preloadDelegate(preLoader);
            // BeginInvoke returns at once, so the Load handler ends before preLoad runs.
            dn.BeginInvoke(null, null);
        }

        #region UI Related
        public void setUI()
        {        
			if (Util.Instance.IsRun) {
				this.BackColor = Color.Transparent;
			} else {
				this.BackColor = System.Drawing.SystemColors.Control;
			}
        }
        #endregion

        private delegate void preloadDelegate();
		public void preLoader() {
			// On a pool thread, preLoader finds InvokeRequired true and calls itself again through
			// Invoke on the UI thread. That lets preLoad touch controls, and the pool thread
			// blocks until it finishes.
			if (this.InvokeRequired) {
				this.Invoke((MethodInvoker)(() => { preLoader(); }));
			} else {
				preLoad();
			}
		}
        public virtual void preLoad() { }

        public virtual void SetData() { }
        protected void actionCallback(ResultGroup rg)
        {
            SetData();
        }
    }
}
