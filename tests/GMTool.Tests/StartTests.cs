/*
 * Starts the program through GmTool.Start and checks the main form's look and layout, the item
 * list's accordion pages and item filters, the item search, ItemInfo's grouping of item types, and
 * the common tables DataUtil loads. The All helper finds controls of a given type at any depth of
 * the control tree. Names reads the rows a group currently shows, which lets the tests assert the
 * effect of the default filters and of a search. Every test calls Start first because the list,
 * ItemInfo and DataUtil singletons take their data from it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RennoFen.GMTool.BaseData;
using RennoFen.GMTool.CommonUtil;
using RennoFen.GMTool.GmClientCommon;
using RennoFen.GMTool.Window;
using RennoFen.UI.Controls;
using Xunit;

namespace GMTool.Tests
{
    // The start, the item list and the common tables.
    public class StartTests
    {
        /// <summary>
        /// Walks the tree depth first, yielding each matching control before the matches inside it,
        /// so results come in control order at every depth.
        /// </summary>
        private static IEnumerable<T> All<T>(Control control) where T : Control
        {
            foreach (Control c in control.Controls)
            {
                if (c is T)
                    yield return (T)c;
                foreach (T inner in All<T>(c))
                    yield return inner;
            }
        }

        [Fact]
        public void StartShowsTheItemListWithAPagePerGroup()
        {
            // Start returns the main form, and UIUtil registers the same object.
            RennoFen.GMTool.FrmMain form = GmTool.Start();
            Assert.Same(form, UIUtil.Instance.mainForm);
            // MyId is taken from the operating system's user name.
            Assert.Equal(Environment.UserName, Env.Instance.MyId);
            Assert.Equal(2, Util.Instance.CashItemImages.Count);
            Assert.Equal(ColorTranslator.FromHtml("#F0F0F0").ToArgb(), form.BgColor.ToArgb());
            Assert.Equal(6, form.ArcSize);
            // The content leaves the border and some of the background uncovered.
            Rectangle inside = Rectangle.Inflate(form.ClientRectangle, -form.BorderWidth - 1, -form.BorderWidth - 1);
            foreach (Control c in form.Controls)
                Assert.True(inside.Contains(c.Bounds), c.Name);

            AcItemList list = All<AcItemList>(form).Single();
            Assert.IsAssignableFrom<TabsBase>(list.Parent);
            List<AccordionPage> pages = All<AccordionPage>(list).ToList();
            // Counts in parentheses come from the data, such as three Equipment groups.
            Assert.Equal(new[] { "Search", "Cash", "Etc", "Consumable", "Equipment(3)" }, pages.Select(p => p.Title));
            Assert.Equal(new[] { "Cash(3)", "My Home(1)", "Pet(1)" }, All<TabPage>(pages[1]).Select(t => t.Text));
            Assert.Equal(new[] { "Consumable(1)", "Enchant(1)", "Complex(0)", "Cook(1)", "Event(0)" }, All<TabPage>(pages[3]).Select(t => t.Text));
            // Cash's page keeps its type number 32 in Tag, the same key Names(32) reads.
            Assert.Equal(32, pages[1].Tag);

            // The first page starts open; a click on a title opens its page instead.
            Assert.True(pages[0].Height > pages[4].Height);
            // The first button of the last page is its title.
            All<Button>(pages[4]).First().PerformClick();
            Assert.True(pages[4].Height > pages[0].Height);
        }

        private static string[] Names(int typeNo)
        {
            // ItemGroups is keyed by type number, and -1 holds the search results.
            DataView view = (DataView)AcItemList.Instance.ItemGroups[typeNo].DataSource;
            return view.Cast<DataRowView>().Select(r => r["text"].ToString()).ToArray();
        }

        [Fact]
        public void ItemPagesShowTheirTypesAndTheirCombinations()
        {
            GmTool.Start();
            // Cash takes every type added to it; the others the types below them, but Cash.
            Assert.Equal(new[] { "Enchant Stone(2002)", "Costume(4001)", "Cash Potion(4002)" }, Names(32));
            // An item name containing an apostrophe and an asterisk is listed as it is.
            Assert.Equal(new[] { "Sword(1001)", "Shield(1002)", "Knight's Blade*(1003)" }, Names(2));
            Assert.Equal(new[] { "Enchant Stone(2002)" }, Names(64));
            // 'nothing' is hidden.
            Assert.Equal(new[] { "Feather(3002)" }, Names(8));
        }

        [Fact]
        public void SearchFindsAKeywordLiterally()
        {
            GmTool.Start();
            TextBox search = All<TextBox>(AcItemList.Instance).Single();
            // The surrounding spaces are trimmed: " t's Blade* " matches "Knight's Blade*" only
            // after trimming, and the quote and asterisk match literally.
            search.Text = " t's Blade* ";
            GmTool.Press(search, Keys.Return);
            Assert.Equal(new[] { "Knight's Blade*(1003)" }, Names(-1));
            // "*" is not a wildcard; it finds only the name that contains it.
            search.Text = "*";
            GmTool.Press(search, Keys.Return);
            Assert.Equal(new[] { "Knight's Blade*(1003)" }, Names(-1));
            // A search replaces the whole filter, 'nothing' rule and all.
            search.Text = "noth";
            GmTool.Press(search, Keys.Return);
            Assert.Equal(new[] { "nothing(3003)" }, Names(-1));
            search.Text = "Potion";
            // A key other than Return does not search, so the "noth" results stay: one row.
            GmTool.Press(search, Keys.A);
            Assert.Single(Names(-1));
        }

        [Fact]
        public void ItemInfoGroupsTheTypes()
        {
            GmTool.Start();
            // The type names are compared exactly as they are spelt.
            Assert.Equal(new[] { "Cash", "Etc", "Consumable", "Equipemnt" }, ItemInfo.Instance.listItemGroup.Select(g => g.TypeName));
            Assert.Equal(1327, ItemInfo.Instance.listItemGroup[0].getNameNo());
            Assert.Equal(2, ItemInfo.Instance.listItemGroup[3].getItemType());
            // The enum's types, then those only the item table has, each once.
            Assert.Equal(new[] { 2, 4, 8, 16, 32, 64, 128, 256, 512, 1024, 2048, 36 }, ItemInfo.Instance.arrItemType.Cast<int>());
            // DtDefaultItemInfo holds the item numbers and their names, which is where ItemName
            // finds "Sword".
            Assert.Equal("Sword", CommonData.Instance.DtDefaultItemInfo.Select("itemno = 1001")[0]["namestring"]);
        }

        [Fact]
        public void SetDataSetLoadsTheCommonTables()
        {
            GmTool.Start();
            DataSet ds = DataUtil.Instance.DsMain;
            // DsMain holds these very table objects, not copies.
            Assert.Same(Language.Instance.DtMapLang, ds.Tables["MAP_LANGUAGE"]);
            Assert.Same(CommonData.Instance.DtDefaultItemInfo, ds.Tables["DEFAULT_ITEMINFO"]);
            // The eight common tables, in this order.
            Assert.Equal(new[] { "COMMON_TIMETYPE", "COMMON_OXQUIZSTATUS", "COMMON_OXQUIZANSWER", "COMMON_USED", "BATTLESQUARE_MODE",
                "CASHITEM_TIMETYPE", "CASHITEM_STATUS", "CASHITEM_SALETYPE" }, DataUtil.Instance.CommonDatas.Keys);
            DataTable timeType = DataUtil.Instance.CommonDatas["COMMON_TIMETYPE"];
            Assert.Equal(5, timeType.Rows.Count);
            // Values are bytes, and row 3 reads "Unlimit", the same text getTimeTypeString gives
            // for 3.
            Assert.Equal((byte)3, timeType.Rows[3]["value"]);
            Assert.Equal("Unlimit", timeType.Rows[3]["text"]);
        }

        [Fact]
        public void DataUtilBindsTablesAndRelations()
        {
            DataTable source = new DataTable();
            source.Columns.Add("id", typeof(int));
            source.Rows.Add(1);
            DataTable bound = null;
            // With a null reference the call creates the table; the second call refills that same
            // object to match the source, so it has 2 rows and not 3.
            DataUtil.Instance.DataTableBind(ref bound, source, "BOUND");
            DataTable first = bound;
            source.Rows.Add(2);
            DataUtil.Instance.DataTableBind(ref bound, source, "BOUND");
            Assert.Same(first, bound);
            Assert.Equal("BOUND", bound.TableName);
            Assert.Equal(2, bound.Rows.Count);

            DataUtil.Instance.addColumn(bound, "twice", typeof(int), "id * 2");
            // A column that already exists is left alone, so row 1 (id 2) keeps 4 from "id * 2"
            // rather than 6.
            DataUtil.Instance.addColumn(bound, "twice", typeof(int), "id * 3");
            Assert.Equal(4, bound.Rows[1]["twice"]);

            // A table related to one of DsMain's joins it; the relation has no constraints.
            GmTool.Start();
            DataTable refs = new DataTable("REFS");
            refs.Columns.Add("ItemNo", typeof(int));
            refs.Rows.Add(1001);
            refs.Rows.Add(99999);
            DataColumn itemNo = CommonData.Instance.DtDefaultItemInfo.Columns["itemno"];
            DataUtil.Instance.AddDSMainRelation("ITEM_REFS", refs, itemNo, refs.Columns["ItemNo"]);
            // A second call with the same relation name does not throw, and the table is added to
            // DsMain only once.
            DataUtil.Instance.AddDSMainRelation("ITEM_REFS", refs, itemNo, refs.Columns["ItemNo"]);
            Assert.Same(refs, DataUtil.Instance.DsMain.Tables["REFS"]);
            // Row 1001 finds its parent, and row 99999 has none and gets null.
            Assert.Equal(1001, refs.Rows[0].GetParentRow("ITEM_REFS")["itemno"]);
            Assert.Null(refs.Rows[1].GetParentRow("ITEM_REFS"));
        }
    }
}
