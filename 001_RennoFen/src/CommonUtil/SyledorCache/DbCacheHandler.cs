/*
 * Loads lookup data from the search server into an application-wide cache and returns it as
 * DataTables or Hashtables. GetDbCache fills a missing entry on demand: the public
 * LoadDbToCache(cachename) finds the item with that Key in a per-language XML config file. It
 * passes that item's SqlCommand and Type to the private overload, which runs the query, converts
 * the record set with RsChangeToTable or RsChangeToHash and adds the result. Other overloads add a
 * Hashtable directly, or one built from two DataTable columns. Every entry goes through the one
 * static syshandler.
 */
using System;
using System.Data;
using System.Collections;
using System.IO;
using System.Xml;
using System.Configuration;
using System.Web;
using TPI;

namespace CommonUtil.SyledorCache
{
    /// <summary>
    /// 用于读取数据库缓存页面
    /// </summary>
    public class DbCacheHandler
    {

        /// <summary>
        /// A single instance for the whole AppDomain, so every request reads and fills the same
        /// entries.
        /// </summary>
        private static SysCacheHandler syshandler = new SysCacheHandler();

        /// <summary>
        /// 通过加载数据库
        /// </summary>
        /// <param name="cachename">缓存的名称</param>
        /// <returns></returns>
        public static bool LoadDbToCache(string cachename)
        {

            string DbCachePath;
            try
            {
                // An empty or missing Language setting falls back to "gb". Any failure while
                // mapping the path, for instance when there is no current request, returns false.
                string lanStr =  ConfigurationSettings.AppSettings["Language"];
                DbCachePath = HttpContext.Current.Server.MapPath("/grid2008/Config/" + (string.IsNullOrEmpty(lanStr) ? "gb" : lanStr) + "/Digital/SysDBCatchConfig.xml");
            }
            catch (Exception)
            {
                return false;
            }

            //加载缓存配置文件
            string path = "Root/DataItem";
            if (File.Exists(DbCachePath) == false)
                return false;
            XmlNodeList list = CommonUtil.XmlAdapter.GetRootList(DbCachePath, path);
            if (list == null)
                return false;

            string key = string.Empty;
            string type = string.Empty;
            
            // Only the first item whose Key equals cachename is used, and the loop stops at once
            // if that key is already cached. After the file has been read, the method returns true
            // whether or not an item matched or its query succeeded.
            for (int i = 0; i < list.Count; i++)
            {//写入数据
                key = CommonUtil.XmlAdapter.ReadItem(list[i], "Key");
                if (key != cachename) continue;
                type = CommonUtil.XmlAdapter.ReadItem(list[i], "Type");//type
                if (syshandler.IsContains(key)) break;
                LoadDbToCache(key, CommonUtil.XmlAdapter.ReadItem(list[i], "SqlCommand"), type);
                break;
            }
            return true;
        }

