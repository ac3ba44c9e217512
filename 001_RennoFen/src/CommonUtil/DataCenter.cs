/*
 * Gives pages one search-server connection per ASP.NET session and keeps per-page query state in
 * that session. The constructor calls BuildConnect, which reuses the connection stored under
 * "TPIGlobals" or makes and stores a new one, and the record-set methods then go through that
 * connection. The getRsBySql overload that takes a page name saves the statement and the record
 * set's query ID under keys built from a prefix, the page name and the session ID. On a later
 * request, getRsByPage and the two-argument getSql find them under those keys. The constructor and
 * the static session helpers read HttpContext.Current.Session, so they need a current request with
 * session state.
 */
using System;
using System.Web;
using TPIManager;
using TPI;

namespace CommonUtil
{
    public class DataCenter
    {
        /// <summary>
        /// Set once by the constructor. When BuildConnect stored or reused the session entry, this
        /// is the same object, so DataCenter instances created in one session share it.
        /// </summary>
        private TPIManager.CTpiGlobals m_ConnItem;

        #region connection
        public DataCenter()
        {

            m_ConnItem = BuildConnect();
        }

        public TPIManager.CTpiGlobals GetConnect()
        {
            return m_ConnItem;
        }

        /// <summary>
        /// Three outcomes. A stored connection that reports IsConnected is returned as is.
        /// Otherwise a new CTpiGlobals is made and ConnectFTSServer is tried. Only a successful
        /// connect records the server's host IP under "LastKbaseServerIp" and replaces the session
        /// entry. When the connect fails, the new unconnected object is returned but not stored, so
        /// any stale stored object stays in the session and the next request tries again.
        /// </summary>
        private TPIManager.CTpiGlobals BuildConnect()
        {
            TPIManager.CTpiGlobals temp = null;
            if ((HttpContext.Current.Session["TPIGlobals"]) != null)
            {
                temp = (TPIManager.CTpiGlobals)HttpContext.Current.Session["TPIGlobals"];
                if (!temp.IsConnected())
                {
                    temp = new TPIManager.CTpiGlobals();
                    if (temp.ConnectFTSServer())
                    {
                        if ((HttpContext.Current.Session != null))
                        {
                            TPI.ServerSysInfo info = temp.TPIConnObj.GetClientConnect().GetServerSystemInfo();
                            HttpContext.Current.Session["LastKbaseServerIp"] = info.HostIP;
                        }
                        HttpContext.Current.Session["TPIGlobals"] = temp;
                    }
                }
            }
            else
            {
                temp = new TPIManager.CTpiGlobals();
                if (temp.ConnectFTSServer())
                {
                    if ((HttpContext.Current.Session != null))
                    {
                        TPI.ServerSysInfo info = temp.TPIConnObj.GetClientConnect().GetServerSystemInfo();
                        HttpContext.Current.Session["LastKbaseServerIp"] = info.HostIP;
                    }
                    HttpContext.Current.Session["TPIGlobals"] = temp;
                }
            }
            return temp;
        }

        #endregion connection

        #region query-session

        /// <summary>
        /// 取得某个页面缓存的dataview的queryid
        /// </summary>
        /// <param name="PageName"> 页名</param>
        /// <returns></returns>
        public static long getQueryID(string PageName, string SessionID)
        {
            //创建关联本页面SESSION

            String querySessionName = "queryid" + PageName + SessionID;
            // The key is "queryid" + page name + session ID, the one setQueryID writes. A missing
            // entry gives -1, which getRsByID treats as no record set; otherwise the stored value
            // is parsed back from its decimal string form.
            Object qryid = HttpContext.Current.Session[querySessionName];

            //根据query存储本SESSION
            if (qryid == null)
            {
                return (-1);
            }
            int m = Convert.ToInt32(qryid.ToString(), 10);

            return m;
        }

        /// <summary>
        /// 取得记录集的qyery id
        /// </summary>
        /// <param name="rs">记录集实例</param>
        /// <returns>返回记录集的querey ID</returns>
        public long GetQueryID(TPI.RecordSet rs)
        {
            // Asks the connection for the ID under which it tracks this record set. getRsBySql
            // saves this ID for a page only when it is zero or more.
            return m_ConnItem.GetRecordSetQueryID(rs);
        }

        /// <summary>
        /// 设置某个页面缓存的dataview的queryid
        /// </summary>
        /// <param name="PageName">页面名称</param>
        /// <param name="queryid">event queryid</param>
        public static void setQueryID(string PageName, string SessionID, long queryid)
        {
            //创建关联本页面SESSION
            String querySessionName = "queryid" + PageName + SessionID;
            //根据query存储本SESSION
            HttpContext.Current.Session[querySessionName] = queryid;
        }

        /// <summary>
        ///  取得某个页面缓存的dataview的搜索条件
        /// </summary>
        /// <param name="PageName">页名</param>
        /// <returns></returns>
        public static string getSql(string PageName, string pageParam, string SessionID)
        {
            // This overload puts pageParam into the key, giving "sql" + page + param + session ID.
            // getRsBySql writes the key without the param part, which only the two-argument
            // overload reads.
            string sqlSessionName = "sql" + PageName + pageParam + SessionID;
            if (HttpContext.Current.Session[sqlSessionName] != null)
            {
                string strSql = HttpContext.Current.Session[sqlSessionName].ToString();
                return strSql;
            }
            return string.Empty;
        }

