using System;
using System.IO;

namespace UpdateUtil.Tests
{
    /// <summary>
    /// A program folder of its own for UpdateUtil, whose settings are static: an application domain
    /// based on a new folder (beside the program: updateConfig.xml, temp, logs) with app/ to update.
    /// </summary>
    public sealed class Sandbox : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "upd" + Guid.NewGuid().ToString("N")) + "/";
        private readonly AppDomain domain;

        public Sandbox(string config)
        {
            Directory.CreateDirectory(Dir + "app");
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                if (file.EndsWith(".dll") || file.EndsWith(".exe"))
                    File.Copy(file, Dir + Path.GetFileName(file));
            if (config != null)
                File.WriteAllText(Dir + "updateConfig.xml", config);
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = Dir;
            domain = AppDomain.CreateDomain("sandbox", null, setup);
        }

        /// <summary>An updateConfig.xml for the product at the list and file addresses.</summary>
        public static string Config(string proCode, string curVer, string server)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\" ?><Config><proCode>" + proCode + "</proCode><curVer>" + curVer
                + "</curVer><download><updatefileListUrl>" + server + "list</updatefileListUrl><updatefileUrl>" + server
                + "file</updatefileUrl></download></Config>";
        }

        public void Run(CrossAppDomainDelegate body, string data = null)
        {
            domain.SetData("data", data);
            domain.DoCallBack(body);
        }

        /// <summary>The data given to Run, read inside the sandbox.</summary>
        public static string Data
        {
            get { return (string)AppDomain.CurrentDomain.GetData("data"); }
        }

        public void Dispose()
        {
            AppDomain.Unload(domain);
            Directory.Delete(Dir, true);
        }
    }
}
