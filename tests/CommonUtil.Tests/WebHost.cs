using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;

namespace CommonUtil.Tests
{
    /// <summary>
    /// An ASP.NET application domain over a new site folder, as xsp4 would host it, for the code
    /// that needs Server.MapPath, the cache, the application state or a session.
    /// </summary>
    public class WebHost : MarshalByRefObject, IDisposable
    {
        public string SiteDir;

        public static WebHost Create()
        {
            string site = Path.Combine(Path.GetTempPath(), "site" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(dll, Path.Combine(site, "bin", Path.GetFileName(dll)));
            File.WriteAllText(Path.Combine(site, "Web.config"), "<configuration><appSettings>"
                + "<add key=\"CachePath\" value=\"cache\"/><add key=\"Language\" value=\"gb\"/></appSettings></configuration>");
            WebHost host = (WebHost)ApplicationHost.CreateApplicationHost(typeof(WebHost), "/", site);
            host.SiteDir = site;
            return host;
        }

        /// <summary>Runs body inside the site, in a request that has the given session.</summary>
        public void Run(string sessionId, CrossAppDomainDelegate body)
        {
            HttpContext context = new HttpContext(new SimpleWorkerRequest("Default.aspx", "", new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(sessionId,
                Sessions.ContainsKey(sessionId) ? Sessions[sessionId] : (Sessions[sessionId] = new SessionStateItemCollection()),
                new HttpStaticObjectsCollection(), 20, false, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            try
            {
                body();
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        private static readonly System.Collections.Generic.Dictionary<string, SessionStateItemCollection> Sessions =
            new System.Collections.Generic.Dictionary<string, SessionStateItemCollection>();

        /// <summary>Writes a file of the site at its path relative to the site folder.</summary>
        public static string WriteFile(string path, string text)
        {
            string full = Path.Combine(HttpRuntime.AppDomainAppPath, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, text);
            return full;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Dispose()
        {
            Directory.Delete(SiteDir, true);
        }
    }
}
