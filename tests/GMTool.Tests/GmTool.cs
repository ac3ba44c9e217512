using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using RennoFen.GMTool;
using RennoFen.GMTool.CommonUtil;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GMTool.Tests
{
    /// <summary>
    /// The program started once, as Program.Main starts it, over the data copied beside the tests.
    /// </summary>
    internal static class GmTool
    {
        public static readonly string Client = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "Client");
        private static FrmMain form;

        public static FrmMain Start()
        {
            if (form == null)
            {
                Util.Instance.AppDir = Path.Combine(Client, "GMTool");
                Util.Instance.DataDir = Path.Combine(Client, "..", "CommonData") + "/";
                form = Program.Start();
                form.Show();
            }
            return form;
        }

        /// <summary>Presses a key on a control, as the keyboard would.</summary>
        public static void Press(Control control, Keys key)
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new KeyEventArgs(key) });
        }

        /// <summary>Runs action, closing every message box it shows; gives their number.</summary>
        public static int CloseMessageBoxes(Action action)
        {
            int shown = 0;
            using (Timer timer = new Timer())
            {
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    foreach (Form open in new List<Form>(ToList(Application.OpenForms)))
                    {
                        if (open.Modal)
                        {
                            shown++;
                            open.Close();
                        }
                    }
                };
                timer.Start();
                action();
            }
            return shown;
        }

        private static List<Form> ToList(FormCollection forms)
        {
            List<Form> list = new List<Form>();
            foreach (Form f in forms)
                list.Add(f);
            return list;
        }

        /// <summary>Pumps the thread's messages until done says so, for at most five seconds.</summary>
        public static void PumpUntil(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }
    }
}
