/*
 * Runs the update client end to end against an UpdateServer started on a free loopback port.
 * Before its body runs in a Sandbox, each test writes the product's server folder. A body checks
 * for a version with DownloadUpdateInfo, reads the saved UpdateFileList, downloads through
 * DownloadFiles and applies with Update, so each step depends on files the earlier ones left under
 * Dir. Dispose stops the server and deletes its unique temp folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CommonUtil;
using Xunit;

namespace UpdateUtil.Tests
{
    // Checking for, downloading and applying an update from the update server's stand-in.
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own server folder.
        /// </summary>
        private readonly string serverDir = Path.Combine(Path.GetTempPath(), "srv" + Guid.NewGuid().ToString("N")) + "/";
        private readonly string address;
        private readonly UpdateServer.UpdateServer server;

        public UpdateTests()
        {
            // Binding port 0 makes the system pick a free port, which is read back and released
            // before the server takes it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            address = "http://127.0.0.1:" + port + "/";
            server = new UpdateServer.UpdateServer(port, serverDir);
            server.Start();
        }

        public void Dispose()
        {
            server.Stop();
            Directory.Delete(serverDir, true);
        }

        /// <summary>Product P at version 1.01, a must, with the files given as name, text pairs.</summary>
        private void Version(params string[] files)
        {
            // Every version built here is latest 1.01 with mustUpdate true, both of which Check
            // asserts.
            string list = "<version latest='1.01' mustUpdate='true' desc='fixes'>";
            for (int i = 0; i < files.Length; i += 2)
            {
                string name = Path.GetFileName(files[i]);
                // The path is the part before the file name, with slashes turned to backslashes:
                // doc/readme.txt gives name readme.txt and path doc\, while a.dll gives an empty
                // path.
                string path = files[i].Substring(0, files[i].Length - name.Length).Replace('/', '\\');
                list += "<file name='" + name + "' path='" + path + "' needReg='0'/>";
                // Each file's text goes under P/files/ at its relative path, next to
                // P/version.xml.
                Directory.CreateDirectory(Path.GetDirectoryName(serverDir + "P/files/" + files[i]));
                File.WriteAllText(serverDir + "P/files/" + files[i], files[i + 1]);
            }
            File.WriteAllText(serverDir + "P/version.xml", list + "</version>");
        }

        private Sandbox App(string proCode, string curVer)
        {
            Sandbox sandbox = new Sandbox(Sandbox.Config(proCode, curVer, address));
            // Every app starts with a.dll holding old a, so a test can tell whether the update
            // replaced it or restored it.
            File.WriteAllText(sandbox.Dir + "app/a.dll", "old a");
            return sandbox;
        }

        private static string Dir
        {
            get { return AppConfig.CurrentDomainDirectory; }
        }

        private static UpdateFileList Check()
        {
            // Updates are installed under this app folder, where a.dll was placed.
            AppStartupInfo.AppBasePath = Dir + "app";
            bool mustUpdate;
            // DownLoad returns true when an update is found and reports mustUpdate through out; a
            // fresh UpdateFileList then reads the list it saved.
            Assert.True(DownloadUpdateInfo.DownLoad(out mustUpdate));
            Assert.True(mustUpdate);
            return new UpdateFileList();
        }

        [Fact]
        public void ChecksDownloadsAndAppliesAnUpdate()
        {
            Version("a.dll", "new a", "doc/readme.txt", "notes");
            using (Sandbox sandbox = App("P", "1.00"))
                sandbox.Run(UpdateBody);
        }

        private static void UpdateBody()
        {
            UpdateFileList list = Check();
            Assert.Equal("1.01", list.LatestVersion);
            Assert.Equal("fixes", list.LatestVersionDesc);
            Assert.Equal(2, list.UpdateFiles.Count);

            DownloadFiles downloads = new DownloadFiles(list.UpdateFiles);
            downloads.DownLoad();
            Assert.True(downloads.DownloadFinish);
            Assert.Equal(2, downloads.DownloadedFiles.Count);
            // ProCurValue reaches 100 once every file has been fetched.
            Assert.Equal(100, DownloadInfo.ProCurValue);

            Update update = new Update();
            update.UpdateFiles(list);
            UpdateConfig.CurVersioin = list.LatestVersion;
            Assert.Equal(2, update.UpdatedFiles.Count);
            Assert.Equal("new a", File.ReadAllText(Dir + "app/a.dll"));
            Assert.Equal("notes", File.ReadAllText(Dir + "app/doc/readme.txt"));
            // On success no .bak copy remains and temp is emptied.
            Assert.False(File.Exists(Dir + "app/a.dll.bak"));
            Assert.Empty(Directory.GetFiles(Dir + "temp"));
            Assert.Equal("1.01", UpdateConfig.CurVersioin);
        }

        [Fact]
        public void ACurrentVersionGetsNoFilesAndTakesTheLatestNumber()
        {
            Version("a.dll", "new a");
            using (Sandbox sandbox = App("P", "1.1"))
                sandbox.Run(CurrentBody);
        }

        private static void CurrentBody()
        {
            bool mustUpdate;
            // With a local 1.1 against a latest of 1.01, no update is found, the list is empty and
            // CurVersioin is overwritten with 1.01.
            Assert.False(DownloadUpdateInfo.DownLoad(out mustUpdate));
            Assert.Equal(0, new UpdateFileList().UpdateFiles.Count);
            Assert.Equal("1.01", UpdateConfig.CurVersioin);
        }

        [Fact]
        public void AFailAnswerGivesItsMessage()
        {
            Version("a.dll", "new a");
            using (Sandbox sandbox = App("NONE", "1.00"))
                sandbox.Run(FailBody);
        }

        private static void FailBody()
        {
            bool mustUpdate;
            // The server's failure text for an unknown product reaches the caller as the
            // DownloadException message.
            Assert.Equal("unknown product: NONE", Assert.Throws<DownloadException>(() => DownloadUpdateInfo.DownLoad(out mustUpdate)).Message);
            // Once the product is P, the next failure concerns the file: x.dll is not among P's
            // files.
            UpdateConfig.ProCode = "P";
            UpdateFile missing = new UpdateFile();
            missing.UuidName = "x.dll";
            Assert.Equal("unknown file: x.dll", Assert.Throws<DownloadException>(() => DownloadFile.DownLoad(missing)).Message);
        }

        [Fact]
        public void AWrongMd5InstallsNothing()
        {
            Version("a.dll", "new a", "doc/readme.txt", "notes");
            using (Sandbox sandbox = App("P", "1.00"))
                sandbox.Run(WrongMd5Body, serverDir);
        }

        private static void WrongMd5Body()
        {
            UpdateFileList list = Check();
            // Changing readme.txt on the server after the check makes the download throw, so
            // nothing is installed: a.dll keeps old a and app/doc is never created.
            File.WriteAllText(Sandbox.Data + "P/files/doc/readme.txt", "NOTES");
            Assert.Equal("下载的升级文件不正确", Assert.Throws<DownloadException>(() => new DownloadFiles(list.UpdateFiles).DownLoad()).Message);
            Assert.Equal("old a", File.ReadAllText(Dir + "app/a.dll"));
            Assert.False(Directory.Exists(Dir + "app/doc"));
        }

        [Fact]
        public void AFailedApplyRestoresTheBackedUpFiles()
        {
            Version("a.dll", "new a", "blocked", "a file where the program has a folder");
            using (Sandbox sandbox = App("P", "1.00"))
            {
                // Where the program has a folder named as a file of the update, Mono copies the download
                // into it, so the folder holds one of the download's name (version.id), which can't be replaced.
                Directory.CreateDirectory(sandbox.Dir + "app/blocked/1.01.002");
                sandbox.Run(FailedApplyBody);
            }
        }

        private static void FailedApplyBody()
        {
            UpdateFileList list = Check();
            new DownloadFiles(list.UpdateFiles).DownLoad();
            // Even though the apply throws UpdateException, a.dll still holds old a, no .bak is
            // left behind and temp is empty.
            Assert.Throws<UpdateException>(() => new Update().UpdateFiles(list));
            Assert.Equal("old a", File.ReadAllText(Dir + "app/a.dll"));
            Assert.False(File.Exists(Dir + "app/a.dll.bak"));
            Assert.Empty(Directory.GetFiles(Dir + "temp"));
        }
    }
}
