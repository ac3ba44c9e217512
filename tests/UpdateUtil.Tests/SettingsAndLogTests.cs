/*
 * Checks the updater's settings file, its downloaded file list, its error messages and its size
 * text, with every path built by plain string concatenation onto the directory that
 * AppConfig.CurrentDomainDirectory reports. UpdateConfig is read and written through static
 * properties backed by updateConfig.xml. Each body that touches it runs inside its own Sandbox,
 * and its asserts follow the order in which values are set and files are written. The size test
 * needs no sandbox and only pins the thread culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using CommonUtil;
using Xunit;

namespace UpdateUtil.Tests
{
    // The updater's settings, its file list, its error texts and sizes.
    public class SettingsAndLogTests
    {
        private static string Dir
        {
            get { return AppConfig.CurrentDomainDirectory; }
        }

        [Fact]
        public void UpdateConfigCreatesAMissingFileAndKeepsValues()
        {
            using (Sandbox sandbox = new Sandbox(null))
                sandbox.Run(CreateBody);
        }

        private static void CreateBody()
        {
            // With no config text given, the first read of the version yields 0.00 and leaves
            // updateConfig.xml on disk.
            Assert.Equal("0.00", UpdateConfig.CurVersioin);
            Assert.True(File.Exists(Dir + "updateConfig.xml"));
            // The created file holds no download address, so the list address reads as null.
            Assert.Null(UpdateConfig.DownloadUpdatefileListUrl);
            UpdateConfig.ProCode = "P1";
            UpdateConfig.CurVersioin = "2.00";
            Assert.Equal("P1", UpdateConfig.ProCode);
            // Reading the file directly with XmlConfigUtil shows that the setter wrote curVer to
            // disk and did not only change a value in memory.
            Assert.Equal("2.00", new XmlConfigUtil(Dir + "updateConfig.xml").GetXmlConfig("curVer"));

            File.WriteAllText(Dir + "other.xml", Sandbox.Config("P2", "3.00", ""));
            // After LoadConfigXml, ProCode comes from the other file; a path that does not exist
            // throws a plain Exception.
            UpdateConfig.LoadConfigXml(Dir + "other.xml");
            Assert.Equal("P2", UpdateConfig.ProCode);
            Assert.Throws<Exception>(() => UpdateConfig.LoadConfigXml(Dir + "none.xml"));
        }

        [Fact]
        public void UpdateConfigChoosesBetweenAnAddressAndItsBackup()
        {
            string config = "<Config><download><updatefileListUrl>ftp://127.0.0.1/list</updatefileListUrl>"
                + "<updatefileListUrlBak>http://127.0.0.1:1/list</updatefileListUrlBak>"
                + "<updatefileUrl>not an address</updatefileUrl><updatefileUrlBak>file</updatefileUrlBak></download></Config>";
            using (Sandbox sandbox = new Sandbox(config))
                sandbox.Run(ChooseBody);
        }

        private static void ChooseBody()
        {
            // The ftp primary list address is passed over for its http backup, while the primary
            // file address is returned as is, although it is not an address.
            Assert.Equal("http://127.0.0.1:1/list", UpdateConfig.DownloadUpdatefileListUrl);
            Assert.Equal("not an address", UpdateConfig.DownloadUpdatefileUrl);
        }

        [Fact]
        public void UpdateFileListReadsItsRules()
        {
            using (Sandbox sandbox = new Sandbox(Sandbox.Config("P", "1.00", "")))
                sandbox.Run(FileListBody);
        }

        private static void FileListBody()
        {
            // Before temp/UpdateFileList.xml exists, constructing the list throws UpdateException.
            Assert.Throws<UpdateException>(() => new UpdateFileList());
            Directory.CreateDirectory(Dir + "temp");
            File.WriteAllText(Dir + "temp/UpdateFileList.xml", "<updatefilelist><needUpdate>no</needUpdate>"
                + "<item id='0' name='skipped'/><item name='no id'/><item id='2' name='b.dll' path='' md5='M' needReg='1'/></updatefilelist>");
            UpdateFileList list = new UpdateFileList();
            // NeedUpdate comes out true although the element says no; of the three items only id 2
            // survives, because items with id 0 or no id are dropped, and a missing size reads as
            // 0.
            Assert.True(list.NeedUpdate);
            Assert.False(list.MustUpdate);
            UpdateFile file = (UpdateFile)Assert.Single(list.UpdateFiles);
            Assert.Equal(2, file.ID);
            Assert.Equal("b.dll", file.Name);
            Assert.Equal(0, file.Size);
            Assert.Equal(1, file.NeedReg);

            // An empty root gives a null UpdateFiles rather than an empty list, and NeedUpdate
            // false.
            File.WriteAllText(Dir + "temp/UpdateFileList.xml", "<updatefilelist/>");
            list = new UpdateFileList();
            Assert.False(list.NeedUpdate);
            Assert.Null(list.UpdateFiles);
        }

        [Fact]
        public void ErrorHandlerShowsUpdaterMessagesAndLogsEveryError()
        {
            using (Sandbox sandbox = new Sandbox(null))
                sandbox.Run(ErrorBody);
        }

        private static void ErrorBody()
        {
            // The prefix is trimmed and joined to a DownloadException's message with a comma. For
            // any other exception the caller gets a fixed pointer to the log, while the log still
            // records the real message.
            Assert.Equal("下载失败,bad list", UpdateLog.ErrorHandler(" 下载失败 ", new DownloadException("bad list")));
            Assert.Equal("升级失败,错误原因请查看系统日志文件", UpdateLog.ErrorHandler("升级失败", new IOException("disk full")));
            // With false and a null prefix, the bare message is returned and nothing is logged, as
            // the DoesNotContain check confirms.
            Assert.Equal("quiet", UpdateLog.ErrorHandler(null, new UpdateException("quiet"), false));
            string log = File.ReadAllText(Dir + DateTime.Now.ToString("yyyyMMdd") + ".log");
            Assert.Contains("下载失败,bad list", log);
            Assert.Contains("升级失败,disk full", log);
            Assert.DoesNotContain("quiet", log);
        }

        [Fact]
        public void GetFileSizeUsesThreeUnits()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The invariant culture makes the decimal separator a dot; the finally block gives the
            // thread back its own culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // Zero prints as bare 0 with no unit, bytes below 1024 print whole, and larger
                // sizes take two decimals, e.g. 1536 / 1024 = 1.50 K.
                Assert.Equal("0", Util.GetFileSize(0));
                Assert.Equal("512 B", Util.GetFileSize(512));
                Assert.Equal("1.50 K", Util.GetFileSize(1536));
                Assert.Equal("3.00 M", Util.GetFileSize(3 * 1024 * 1024));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
