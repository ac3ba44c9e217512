/*
 * Checks the CommonUI helpers for web list controls and data grids, and the SQL text
 * CommonDatabase writes from a DataRow. Each test builds its own controls or a fresh one-row
 * table, so no state passes between tests. The SQL tests compare whole strings, so the spacing,
 * quoting and column order in the expected text are all part of what they pin down.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using Microsoft.ZJVNET.CommonFunction.CommonUtil;
using Xunit;

namespace CommonFunction.Tests
{
    // Web list controls, and SQL written from data rows.
    public class ListAndSqlTests
    {
        /// <summary>
        /// Builds a list control of type T with one item per value, with text "t"+value and value
        /// as its value, so a test can tell text from value; List&lt;CheckBoxList&gt;("a") holds an
        /// item with text "ta" and value "a".
        /// </summary>
        private static T List<T>(params string[] values) where T : ListControl, new()
        {
            T list = new T();
            foreach (string v in values)
                list.Items.Add(new ListItem("t" + v, v));
            return list;
        }

        [Fact]
        public void ListControlsAreCountedReadAndBound()
        {
            CheckBoxList boxes = List<CheckBoxList>("a", "b", "c");
            // Nothing is selected yet, so reading the boxes is expected to give an empty string
            // rather than null.
            Assert.Equal("", CommonUI.ReadCheckBoxList(boxes));
            // Binding "a,c,x" selects a and c; x matches no item and is skipped, which is why the
            // count below is 2.
            CommonUI.BindCheckBoxList(boxes, "a,c,x");
            Assert.Equal(2, CommonUI.GetListControlSelectdCount(boxes));
            Assert.Equal("a,c", CommonUI.ReadCheckBoxList(boxes));
            Assert.Equal("a,c", CommonUI.GetListControlSelectedValues(boxes));
            // GetListControlValues joins every item value, selected or not, and an empty ListBox
            // gives "".
            Assert.Equal("a,b,c", CommonUI.GetListControlValues(boxes));
            Assert.Equal("", CommonUI.GetListControlValues(new ListBox()));

            RadioButtonList radios = List<RadioButtonList>("1", "2");
            CommonUI.BindRadioButtonList(radios, "2");
            Assert.Equal("2", CommonUI.ReadRadioButtonList(radios));

            // The searched text comes first and the array follows as params; a miss gives false
            // and -1.
            Assert.True(CommonUI.IsStringInArray("b", "a", "b"));
            Assert.False(CommonUI.IsStringInArray("c", "a", "b"));
            Assert.Equal(1, CommonUI.IndexOfStringArray("b", "a", "b"));
            Assert.Equal(-1, CommonUI.IndexOfStringArray("c", "a", "b"));
        }

        [Fact]
        public void GetDataGridColumnFindsTheBoundColumn()
        {
            DataGrid grid = new DataGrid();
            // A ButtonColumn comes first, so GetDataGridColumn must pass over a column with no
            // DataField before it reaches the match.
            grid.Columns.Add(new ButtonColumn());
            BoundColumn name = new BoundColumn();
            name.DataField = "Name";
            grid.Columns.Add(name);
            Assert.Same(name, CommonUI.GetDataGridColumn(grid, "Name"));
            Assert.Null(CommonUI.GetDataGridColumn(grid, "Age"));
        }

        /// <summary>
        /// The apostrophe in the name tests quote doubling, the DateTime tests the yyyyMMdd
        /// HH:mm:ss.fff text, the bool tests 1/0 output and the DBNull note tests null.
        /// </summary>
        private static DataRow Row()
        {
            DataTable table = new DataTable();
            table.Columns.Add("id", typeof(int));
            table.Columns.Add("name", typeof(string));
            table.Columns.Add("born", typeof(DateTime));
            table.Columns.Add("ok", typeof(bool));
            table.Columns.Add("note", typeof(string));
            return table.Rows.Add(7, "O'Neil", new DateTime(2008, 1, 5), true, DBNull.Value);
        }

        [Fact]
        public void InsertSqlIsWrittenFromARow()
        {
            Assert.Equal("INSERT INTO person( id,name,born,ok,note) VALUES(7,'O''Neil','20080105 00:00:00.000',1,null)",
                CommonDatabase.GetInsertSql(Row(), "person"));
            // Names after the table name are columns to leave out, so only name and ok are left
            // here.
            Assert.Equal("INSERT INTO person( name,ok) VALUES('O''Neil',1)",
                CommonDatabase.GetInsertSql(Row(), "person", "id", "born", "note"));
            // Leaving out every column leaves nothing to insert, and a plain Exception is
            // expected.
            Assert.Throws<Exception>(() => CommonDatabase.GetInsertSql(Row(), "person", "id", "name", "born", "ok", "note"));
            Assert.Equal("0", CommonDatabase.DBObjectToString(false));
            Assert.Equal("1.5", CommonDatabase.DBObjectToString(1.5));
        }

        [Fact]
        public void UpdateAndDeleteSqlUseTheKeys()
        {
            DataRow row = Row();
            // AcceptChanges makes the current values the original ones, so the WHERE keys read
            // ok=1 from the original row while SET writes the new ok=0 and note 'x'.
            row.AcceptChanges();
            row["ok"] = false;
            row["note"] = "x";
            Assert.Equal("UPDATE person SET id=7,name='O''Neil',born='20080105 00:00:00.000',ok=0,note='x'  WHERE id=7 AND ok=1 ",
                CommonDatabase.GetUpdateSql(row, "person", "id", "ok"));
            Assert.Equal("DELETE FROM person WHERE id=7 AND name='O''Neil' ", CommonDatabase.GetDeleteSql(row, "person", "id", "name"));
            // GetDeleteSql also takes a DataRowView, and DefaultView[0] wraps the same row.
            DataRowView view = row.Table.DefaultView[0];
            Assert.Equal("DELETE FROM person WHERE id=7 ", CommonDatabase.GetDeleteSql(view, "person", "id"));
        }
    }
}
