using System;
using System.Windows.Forms;
using RennoFen.GMTool.CommonUtil;
using RennoFen.GMTool.GmClientCommon;
using RennoFen.UI.Controls;

namespace RennoFen.GMTool
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(Start());
        }

        /// <summary>
        /// Loads the language, the default data, the common tables and the item images, then builds
        /// the main window. Paths are relative to the working directory (Util's AppDir and DataDir).
        /// </summary>
        public static FrmMain Start()
        {
            Util.Instance.LoadLanguage();
            Util.Instance.LoadDefDB();
            DataUtil.Instance.SetDataSet();
            Util.Instance.MakeCashItemImage();
            Util.Instance.IsRun = true;
            UIConfig.FileName = Util.Instance.AppDir + "/UIConfig.xml";

            // Sign-in is not rebuilt: the operator is the operating-system user.
            Env.Instance.MyId = Environment.UserName;
            Env.Instance.MyName = Environment.UserName;

            FrmMain frmMain = new FrmMain();
            UIUtil.Instance.mainForm = frmMain;
            return frmMain;
        }
    }
}
