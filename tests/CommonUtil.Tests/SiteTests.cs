/*
 * Runs the CommonUtil site helpers inside an ASP.NET application hosted by WebHost: Config lookups
 * over XML files, the SysCacheHandler and XmlCacheHandler cache, XResource strings and the Param
 * family of session stores. Each Fact hands a static body to host.Run together with a session
 * name. Each body first writes its files with WebHost.WriteFile, relative to the site folder, then
 * calls the code that reads them. ParamsAreKeptPerPageAndSession runs three bodies in order on one
 * host, so state set in the first run is still there for the next.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web;
using System.Xml;
using CommonUtil.Resource;
using CommonUtil.SyledorCache;
using Xunit;

namespace CommonUtil.Tests
{
    // The site configuration, session values, cache and localised strings, each body running inside
    // an ASP.NET application over its own site folder.
    public class SiteTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every Fact, so each Fact gets its own host,
        /// and Dispose releases it afterwards.
        /// </summary>
        private readonly WebHost host = WebHost.Create();

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void ConfigReadsTheSiteConfiguration()
        {
            // The first argument names the session the body runs under; the params test depends on
            // it.
            host.Run("s1", ConfigBody);
        }

        private static void ConfigBody()
        {
            WebHost.WriteFile("config/GB/Search/s.xml", "<DataConfiger><db name='1030'>old</db></DataConfiger>");
            // The arguments are language, folder, file and XPath, so this reads
            // config/GB/Search/s.xml.
            Assert.Equal("old", Config.GetSingleNode("GB", "Search", "s.xml", "/DataConfiger/db[@name='1030']").InnerText);
            // The document stays cached under its key after the file changes; another key reads it anew.
            WebHost.WriteFile("config/GB/Search/s.xml", "<DataConfiger><db name='1030'>new</db></DataConfiger>");
            // This is a different XPath over the same language, folder and file, yet it still sees
            // "old", so the cached document is keyed by the file and not by the query.
            Assert.Equal("old", Config.GetSingleNode("GB", "Search", "s.xml", "/DataConfiger/db").InnerText);
            // GetNodeByConfig takes folder, two empty arguments, file and language in that order,
            // and it returns a node list built from the rewritten file.
            Assert.Equal("new", Config.GetNodeByConfig("Search", "", "", "s.xml", "GB", "/DataConfiger/db")[0].InnerText);
            // A missing file gives null rather than an exception.
            Assert.Null(Config.GetSingleNode("GB", "Search", "missing.xml", "/DataConfiger/db"));
            WebHost.WriteFile("config/GB/Result/1030.xml", "<DataConfiger><DbView>view</DbView></DataConfiger>");
            // GetNodeByType builds the file name from the number: "Result" with "1030" reads
            // config/GB/Result/1030.xml.
            Assert.Equal("view", Config.GetNodeByType("Result", "1030", "/DataConfiger/DbView", "GB")[0].InnerText);

            // Module files live under skin/<language>/xml/<module>.xml, and the node name picks
            // the child element of DataConfiger.
            WebHost.WriteFile("skin/GB/xml/search.xml", "<DataConfiger><basic a='1'/></DataConfiger>");
            Assert.Equal("1", Config.ReadNodeAttribute(Config.GetNodeByModule("search", "basic", "GB"), "a"));
            // An empty node name and an unknown module both give null, so callers must check
            // before calling ReadNodeAttribute.
            Assert.Null(Config.GetNodeByModule("search", "", "GB"));
            Assert.Null(Config.GetNodeByModule("missing", "basic", "GB"));

            // Known keys come from the site's application settings, and an unknown key gives an
            // empty string, not null.
            Assert.Equal("cache", Config.GetConfigValue("CachePath"));
            Assert.Equal("", Config.GetConfigValue("NoSuchKey"));
            // Worked case: "f.xml", "Digital" and "gb" resolve to <app
            // root>/cache/gb/Digital/f.xml. Both sides go through GetFullPath, so separator style
            // does not affect the comparison.
            Assert.Equal(Path.GetFullPath(Path.Combine(HttpRuntime.AppDomainAppPath, "cache/gb/Digital/f.xml")),
                Path.GetFullPath(Config.GetCacheFileName("f.xml", "Digital", "gb")));
        }

        [Fact]
        public void ConfigFindsCatalogsAndSearchTabs()
        {
            host.Run("s1", CatalogBody);
        }

        private static void CatalogBody()
        {
            // GetNodeByCatalogName matches a DbPrefix by its Name and, when a catalog is given, a
            // Db inside it by CatalogName.
            WebHost.WriteFile("Config/GB/Navi/navi.xml", "<root><Config><DbPrefix Name='SCDB2005'/>"
                + "<DbPrefix Name='SCDB2006'><Db CatalogName='CJFD' code='1'/></DbPrefix></Config></root>");
            // Matching ignores case ("scdb2005" finds SCDB2005), and an empty catalog returns the
            // DbPrefix element itself.
            Assert.Equal("SCDB2005", Config.GetNodeByCatalogName("GB", CommonUtil.Type.Navi, "navi.xml", "scdb2005", "").Attributes["Name"].Value);
            // Spaces around both the prefix and the catalog are trimmed before matching.
            Assert.Equal("1", Config.GetNodeByCatalogName("GB", CommonUtil.Type.Navi, "navi.xml", " scdb2006", "cjfd ").Attributes["code"].Value);
            Assert.Null(Config.GetNodeByCatalogName("GB", CommonUtil.Type.Navi, "navi.xml", "none", "cjfd"));
            // Type.List reads a different folder, so the file written under Navi is not found.
            Assert.Null(Config.GetNodeByCatalogName("GB", CommonUtil.Type.List, "navi.xml", "scdb2005", ""));

            // Each visible tab becomes id;caption;default, then its children's texts joined by
            // commas when it has any, and tabs are joined by "|". Here the hidden t2 is dropped
            // and t3, which has no children, gets no fourth field.
            WebHost.WriteFile("tabs.xml", "<DataConfiger><config><检索区域>"
                + "<tab id='t1' caption='Title' default='1'><f>a</f><f>b</f></tab>"
                + "<tab id='t2' caption='Hidden' default='0' hidden='yes'><f>c</f></tab>"
                + "<tab id='t3' caption='Empty' default='0'/></检索区域></config></DataConfiger>");
            // A path starting with "/" is resolved from the site root.
            Assert.Equal("t1;Title;1;a,b|t3;Empty;0", new Config().turnConfig("/tabs.xml"));
        }

        [Fact]
        public void CacheHandlersKeepValuesAndLoadFiles()
        {
            host.Run("s1", CacheBody);
        }

        private static void CacheBody()
        {
            // SysCacheHandler instances share one store: the entries XmlCacheHandler loads below
            // are read back through this object.
            SysCacheHandler cache = new SysCacheHandler();
            Assert.True(cache.Add("text", "v"));
            Assert.True(cache.IsContains("text"));
            // GetHashCatch gives null when the entry under the name is not a Hashtable.
            Assert.Null(cache.GetHashCatch("text"));
            cache.Remove("text");
            Assert.False(cache.IsContains("text"));

            cache.Add("items", "a", 1);
            cache.Add("items", "b", 2);
            // The key "a" is already there, so the first value 1 is kept and the count stays 2.
            cache.Add("items", "a", 3);
            Hashtable items = cache.GetHashCatch("items");
            Assert.Equal(2, items.Count);
            Assert.Equal(1, items["a"]);

            DataTable table = new DataTable();
            cache.Add("table", table);
            Assert.Same(table, cache.GetDataTableCatch("table"));
            // The typed getter gives null for an entry of another type.
            Assert.Null(cache.GetDataTableCatch("items"));

            string file = WebHost.WriteFile("data/dbs.xml", "<Root><Db><Code>A</Code></Db><Db><Code>B</Code></Db></Root>");
            // One entry per Root/Db node, keyed by its Code child, is stored in a Hashtable under
            // the file's name "dbs.xml".
            Assert.True(new XmlCacheHandler().LoadFileToCatch(file, "Root/Db", "Code"));
            Assert.Equal(2, cache.GetHashCatch("dbs.xml").Count);
            Assert.False(new XmlCacheHandler().LoadFileToCatch(file + ".none", "Root/Db", "Code"));

            // The files listed in the language's SysCatchConfig.xml, with "gb" in their path replaced.
            WebHost.WriteFile("grid2008/Config/gb/Digital/SysCatchConfig.xml", "<Root>"
                + "<DataItem><Name>libs</Name><FilePath>/data/gb/libs.xml</FilePath><XPath>Root/Lib</XPath><KeyField>Code</KeyField></DataItem>"
                + "<DataItem><Name>none</Name><FilePath>/data/gb/none.xml</FilePath><XPath>Root/Lib</XPath><KeyField>Code</KeyField></DataItem></Root>");
            // Only the "en" file exists, so the second listed item has nothing to load.
            WebHost.WriteFile("data/en/libs.xml", "<Root><Lib><Code>X</Code><N>1</N></Lib><Lib><Code>X</Code><N>2</N></Lib></Root>");
            // The call still returns true although one listed file is missing.
            Assert.True(XmlCacheHandler.LoadFileToCatch("en"));
            Hashtable libs = cache.GetHashCatch("libs.xml");
            // Both nodes have the key X, and the first one (N = 1) is kept.
            Assert.Equal("1", ((XmlNode)libs["X"])["N"].InnerText);
            Assert.False(cache.IsContains("none.xml"));
        }

        [Fact]
        public void XResourceGivesLocalisedStrings()
        {
            host.Run("s1", ResourceBody);
        }

        private static void ResourceBody()
        {
            WebHost.WriteFile("grid2008/App_GlobalResources/GB/msg.xml", "<Root>"
                + "<DataItem><Name>hi</Name><Value>Hello</Value></DataItem>"
                + "<DataItem><Name>hi</Name><Value>Second</Value></DataItem></Root>");
            XResource resource = new XResource("GB");
            // Two items share the name "hi", and the first value wins.
            Assert.Equal("Hello", resource.GetValue("msg.xml", "hi"));
            // An unknown name and an unreadable file each give a fixed message string instead of
            // null or an exception.
            Assert.Equal("No Match", resource.GetValue("msg.xml", "bye"));
            Assert.Equal("Load Catch Error !", resource.GetValue("missing.xml", "hi"));
        }

        [Fact]
        public void ParamsAreKeptPerPageAndSession()
        {
            host.Run("s1", SetParamsBody);
            host.Run("s1", ReadParamsBody);
            host.Run("s2", OtherSessionBody);
        }

        private static void SetParamsBody()
        {
            // Each of the four classes keeps its own value under the same two arguments.
            Param.setParam("list", "s1", "p");
            ConParam.setParam("list", "s1", "c");
            SqlParam.setParam("list", "s1", "s");
            QueryParam.setParam("list", "s1", "q");
        }

        private static void ReadParamsBody()
        {
            Assert.Equal("p", Param.getParam("list", "s1"));
            Assert.Equal("c", ConParam.getParam("list", "s1"));
            Assert.Equal("s", SqlParam.getParam("list", "s1"));
            Assert.Equal("q", QueryParam.getParam("list", "s1"));
            // The first argument is part of the key.
            Assert.Null(Param.getParam("other", "s1"));
        }

        private static void OtherSessionBody()
        {
            // In session s2 the same arguments find nothing, so the values are held per session
            // and not only by the arguments.
            Assert.Null(Param.getParam("list", "s1"));
        }
    }
}
