/*
 * Keeps one lazily created DataUtil that owns a shared DataSet and a dictionary of small
 * text/value lookup tables. SetDataSet fills both: it adds the language map and default item
 * tables from the Language and CommonData singletons to the DataSet, loads CommonData.xml through
 * Util, and builds one lookup table per named XML element. The remaining helpers let forms add
 * columns, refill tables in place and register relations in the same DataSet, each skipping work
 * that is already done.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.Xml;
using RennoFen.GMTool.BaseData;


namespace RennoFen.GMTool.CommonUtil
{
    public class DataUtil
    {
        private static DataUtil instance;
        public static DataUtil Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DataUtil();
                }
                return instance;
            }
        }
        
        /// <summary>
        /// Keyed by the same string as each table's TableName. It is filled by SetDataSet, which
        /// can run only once because Dictionary.Add and DataSet.Tables.Add both throw on a second
        /// add of the same key or table.
        /// </summary>
        public Dictionary<string, DataTable> CommonDatas = new Dictionary<string, DataTable>();
        private DataSet dsMain;
        private XmlNode commonData;

        public DataSet DsMain
        {
            get
            {
                if (dsMain == null)
                    dsMain = new DataSet();
                return dsMain;
            }
        }

        public void SetDataSet()
        {
            Language.Instance.DtMapLang.TableName = "MAP_LANGUAGE";
            DsMain.Tables.Add(Language.Instance.DtMapLang);
            // The dsMain field is not null here because the DsMain getter on the line above
            // created it.
            dsMain.Tables.Add(RennoFen.GMTool.BaseData.CommonData.Instance.DtDefaultItemInfo);

            // LoadXml returns the document's second top-level node, which is the root element when
            // the file starts with an XML declaration.
            commonData = Util.Instance.LoadXml(@"CommonData.xml");
            setCommonDatas();

        }
        private void setCommonDatas()
        {
            // FindChildNode returns null when the element is missing, so .ChildNodes would throw a
            // NullReferenceException and stop building every later table.
            CommonDatas.Add("COMMON_TIMETYPE", setCommonDataTable("COMMON_TIMETYPE", Util.Instance.FindChildNode(commonData, "TimeType").ChildNodes, typeof(string), typeof(byte)));
            CommonDatas.Add("COMMON_OXQUIZSTATUS", setCommonDataTable("COMMON_OXQUIZSTATUS", Util.Instance.FindChildNode(commonData, "OXQuizStatus").ChildNodes, typeof(string), typeof(byte)));
            CommonDatas.Add("COMMON_OXQUIZANSWER", setCommonDataTable("COMMON_OXQUIZANSWER", Util.Instance.FindChildNode(commonData, "OXQuizAnswer").ChildNodes, typeof(string), typeof(byte)));
            CommonDatas.Add("COMMON_USED", setCommonDataTable("COMMON_USED", Util.Instance.FindChildNode(commonData, "Used").ChildNodes, typeof(string), typeof(byte)));

            CommonDatas.Add("BATTLESQUARE_MODE", setCommonDataTable("BATTLESQUARE_MODE", Util.Instance.FindChildNode(commonData, "BattleSquareMode").ChildNodes, typeof(string), typeof(byte)));

            CommonDatas.Add("CASHITEM_TIMETYPE", setCommonDataTable("CASHITEM_TIMETYPE", Util.Instance.FindChildNode(commonData, "CashItemTimeType").ChildNodes, typeof(string), typeof(byte)));
            CommonDatas.Add("CASHITEM_STATUS", setCommonDataTable("CASHITEM_STATUS", Util.Instance.FindChildNode(commonData, "CashItemStatus").ChildNodes, typeof(string), typeof(byte)));
            CommonDatas.Add("CASHITEM_SALETYPE", setCommonDataTable("CASHITEM_SALETYPE", Util.Instance.FindChildNode(commonData, "CashItemSaleType").ChildNodes, typeof(string), typeof(byte)));

        }

        /// <summary>
        /// Every child node must carry "text" and "value" attributes. The value string is converted
        /// to the column type when assigned; for a byte column "3" becomes 3, while "abc" or "300"
        /// throws.
        /// </summary>
        private DataTable setCommonDataTable(string tableName, XmlNodeList list, Type textType, Type valueType)
        {
            DataTable dt = new DataTable(tableName);
            addColumn(dt, "text", textType);
            addColumn(dt, "value", valueType);

            foreach (XmlNode node in list)
            {
                DataRow row = dt.NewRow();
                row["text"] = node.Attributes["text"].Value;
                row["value"] = node.Attributes["value"].Value;
                dt.Rows.Add(row);
            }


            return dt;
        }

        /// <summary>
        /// Does nothing if a column with that name already exists, even when its type differs.
        /// </summary>
        public void addColumn(DataTable dt, string columnName, Type columnType)
        {
            if (!dt.Columns.Contains(columnName))
            {
                dt.Columns.Add(columnName, columnType);
            }
        }

        /// <summary>
        /// The Expression makes the column computed from other columns. It is set only when the
        /// column is new, so an existing column keeps its old expression.
        /// </summary>
        public void addColumn(DataTable dt, string columnName, Type columnType, string Expression)
        {
            if (!dt.Columns.Contains(columnName))
            {
                dt.Columns.Add(columnName, columnType);
                dt.Columns[columnName].Expression = Expression;
            }
        }

        /// <summary>
        /// When dt is null, the ref parameter receives a copy of bdt's schema and rows under the
        /// new name. Otherwise the same object is cleared and reloaded from bdt, so existing
        /// bindings to dt keep working and see the new rows.
        /// </summary>
        public void DataTableBind(ref DataTable dt, DataTable bdt, string tableName)
        {
            if (dt == null)
            {
                dt = bdt.Copy();
                dt.TableName = tableName;
            }
            else
            {
                dt.Clear();
                dt.Load(bdt.CreateDataReader());
            }
        }
        /// <summary>
        /// Tables are matched by name and relations by RelationName, so repeated calls are
        /// harmless. Passing false for createConstraints means no unique or foreign-key constraints
        /// are created. Both columns must belong to tables in DsMain.
        /// </summary>
        public void AddDSMainRelation(string RelationName, DataTable dt, DataColumn parentColumn, DataColumn childColumn)
        {

            if (!DsMain.Tables.Contains(dt.TableName))
            {
                DsMain.Tables.Add(dt);
            }

            if (!DsMain.Relations.Contains(RelationName))
            {
                DsMain.Relations.Add(new DataRelation(RelationName, parentColumn, childColumn, false));
            }
        }
    }
}