        /// <summary>
        /// 通过指定字段的DataTable的结果集
        /// </summary>
        /// <param name="cachename">缓存的名字</param>
        /// <param name="dt">打开的DataTable对象名</param>
        /// <param name="keyfield">键的字段</param>
        /// <param name="valuefield">值的字段</param>
        /// <returns></returns>
        public static bool LoadDbToCache(string cachename,DataTable dt,string keyfield,string valuefield)
        {
            // RsChangeToHash turns the two named columns into key/value pairs. A null dt gives a
            // null Hashtable to Add.
            return syshandler.Add(cachename, RsChangeToHash(dt, keyfield, valuefield));
        }
        /// <summary>
        /// 得到已经缓存的数据集
        /// </summary>
        /// <param name="cachename">缓存名称</param>
        /// <returns></returns>
        public static DataTable GetDbCache(string cachename)
        {
            if (!syshandler.IsContains(cachename))
            {
                // A failed or unmatched load is not reported here. The lookup below then reads
                // whatever syshandler holds.
                LoadDbToCache(cachename);
            }
            return syshandler.GetDataTableCatch(cachename);
        }
        /// <summary>
        /// 得到已经缓存的哈希表
        /// </summary>
        /// <param name="cachename">缓存名称</param>
        /// <returns></returns>
        public static Hashtable GetHashCache(string cachename)
        {
            // Unlike GetDbCache, nothing is loaded on a miss. The entry must already have been
            // added by one of the LoadDbToCache overloads.
            return syshandler.GetHashCatch(cachename);
        }
        /// <summary>
        /// 通过执行SQL语句来加载静态数据
        /// </summary>       
        /// <returns></returns>
        private static bool LoadDbToCache(string cachename,string sql,string type)
        {
            bool isSuccess = false;
            // An existing entry returns true without running a query. A Type other than "Table" or
            // "Hash" still runs the query but adds nothing and returns false. The record set is
            // closed whenever the query returned one.
            if (!syshandler.IsContains(cachename))
            {
                //设置rs为缓存结果集
                Search search = new Search();
                TPI.RecordSet rs = null;
                search.SqlSearch(sql, ref rs, false);
                if (rs == null)
                {
                    return false;
                }
                if (type == "Table")
                {
                    isSuccess = syshandler.Add(cachename, RsChangeToTable(rs));
                }
                else if (type == "Hash")
                {
                    isSuccess = syshandler.Add(cachename, RsChangeToHash(rs));
                }
                rs.Close();
                rs = null;
                return isSuccess;
            }
            return true;

        }
        /// <summary>
        /// 用于加载缓存表（不保留字段类型）
        /// </summary>
        /// <param name="cachename">缓存的名称</param>
        /// <param name="ht">缓存以"键:值"的格式存储在hashtable中</param>
        /// <returns></returns>
        public static bool LoadDbToCache(string cachename, Hashtable ht)
        {
            return syshandler.Add(cachename, ht);
        }
        /// <summary>
        /// 把一个结果集的指定两列转换成hashtable
        /// </summary>
        /// <param name="dt">记录集</param>
        /// <param name="keyfield">字段的名</param>
        /// <param name="valuefield">值的名称</param>
        /// <returns></returns>
        private static Hashtable RsChangeToHash(DataTable dt,string keyfield,string valuefield)
        {
            if (dt == null)
            {
                return null;
            }
            Hashtable ht = new Hashtable();
            string value = string.Empty;
            string key = string.Empty;
            // Keys and values are the string forms of the two columns. When a key repeats, the
            // first row wins: rows (A,1) and (A,2) give A -> 1.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                value = dt.Rows[i][valuefield].ToString();
                key = dt.Rows[i][keyfield].ToString();
                if (!ht.Contains(key))
                {
                    ht.Add(key, value);
                }
            }
            return ht;
        }
        /// <summary>
        /// 把一个结果集的前两列转换成hashtable，键值为前两列
        /// </summary>
        /// <param name="rs">记录集</param>
        /// <returns></returns>
        private static Hashtable RsChangeToHash(TPI.RecordSet rs)
        {
            if (rs == null)
            {
                return null;
            }

            Hashtable ht = new Hashtable();
            string value = string.Empty;
            string key = string.Empty;
            // Reads GetCount rows starting from the first, with column 0 as key and column 1 as
            // value. The first occurrence of a key is kept.
            int num = rs.GetCount();
            rs.MoveFirst();
            for (int i = 0; i < num; i++)
            {

                key = rs.GetValue(0);
                value = rs.GetValue(1);
                if (!ht.Contains(key))
                {
                    ht.Add(key, value);
                }
                rs.MoveNext();
            }
            return ht;
        }
        /// <summary>
        /// 把一个结果集转换成datatable
        /// </summary>
        /// <param name="rs">记录集</param>
        /// <returns></returns>
        private static DataTable RsChangeToTable(TPI.RecordSet rs)
        {
            if (rs == null)
            {
                return null;
            }

            rs.MoveFirst();

            DataTable table = new DataTable();
            DataRow dr = null;

            string value = string.Empty;
            string fieldname = string.Empty;
            int num = rs.GetCount();
            int fieldnum = rs.GetFieldCount();
            TPI.FieldDataType fieldtype;
            for (int i = 0; i < fieldnum; i++)
            {

                fieldname = rs.GetFieldName(i);
                fieldtype = rs.GetFieldDataType(i);
                // Fields typed DATA_INT become int columns and all others string columns. A
                // repeated field name is skipped, which leaves the column count short of fieldnum
                // and makes the whole conversion return null.
                if (!table.Columns.Contains(fieldname))
                {
                    if (fieldtype == FieldDataType.DATA_INT)
                    {
                        table.Columns.Add(fieldname, typeof(int));
                    }
                    else
                    {
                        table.Columns.Add(fieldname);
                    }
                }
            }

            if (fieldnum != table.Columns.Count)
                return null;

            //超过200条记录就不缓存了
            if (num > 200)
            {
                return null;
            }

            for (int i = 0; i < num; i++)
            {

                dr = table.NewRow();
                for (int j = 0; j < fieldnum; j++)
                {
                    fieldtype = rs.GetFieldDataType(j);
                    // Values are fetched by column name. This matches field j because the count
                    // check above rules out any skipped names. A null value leaves the cell as
                    // DBNull.
                    value = rs.GetValue(table.Columns[j].ColumnName);
                    
                    if (value != null)
                    {
                        if (fieldtype == FieldDataType.DATA_INT)
                        {
                            // In int columns, a value that Common.IsInt rejects is stored as 0. An
                            // accepted value is converted unless it is the literal "null", which
                            // leaves DBNull.
                            if (Common.IsInt(value) == false)
                                dr[table.Columns[j].ColumnName] = 0;
                            else if(value!="null")
                                dr[table.Columns[j].ColumnName] = Convert.ToInt32(value);
                        }
                        else
                        {
                            dr[table.Columns[j].ColumnName] = value;
                        }
                    }
                }
                table.Rows.Add(dr);
                rs.MoveNext();
            }
            return table;
        }
    }
}
