/*
 * Tests XmlAdapter's path queries and PageHandler.DisplayHtml against files written into a
 * temporary folder. xUnit makes a new instance for each test, so each test gets its own folder,
 * and Dispose deletes it. The constructor writes one XML file with two Db entries, each with a
 * Code attribute and Name and Kind children. The XmlAdapter tests query that file by its path or
 * through a node taken from it. The missing-file and missing-node cases pin down which calls
 * answer with an empty string, an array holding one null, or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using CommonUtil.SyledorPage;
using Xunit;

namespace CommonUtil.Tests
{
    // Reading XML files and nodes, and filling an HTML template.
    public class FileReaderTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps separate instances and runs from sharing a folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "xml" + Guid.NewGuid().ToString("N"));
        private readonly string file;

        public FileReaderTests()
        {
            Directory.CreateDirectory(dir);
            file = Path.Combine(dir, "dbs.xml");
            File.WriteAllText(file, "<Root><Dbs>"
                + "<Db Code='cjfd'><Name>期刊</Name><Kind>j</Kind></Db>"
                + "<Db Code='CDMD'><Name>学位</Name><Kind>d</Kind></Db></Dbs></Root>");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void XmlAdapterReadsItemsFromAFile()
        {
            // ReadItems gives the inner text of each matched child, so a Db's Name and Kind run
            // together (期刊 + j = 期刊j), and ReadItem joins all of them.
            Assert.Equal(new[] { "期刊j", "学位d" }, XmlAdapter.ReadItems(file, "/Root/Dbs"));
            Assert.Equal("期刊j学位d", XmlAdapter.ReadItem(file, "/Root/Dbs"));
            // Given a child name and value, ReadItem gives the text of the first child that
            // matches, or "" when none does.
            Assert.Equal("学位", XmlAdapter.ReadItem(file, "/Root/Dbs", "Name", "学位"));
            Assert.Equal("", XmlAdapter.ReadItem(file, "/Root/Dbs", "Name", "none"));
        }

        [Fact]
        public void XmlAdapterAnswersForMissingFilesAndNodes()
        {
            string missing = Path.Combine(dir, "none.xml");
            // A missing file or path gives a one-element array holding null, unlike ReadItems on a
            // node, which gives an empty array below.
            Assert.Equal(new string[1], XmlAdapter.ReadItems(missing, "/Root"));
            Assert.Equal(new string[1], XmlAdapter.ReadItems(file, "/Root/None"));
            Assert.Equal("", XmlAdapter.ReadItem(missing, "/Root"));
            Assert.Equal("", XmlAdapter.ReadItem(file, "/Root/None"));
            Assert.Equal("", XmlAdapter.ReadItem(missing, "/Root", "Name", "x"));
            Assert.Null(XmlAdapter.GetRoot(missing, "/Root"));
            Assert.Null(XmlAdapter.GetRoot(file, "/Root/None"));
            Assert.Null(XmlAdapter.GetRootList(missing, "/Root"));
            Assert.Null(XmlAdapter.GetRoot(missing, "//Db", "Name", "学位"));
            Assert.Null(XmlAdapter.GetRoot((XmlNode)null, "Db"));
            Assert.Null(XmlAdapter.GetRootList((XmlNode)null, "Db"));
            Assert.Null(XmlAdapter.ReadItem((XmlNode)null, "Name"));
        }

        [Fact]
        public void XmlAdapterFindsNodesAndAttributes()
        {
            XmlNode dbs = XmlAdapter.GetRoot(file, "/Root/Dbs");
            Assert.Equal(new[] { "期刊", "学位" }, XmlAdapter.ReadItems(dbs, "Db/Name"));
            Assert.Empty(XmlAdapter.ReadItems(dbs, "None"));
            Assert.Equal("期刊", XmlAdapter.ReadItem(dbs.FirstChild, "Name"));
            Assert.Null(XmlAdapter.ReadItem(dbs.FirstChild, "None"));
            // Db[2] is an XPath position counted from 1, so it picks the second Db, whose Kind is
            // d.
            Assert.Equal("d", XmlAdapter.GetElementContent(dbs, "Db[2]/Kind"));
            Assert.Equal("cjfd", XmlAdapter.ReadNodeAttribute(dbs.FirstChild, "Code"));
            Assert.Null(XmlAdapter.ReadNodeAttribute(dbs.FirstChild, "None"));
            Assert.Same(dbs.FirstChild, XmlAdapter.GetRoot(dbs, "Db"));

            Assert.Equal("CDMD", XmlAdapter.GetRoot(file, "//Db", "Name", "学位").Attributes["Code"].Value);
            // An empty child name and value match the first Db.
            Assert.Equal("cjfd", XmlAdapter.GetRoot(file, "//Db", "", "").Attributes["Code"].Value);
            Assert.Null(XmlAdapter.GetRoot(file, "//Db", "Name", "none"));

            // The nodes come back in document order, not value order: the j Db (cjfd) comes before
            // the d Db (CDMD). If any value has no match, the result is null.
            XmlNode[] both = XmlAdapter.GetRoot(file, "//Db", "Kind", new[] { "d", "j" });
            Assert.Equal(new[] { "cjfd", "CDMD" }, Array.ConvertAll(both, n => n.Attributes["Code"].Value));
            Assert.Null(XmlAdapter.GetRoot(file, "//Db", "Kind", new[] { "d", "x" }));

            XmlNodeList list = XmlAdapter.GetRootList(file, "//Db");
            Assert.Equal(2, XmlAdapter.GetRootList(dbs, "Db").Count);
            // Matching on an attribute trims the value and ignores case, so " cdmd " finds Code
            // CDMD.
            Assert.Equal("学位", XmlAdapter.GetRoot(list, "Code", " cdmd ")["Name"].InnerText);
            Assert.Null(XmlAdapter.GetRoot(list, "None", "cdmd"));
        }

        [Fact]
        public void DisplayHtmlFillsEveryPlaceholder()
        {
            string template = Path.Combine(dir, "page.html");
            File.WriteAllText(template, "<b><%=name%></b>\n<i><%=name%> <%=count%></i>");
            Dictionary<string, string> values = new Dictionary<string, string>();
            values["name"] = "<x>";
            values["count"] = "3";
            // Every <%=name%> is replaced and values go in unescaped, and each template line comes
            // back ending in \r\n, the last one included. Null values leave the placeholders as
            // they are, and a missing template gives "".
            Assert.Equal("<b><x></b>\r\n<i><x> 3</i>\r\n", PageHandler.DisplayHtml(template, values));
            Assert.Equal("<b><%=name%></b>\r\n<i><%=name%> <%=count%></i>\r\n", PageHandler.DisplayHtml(template, null));
            Assert.Equal("", PageHandler.DisplayHtml(Path.Combine(dir, "none.html"), values));
        }
    }
}
