/*
 * Fills and reads ASP.NET list controls. The loaders clear the control, optionally add a blank
 * first item, query through CommonDatabase, and add one item per row. Lookup items come either
 * from the SYS_BaseInfoItem catalogue or from any table's value and text columns. The read helpers
 * join item values into comma-separated strings. The bind helpers split such strings to mark items
 * selected, so a string from one read can be bound back to another control.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;

using System.Data;
using System.Data.SqlClient;

namespace Microsoft.ZJVNET.CommonFunction.CommonUtil
{
    /// <summary>
    /// Holds only static helpers over WebControls.
    /// </summary>
    public sealed class CommonUI
    {
        //加载基础数据类别相应的基础信息
        public static void LoadListControlFromBaseInfo(System.Web.UI.WebControls.ListControl lc, string tableName, string fieldName, bool allowNull)
        {
            // Clearing first means repeated calls replace the items rather than append to them.
            lc.Items.Clear();
            // The blank item has empty text and value, so a "no choice" selection reads back as
            // "".
            if (allowNull)
                lc.Items.Add(new ListItem("", ""));
            using (CommonDatabase dbComm = new CommonDatabase())
            {
                // The subquery maps a table and field pair to its base-info type codes, and every
                // item under those codes is loaded.
                string strSql = "SELECT * FROM SYS_BaseInfoItem  WHERE TypeCode in  (SELECT TypeCode FROM SYS_FieldBaseInfo WHERE TableName=@TableName AND FieldName=@fieldName)";
                SqlParameter tablePara = new SqlParameter("@TableName", System.Data.SqlDbType.VarChar);
                tablePara.Value = tableName;
                SqlParameter fieldPara = new SqlParameter("@FieldName", System.Data.SqlDbType.VarChar);
                fieldPara.Value = fieldName;

                DataSet ds = new DataSet();
                // The DataSet table is named SYS_BaseInfoItem here, and the loop below reads it by
                // that same name.
                dbComm.LoadDataSet(ds, strSql, "SYS_BaseInfoItem", tablePara, fieldPara);

                //将数据表读入到控件
                ListItem li;
                foreach (DataRow dr in ds.Tables["SYS_BaseInfoItem"].Rows)
                {
                    // ItemName is shown to the user and ItemCode becomes the submitted value.
                    li = new ListItem(dr["ItemName"].ToString(), dr["ItemCode"].ToString());
                    lc.Items.Add(li);
                }
            }
        }

        //通过主键值，与显示字段来加载List控件的内容

        public static void LoadListControlFromTable(System.Web.UI.WebControls.ListControl lc, string tableName, string valueFieldName, string textFieldName, string filter, bool allowNull)
        {
            lc.Items.Clear();

            DataSet ds = null;

            //得到要加载的数据
            using (CommonDatabase dbComm = new CommonDatabase())
            {
                string strSql = "";
                // Only an empty string omits the WHERE clause; any other filter text is placed
                // after WHERE exactly as given.
                if (filter == "")
                    strSql = string.Format("SELECT {0},{1} FROM {2}", valueFieldName, textFieldName, tableName);
                else
                    strSql = string.Format("SELECT {0},{1} FROM {2} WHERE {3}", valueFieldName, textFieldName, tableName, filter);
                // Only the first table of the returned DataSet is read below.
                ds = dbComm.OpenSQL(strSql);
            }

            // The blank item is added after the query but before any row, so it still ends up
            // first.
            if (allowNull)
            {
                ListItem lItem = new ListItem("", "");
                lc.Items.Add(lItem);
            }

            //将数据表读入到控件
            ListItem li;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Columns are read by the same names that were put in the SELECT, so the names
                // must match the result columns.
                li = new ListItem(dr[textFieldName].ToString(), dr[valueFieldName].ToString());
                lc.Items.Add(li);
            }
        }

        //加载List控件的内容，按值或名称排序
        public static void LoadListControlFromTable(System.Web.UI.WebControls.ListControl lc, string tableName, string valueFieldName, string textFieldName, string filter, bool allowNull, bool orderbyvalue)
        {
            lc.Items.Clear();

            DataSet ds = null;

            //得到要加载的数据
            using (CommonDatabase dbComm = new CommonDatabase())
            {
                string strSql = "";
                if (filter == "")
                    strSql = string.Format("SELECT {0},{1} FROM {2}", valueFieldName, textFieldName, tableName);
                else
                    strSql = string.Format("SELECT {0},{1} FROM {2} WHERE {3}", valueFieldName, textFieldName, tableName, filter);

                // Sorting happens in SQL, so the control shows rows in ORDER BY value or text
                // order.
                if (orderbyvalue)
                    strSql += string.Format(" ORDER BY {0}", valueFieldName);
                else
                    strSql += string.Format(" ORDER BY {0}", textFieldName);
                ds = dbComm.OpenSQL(strSql);
            }


            if (allowNull)
            {
                ListItem lItem = new ListItem("", "");
                lc.Items.Add(lItem);
            }

            //将数据表读入到控件
            ListItem li;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                li = new ListItem(dr[textFieldName].ToString(), dr[valueFieldName].ToString());
                lc.Items.Add(li);
            }
        }


        //得到列表框中选择项目的共数目....多选框
        public static int GetListControlSelectdCount(System.Web.UI.WebControls.ListControl lc)
        {
            int totalSelected = 0;
            foreach (ListItem li in lc.Items)
            {
                // Counts every selected item, which matters for multi-select controls; a
                // single-select control yields 0 or 1.
                if (li.Selected)
                    totalSelected++;
            }
            return totalSelected;
        }

        //得到列表框中所有的值
        public static string GetListControlValues(System.Web.UI.WebControls.ListControl lc)
        {
            string result = "";
            foreach (ListItem li in lc.Items)
            {
                // Every item is included whether selected or not.
                result += li.Value + ",";
            }
            // Drops the trailing comma: items "a","b" build "a,b," and return "a,b"; an empty list
            // returns "".
            if (result.Length > 0)
                result = result.Substring(0, result.Length - 1);
            return result;
        }

        //得到列表框中选择的值
        public static string GetListControlSelectedValues(System.Web.UI.WebControls.ListControl lc)
        {
            string result = "";
            foreach (ListItem li in lc.Items)
            {
                // Same joining as the method above, limited to selected items.
                if (li.Selected)
                    result += li.Value + ",";
            }
            if (result.Length > 0)
                result = result.Substring(0, result.Length - 1);
            return result;
        }

        //判断字符串是不是包含在字符串数组中
        public static bool IsStringInArray(string str, params string[] strArray)
        {
            foreach (string item in strArray)
            {
                // Uses string ==, so the match is exact and case-sensitive.
                if (item == str)
                    return true;
            }
            return false;
        }

        public static int IndexOfStringArray(string str, params string[] strArray)
        {
            for (int i = 0; i < strArray.Length; i++)
            {
                if (strArray[i] == str)
                    return i;
            }
            // -1 means no element equals str.
            return -1;
        }

        //设置和读取复选框列表
        public static void BindCheckBoxList(CheckBoxList cbl, string cblValue)
        {
            // Splitting "1,3" gives {"1","3"}, and items with those values get selected.
            string[] selectedValueArray = cblValue.Split(new char[] { ',' });

            foreach (ListItem li in cbl.Items)
            {
                // Only ever sets Selected to true; items already selected stay selected even when
                // absent from the string.
                if (IsStringInArray(li.Value, selectedValueArray))
                    li.Selected = true;
            }
        }

        public static string ReadCheckBoxList(CheckBoxList cbl)
        {
            string result = "";
            foreach (ListItem li in cbl.Items)
            {
                if (li.Selected)
                {
                    // Builds the comma-joined string that BindCheckBoxList accepts.
                    result = result + li.Value + ",";
                }
            }
            if (result.Length > 0)
                result = result.Substring(0, result.Length - 1);
            return result;
        }




        //设置和读取单选控件的选择选项
        public static void BindRadioButtonList(System.Web.UI.WebControls.RadioButtonList rbl, string rblValue)
        {
            string[] selectedValueArray = rblValue.Split(new char[] { ',' });

            foreach (ListItem li in rbl.Items)
            {
                // Every item whose value appears in the string gets Selected set; a radio list
                // normally expects one.
                if (IsStringInArray(li.Value, selectedValueArray))
                    li.Selected = true;
            }
        }

        public static string ReadRadioButtonList(System.Web.UI.WebControls.RadioButtonList rbl)
        {
            string result = "";
            foreach (ListItem li in rbl.Items)
            {
                if (li.Selected)
                {
                    // With a single selection the result is that value alone, since the trailing
                    // comma is removed below.
                    result = result + li.Value + ",";
                }
            }
            if (result.Length > 0)
                result = result.Substring(0, result.Length - 1);
            return result;
        }

        //获取DataGrid中相应的DataGridColumn信息
        public static DataGridColumn GetDataGridColumn(DataGrid aGrid, string columnName)
        {
            DataGridColumn dColumn = null;
            foreach (DataGridColumn dgc in aGrid.Columns)
            {
                // Only BoundColumns have a DataField to compare, so template and button columns
                // are never returned.
                if (dgc is BoundColumn && ((BoundColumn)dgc).DataField == columnName)
                {
                    dColumn = dgc;
                    break;
                }
            }
            // Null when no bound column uses columnName.
            return dColumn;
        }
    }
}
