// STAND-IN: the product's update server can't be had. This small replacement answers the two
// addresses that UpdateUtil reads, in the same $FLAG/$SIZE/$DATA/$MSG form, from one folder:
//   <folder>/<productCode>/version.xml   <version latest="1.01" mustUpdate="false" desc="...">
//                                            <file name="A.dll" path="" needReg="0"/> ...</version>
//   <folder>/<productCode>/files/<path><name>   the files of that version
// http://127.0.0.1:<port>/list?productCode=&curVersion=&seq=   the update file list, on one line
// http://127.0.0.1:<port>/file?productCode=&uuidName=           one file, base64 on one line
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace UpdateServer
{
    public class UpdateServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;

        public UpdateServer(int port, string folder)
        {
            this.folder = folder;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: UpdateServer.exe <port> <folder>");
                Environment.Exit(2);
            }
            UpdateServer server = new UpdateServer(int.Parse(args[0]), args[1]);
            server.Start();
            Console.WriteLine("Update server on http://127.0.0.1:" + args[0] + "/ serving " + Path.GetFullPath(args[1]));
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public void Stop()
        {
            listener.Close();
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (HttpListenerException)
            {
                return;
            }
            string answer;
            try
            {
                answer = Answer(context.Request.Url.AbsolutePath, context.Request.QueryString["productCode"] ?? "",
                    context.Request.QueryString["curVersion"], context.Request.QueryString["uuidName"]);
            }
            catch (Exception e)
            {
                answer = Fail(e.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private string Answer(string path, string productCode, string curVersion, string uuidName)
        {
            string productDir = Path.Combine(folder, productCode);
            string versionFile = Path.Combine(productDir, "version.xml");
            if (productCode.Length == 0 || productCode.IndexOfAny(new[] { '/', '\\', '.' }) >= 0 || !File.Exists(versionFile))
                return Fail("unknown product: " + productCode);
            XmlDocument version = new XmlDocument();
            version.Load(versionFile);
            XmlElement root = version.DocumentElement;
            string latest = root.GetAttribute("latest");

            if (path == "/list")
            {
                bool needUpdate = IsOlder(curVersion, latest);
                StringBuilder list = new StringBuilder();
                list.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                list.AppendFormat("<updatefilelist version=\"{0}\">", Escape(latest));
                list.AppendFormat("<needUpdate>{0}</needUpdate>", needUpdate ? "true" : "false");
                list.AppendFormat("<mustUpdate>{0}</mustUpdate>", root.GetAttribute("mustUpdate") == "true" ? "true" : "false");
                list.AppendFormat("<latestVer>{0}</latestVer>", Escape(latest));
                list.AppendFormat("<latestVersionDesc>{0}</latestVersionDesc>", Escape(root.GetAttribute("desc")));
                if (needUpdate)
                {
                    foreach (KeyValuePair<string, XmlElement> item in Files(root, latest))
                    {
                        byte[] data = File.ReadAllBytes(FilePath(productDir, item.Value));
                        list.AppendFormat("<item id=\"{0}\" name=\"{1}\" uuidName=\"{2}\" path=\"{3}\" version=\"{4}\" size=\"{5}\" md5=\"{6}\" needReg=\"{7}\"/>",
                            item.Value.GetAttribute("id"), Escape(item.Value.GetAttribute("name")), Escape(item.Key),
                            Escape(item.Value.GetAttribute("path")), Escape(latest), data.Length, Md5(data),
                            item.Value.GetAttribute("needReg") == "1" ? "1" : "0");
                    }
                }
                list.Append("</updatefilelist>\n");
                return Succ(list.ToString());
            }
            if (path == "/file")
            {
                Dictionary<string, XmlElement> files = Files(root, latest);
                if (uuidName == null || !files.ContainsKey(uuidName))
                    return Fail("unknown file: " + uuidName);
                return Succ(Convert.ToBase64String(File.ReadAllBytes(FilePath(productDir, files[uuidName]))) + "\n");
            }
            return Fail("unknown address: " + path);
        }

        /// <summary>The files of the version by their download names: version.id.extension.</summary>
        private static Dictionary<string, XmlElement> Files(XmlElement root, string latest)
        {
            Dictionary<string, XmlElement> files = new Dictionary<string, XmlElement>();
            int id = 0;
            foreach (XmlElement file in root.GetElementsByTagName("file"))
            {
                id++;
                file.SetAttribute("id", id.ToString());
                files.Add(latest + "." + id.ToString("000") + Path.GetExtension(file.GetAttribute("name")), file);
            }
            return files;
        }

        private static string FilePath(string productDir, XmlElement file)
        {
            return Path.Combine(productDir, "files", file.GetAttribute("path").Replace('\\', '/') + file.GetAttribute("name"));
        }

        private static bool IsOlder(string current, string latest)
        {
            Version a, b;
            if (Version.TryParse(current, out a) && Version.TryParse(latest, out b))
                return a < b;
            return current != latest;
        }

        private static string Md5(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "");
        }

        private static string Escape(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }

        private static string Succ(string data)
        {
            return "$FLAG\nSUCC\n$SIZE\n" + Encoding.UTF8.GetByteCount(data) + "\n$DATA\n" + data;
        }

        private static string Fail(string message)
        {
            return "$FLAG\nFAIL\n$MSG\n" + message + "\n";
        }
    }
}
