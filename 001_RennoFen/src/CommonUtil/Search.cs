/*
 * Runs SQL text through a DataCenter instance and hands back TPI record sets. Two SqlSearch
 * overloads report success as a bool and can log each query with its start and end times and the
 * error text. The other two return "" on success or an error message, including a fixed message
 * for blank SQL. QueryFileDetail and QueryFileCount build their SQL from an ISearchCondition and
 * use the bool form without logging. Every overload sets the record set to null for blank SQL.
 */
using System;
using System.Text;
using TPI;
using System.Web;
using System.IO;


namespace CommonUtil
{
    /// <summary>
    /// 检索类（系统的统一接口类）
    ///	与数据库的接口，提供用户查询所有知识库中的数据。通过该类查询对象可以方便的
    ///	查询数据，有效地隔离下层与数据库的接口，保证在数据库变动的情况下查询条件
    ///	与查询方法的接口不变性，从而尽可能地减少对应用层的影响。
    /// </summary>
    /// <remarks>
    ///	检索的实现采用数据库查询和全文检索两种技术，通过一个带参数的SQL语句实现检索
    ///	的封装，屏蔽不同底层数据库的差别。
    /// </remarks>
    public class Search
    {
        /// <summary>
        /// Each Search owns its own DataCenter, and the error texts and table names it reports are
        /// read from this same instance.
        /// </summary>
        private DataCenter ds = new DataCenter();

        #region 构造函数
        /// <summary>
        /// constructor
        /// </summary>
        public Search()
        {
        }
        #endregion

        /// <summary>
        /// 点击单库取数据库记录
        /// </summary>
        /// <param name="ix"></param>
        /// <param name="iCount"></param>
        /// <param name="rs"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool QueryFileDetail(ISearchCondition ix, int iCount, ref TPI.RecordSet rs)
        {
            // The condition object produces the SQL for the given iCount. The result is true only
            // when a record set came back.
            string sSql = ix.GetCondition(iCount);

            return this.SqlSearch(sSql, ref rs, false, false);
        }
        /// <summary>
        /// 获取文献总记录数
        /// </summary>
        /// <param name="ix"></param>
        /// <returns></returns>
        public int QueryFileCount(ISearchCondition ix)
        {
            // Asks for the condition with 0, then counts the returned rows and closes the record
            // set. A failed query counts as 0.
            string sSql = ix.GetCondition(0);

            TPI.RecordSet rs = null;
            int rscount = 0;
            this.SqlSearch(sSql, ref rs, false, false);
            if (rs != null)
            {
                rscount = rs.GetCount();

                rs.Close();
            }
          

            return rscount;
        }

        /// <summary>
        /// 执行SQL命令
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="recordSet">返回值，查询出的结果集，如果无记录则返回null</param>
        /// <param name="bAddRs">是否保留recordSet集合</param>
        /// <returns>boolean 成功为true，失败为false</returns>
        public bool SqlSearch(string sql, ref TPI.RecordSet recordSet, bool bAddRs, bool bLog)
        {
            // Blank or whitespace-only SQL fails at once with a null record set, before DataCenter
            // is called.
            if (sql == null || sql.Trim().Length == 0)
            {
                recordSet = null;
                return false;
            }
            string StratTime;
            // The start time is taken before the query so that the log line brackets its run, as
            // in "start-->end  select ... (success)". Both times use the current culture's default
            // format.
            StratTime = System.DateTime.Now.ToString();
            recordSet = ds.getRsBySql(sql, bAddRs);
            if (bLog)
            {
                Log(StratTime + "-->" + System.DateTime.Now.ToString() + "  " + sql + "(" + (null == recordSet ? ds.getLastError() : "success") + ")\r\n");
            }
            if (null == recordSet)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 执行SQL命令
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="recordSet">返回值，查询出的结果集，如果无记录则返回null</param>
        /// <param name="bAddRs">是否保留recordSet集合</param>
        /// <returns>boolean 成功为true，失败为false</returns>
        public bool SqlSearch(string sql, ref TPI.RecordSet recordSet, bool bAddRs, bool bLog, string PageName, string SessionID)
        {
            if (sql == null || sql.Trim().Length == 0)
            {
                recordSet = null;
                return false;
            }
            string StratTime;
            StratTime = System.DateTime.Now.ToString();
            // Works like the four-argument form, except that PageName and SessionID are passed to
            // DataCenter along with the query.
            recordSet = ds.getRsBySql(sql, bAddRs, PageName, SessionID);
            if (bLog)
            {
                Log(StratTime + "-->" + System.DateTime.Now.ToString() + "  " + sql + "(" + (null == recordSet ? ds.getLastError() : "success") + ")\r\n");
            }
            if (null == recordSet)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 执行SQL命令
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="recordSet">返回值，查询出的结果集，如果无记录则返回null</param>
        /// <param name="bAddRs">是否保留recordSet集合</param>
        /// <returns>总的错误消息</returns>
        public string SqlSearch(string sql, ref TPI.RecordSet recordSet, bool bAddRs)
        {
          
            // Returns a message rather than a bool. It gives a fixed notice for blank SQL, the
            // DataCenter error text when no record set comes back, and "" on success, so callers
            // test the length of the result.
            if (sql == null || sql.Trim().Length == 0)
            {
                recordSet = null;
                return "未传入检索条件！";
            }

            recordSet = ds.getRsBySql(sql, bAddRs);
      
            if (null == recordSet)
            {
                return ds.getLastError();
            }
            return "";
        }

        /// <summary>
        /// 执行SQL命令
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="recordSet">返回值，查询出的结果集，如果无记录则返回null</param>
        /// <param name="bAddRs">是否保留recordSet集合</param>
        /// <returns>总的错误消息</returns>
        public string SqlSearch(string sql, ref TPI.RecordSet recordSet, bool bAddRs, string PageName, string SessionID)
        {
           
            if (sql == null || sql.Trim().Length == 0)
            {
                recordSet = null;
                return "未传入检索条件！";
            }
            string StratTime;
            StratTime = System.DateTime.Now.ToString();
            // Passes PageName and SessionID along with the query. Unlike the bool overloads, this
            // form never writes to the log.
            recordSet = ds.getRsBySql(sql, bAddRs, PageName, SessionID);
            if (null == recordSet)
            {
                return ds.getLastError();
            }
            return "";
        }

        /// <summary>
        /// 获取表名
        /// </summary>
        /// <param name="rs"></param>
        /// <returns>表名</returns>
        public string GetTableName(TPI.RecordSet rs)
        {
            // A null record set gives an empty name without calling the client.
            if (null == rs)
            {
                return "";
            }
            return ds.GetConnect().GetClient().GetRecordTableName(rs);
        }

        /// <summary>
        /// The lock is static, so all Search instances take turns appending to the same daily file.
        /// </summary>
        private static readonly object logLock = new object();

        private void Log(string strMsg)
        {
            // One log file per day under /log/, appended in the system default encoding; requests
            // take turns at the file.
            lock (logLock)
            {
                // The writer is opened and closed for every message, so nothing stays buffered
                // between calls. MapPath needs a live HttpContext.
                StreamWriter sw = new StreamWriter(HttpContext.Current.Server.MapPath("/log/") + "\\SearchControl_" + System.DateTime.Now.ToString("yyyyMMdd") + ".txt", true, System.Text.Encoding.Default);
                sw.WriteLine(strMsg);
                sw.Close();
            }
        }

    }
}