        /// <summary>
        ///  取得某个页面缓存的dataview的搜索条件
        /// </summary>
        /// <param name="PageName">页名</param>
        /// <returns></returns>
        public static string getSql(string PageName,string SessionID)
        {
            // Reads the key written by the three-argument setSql, which getRsBySql uses. An empty
            // string means nothing was saved for this page and session.
            string sqlSessionName = "sql" + PageName + SessionID;
            if (HttpContext.Current.Session[sqlSessionName] != null)
            {
                string strSql = HttpContext.Current.Session[sqlSessionName].ToString();
                return strSql;
            }
            return "";
        }

        /// <summary>
        /// 设置某个页面缓存的dataview的搜索条件
        /// </summary>
        /// <param name="PageName"> 页面名称</param>
        /// <param name="sValue">搜索条件名</param>
        public static void setSql(string PageName,string pageParam, string SessionID, string sValue)
        {
            string sqlSessionName = "sql" + PageName + pageParam+ SessionID;
            HttpContext.Current.Session[sqlSessionName] = sValue;
        }

        /// <summary>
        /// 设置某个页面缓存的dataview的搜索条件
        /// </summary>
        /// <param name="PageName"> 页面名称</param>
        /// <param name="sValue">搜索条件名</param>
        public static void setSql(string PageName, string SessionID, string sValue)
        {
            string sqlSessionName = "sql" + PageName + SessionID;
            HttpContext.Current.Session[sqlSessionName] = sValue;
        }

        /// <summary>
        /// 设置页面检索条件
        /// </summary>
        /// <param name="PageName">页面名称</param>
        /// <param name="ix">搜索条件</param>
        public void setSearchCondition(string PageName, string SessionID, ISearchCondition ix)
        {
            //创建关联本页面SESSION
            String pageSessionName = "ix" + PageName + SessionID;
            //保存SESSION
            HttpContext.Current.Session[pageSessionName] = ix;

        }

        public ISearchCondition getSearchCondition(string PageName, string SessionID)
        {
            String pageSessionName = "ix" + PageName + SessionID;
            if (HttpContext.Current.Session[pageSessionName] != null)
            {
                // The stored object is returned by reference after a cast. Any other type stored
                // under an "ix" key would throw InvalidCastException here.
                ISearchCondition ix= (ISearchCondition)HttpContext.Current.Session[pageSessionName];
                return ix;
            }
            else
                return null;
        }

        #endregion query-session

        #region recordset
        /// <summary>
        /// 通过页面名取得缓存的记录集
        /// </summary>
        /// <param name="PageName">页名</param>
        /// <returns></returns>
        public TPI.RecordSet getRsByPage(string PageName,string SessionID)
        {
            // A page with no saved query ID gets -1 from getQueryID, and getRsByID turns that into
            // null.
            long m = getQueryID(PageName,SessionID);
            return getRsByID(m);
        }


        /// <summary>
        /// 通过记录集ID返回记录集
        /// </summary>
        /// <param name="queryid">填充到记录集的querey ID</param>
        /// <returns>返回记录集</returns>
        public TPI.RecordSet getRsByID(long queryid)
        {
            // Negative IDs are the "nothing saved" marker, so they are answered without asking the
            // connection.
            if (queryid < 0)
            {
                return null;
            }
            return (m_ConnItem.GetRecordSetFromQueryID(queryid));
        }

        /// <summary>
        /// 检索一个记录集，带bAddRs参数，不检索SQL记录库
        /// </summary>
        /// <param name="sql">要检索的SQL语句</param>
        /// <returns></returns>
        public TPI.RecordSet getRsBySql(string sql, bool bAddRs)
        {
            // bAddRs chooses AddRecordSet over OpenRecordSet on the connection. Either way the
            // statement is trimmed first, so sql must not be null.
            TPI.RecordSet rs = null;
            if (bAddRs)
            {
                rs = m_ConnItem.AddRecordSet(sql.Trim());
            }
            else
            {
                rs = m_ConnItem.OpenRecordSet(sql.Trim());
            }
            return rs;
        }


        public TPI.RecordSet getRsBySql(string sql, bool bAddRs, string PageName, string SessionID)
        {
            TPI.RecordSet temp = getRsBySql(sql, bAddRs);
            if (temp == null)
            {
                return temp;
            }
            // A null record set returned above leaves the session untouched. The statement,
            // untrimmed, and the query ID are saved together only when the ID is zero or more,
            // under the keys that getRsByPage and the two-argument getSql read back.
            long m = m_ConnItem.GetRecordSetQueryID(temp);

            if (m >= 0)
            {

                setSql(PageName,  SessionID,sql);
                setQueryID(PageName, SessionID, m);

            }
            return temp;
        }
        #endregion recordset

        #region error info

        public string getLastError()
        {
            TPI.Client node = m_ConnItem.GetClient();
            // The result is the numeric error code of the connection's client object in string
            // form, not a message text.
            return node.LastErrorCode.ToString();
        }
        #endregion error info

    }
}
