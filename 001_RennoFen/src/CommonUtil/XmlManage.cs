/*
 * Loads three configuration tables from the search server into XML and answers XPath lookups on
 * them. returnNode runs a statement and writes each record as an element named after the table,
 * with one child element per field; LoadCatalog, LoadDbInfo and LoadDbParam call it with fixed
 * statements. GetCatalog, GetDbInfo and both GetDbParam overloads load their node once and keep it
 * in the application cache under "Catalog", "DbInfo" or "DbParam". They then select records by the
 * values of their child elements, quoting each value with XPathLiteral. The two GetDbParam
 * overloads share one cache entry.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections;
using System.Web;
using TPIManager;
using TPI;

namespace CommonUtil
{
    /// <summary>
    /// 用于操作xml文件
    /// </summary>
    public class XmlManage
    {
        /// <summary>
        /// Assigned only inside returnNode, from the session connection that a new DataCenter
        /// provides.
        /// </summary>
        private TPIManager.CTpiGlobals m_ConnItem;

        public XmlManage()
        {
        }
        StringBuilder sb = new StringBuilder();
        StringBuilder sb_zy = new StringBuilder();

        private RecordSet rsthreexmlwrite;
        int count;

        ArrayList al = new ArrayList();

        /// <summary>
        /// 通过查库得到记录集
        /// </summary>
        /// <param name="strsql"></param>
        /// <returns></returns>
        private RecordSet GetRS(string strsql, string strparam)
        {
            string sql = strsql + strparam;
            RecordSet rs = m_ConnItem.OpenRecordSet(sql);
            return rs;
        }

        private RecordSet GetRS(string strsql)
        {

            RecordSet rs = m_ConnItem.OpenRecordSet(strsql);
            return rs;

        }
        /// <summary>
        /// 取出指定Attributes值的节点
        /// </summary>
        /// <param name="attr">Attributes值</param>
        /// <param name="list">Nodelist</param>
        /// <returns>XmlNode</returns>
        public XmlNode GetNodeByAttr(string attr, XmlNodeList list)
        {
            // Returns the first node whose name attribute equals attr, or null if none does. Every
            // node checked before the match must carry a name attribute, or reading Value throws.
            foreach (XmlNode xml in list)
            {
                if (xml.Attributes["name"].Value == attr)
                {
                    return xml;
                }
            }
            return null;
        }
        /// <summary>
        /// 取出dbcatalog信息
        /// </summary>
        /// <param name="dbCatalog">dbcatalog值</param>
        /// <returns></returns>
        public XmlNodeList GetCatalog(string dbCatalog)
        {
            XmlNodeList xl = null;
            XmlNode xn = null;
            // A failed load returns null and is not cached, so the next call queries again.
            // Cache.Insert is given no expiry, so the node is reused until the cache drops it.
            if (HttpContext.Current.Cache["Catalog"] == null)
            {
                xn = LoadCatalog();
                if (xn == null)
                {
                    return null;
                }
                HttpContext.Current.Cache.Insert("Catalog", xn);
            }
            else
            {
                xn = (XmlNode)HttpContext.Current.Cache["Catalog"];
            }
            string path = "";
            // An empty dbCatalog selects every DBCATALOG record. A null dbCatalog does not equal
            // "", so it filters on an empty value, because XPathLiteral turns null into ''.
            if (dbCatalog == "")
            {
                path = "//DBCATALOG";
            }
            else
            {
                path = "//DBCATALOG[分类名称=" + XPathLiteral(dbCatalog) + "]";
            }
            xl = xn.SelectNodes(path);
            return xl;
        }
        /// <summary>
        /// 取出dbinfo中数据库的相关信息
        /// </summary>
        /// <param name="dbCatalog">数据库分类名称</param>
        /// <param name="dbcode">数据库代码</param>
        /// <returns></returns>
        public XmlNodeList GetDbInfo(string dbCatalog, string dbcode)
        {
            XmlNodeList xl = null;
            XmlNode xn = null;
            if (HttpContext.Current.Cache["DbInfo"] == null)
            {
                xn = LoadDbInfo();
                if (xn == null)
                {
                    return null;
                }
                HttpContext.Current.Cache.Insert("DbInfo", xn);
            }
            else
            {
                xn = (XmlNode)HttpContext.Current.Cache["DbInfo"];
            }
            string path = "";
            // There are four cases: no filter, both filters, only the code, or only the category
            // name. An empty string means no filter for that argument.
            if (dbCatalog == "" && dbcode == "")
            {
                path = "//DBINFO";
            }
            else if (dbCatalog != "" && dbcode != "")
            {
                path = "//DBINFO[数据库分类名称=" + XPathLiteral(dbCatalog) + " and 代码=" + XPathLiteral(dbcode) + "]";
            }
            else if (dbCatalog == "")
            {
                path = "//DBINFO[代码=" + XPathLiteral(dbcode) + "]";
            }
            else
            {
                path = "//DBINFO[数据库分类名称=" + XPathLiteral(dbCatalog) + "]";
            }
            xl = xn.SelectNodes(path);
            return xl;
        }
        /// <summary>
        /// 取出dbparam中数据库的相关信息
        /// </summary>
        /// <param name="srccode">来源代码</param>
        /// <returns>XmlNodeList</returns>
        public XmlNodeList GetDbParam(string srccode)
        {
            XmlNodeList xl = null;
            XmlNode xn = null;
            if (HttpContext.Current.Cache["DbParam"] == null)
            {
                xn = LoadDbParam();
                if (xn == null)
                {
                    return null;
                }
                HttpContext.Current.Cache.Insert("DbParam", xn);
            }
            else
            {
                xn = (XmlNode)HttpContext.Current.Cache["DbParam"];
            }
            string path = "";
            if (srccode == "")
            {
                path = "//DBPARAM";
            }
            else
            {
                path = "//DBPARAM[来源代码=" + XPathLiteral(srccode) + "]";
            }
            xl = xn.SelectNodes(path);
            return xl;
        }
        /// <summary>
        /// 取出dbparam中数据库的相关信息
        /// </summary>
        /// <param name="dbcode">数据库代码</param>
        /// <param name="index">显示位置</param>
        /// <returns>XmlNodeList</returns>
        public XmlNodeList GetDbParam(string dbcode, string index)
        {
            XmlNodeList xl = null;
            XmlNode xn = null;
            if (HttpContext.Current.Cache["DbParam"] == null)
            {
                xn = LoadDbParam();
                if (xn == null)
                {
                    return null;
                }
                HttpContext.Current.Cache.Insert("DbParam", xn);
            }
            else
            {
                xn = (XmlNode)HttpContext.Current.Cache["DbParam"];
            }
            string path = "";
            // An empty index drops the display-position filter and matches on the database code
            // alone.
            if (index == "")
            {
                path = "//DBPARAM[数据库代码=" + XPathLiteral(dbcode) + "]";
            }
            else
            {
                path = "//DBPARAM[数据库代码=" + XPathLiteral(dbcode) + " and 显示位置=" + XPathLiteral(index) + "]";
            }
            xl = xn.SelectNodes(path);
            return xl;
        }
        /// <summary>
        /// 生成可用于存为xml文件的数据库分库信息
        /// </summary>
        /// <returns>XmlNode</returns>
        public XmlNode LoadCatalog()
        {
            string strSql = "SELECT * FROM PRIBEZA_DBCATALOG WHERE 层级='0' not 分类 is null order by 显示顺序";
            XmlNode rootNode = returnNode(strSql, "DBCATALOG");
            return rootNode;
        }
        /// <summary>
        /// 生成可用于存为xml文件的数据库信息
        /// </summary>
        /// <returns>XmlNode</returns>
        public XmlNode LoadDbInfo()
        {
            string strSql = "SELECT * FROM PRIBEZA_DBINFO WHERE 是否发布='是' order by 显示顺序";
            XmlNode rootNode = returnNode(strSql, "DBINFO");
            return rootNode;
        }
        /// <summary>
        /// 生成可用于存为xml文件的数据库参数
        /// </summary>
        /// <returns>XmlNode</returns>
        public XmlNode LoadDbParam()
        {
            string strSql = "SELECT * FROM PRIBEZA_DBPARAM";
            XmlNode rootNode = returnNode(strSql, "DBPARAM");
            return rootNode;
        }

        public XmlNode returnNode(String sql, String tableName)
        {
            XmlDocument doc = new XmlDocument();

            XmlDeclaration xmldecl;
            xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(xmldecl);


            // Opens the query on the session connection that DataCenter builds or reuses. A null
            // record set returns null before the root element is created.
            m_ConnItem = new DataCenter().GetConnect();
            TPI.RecordSet rs = m_ConnItem.OpenRecordSet(sql);
            if (rs == null) return null;
            XmlElement xe = null;

            xe = doc.CreateElement("root");
            doc.AppendChild(xe);

            int rsCount = rs.GetCount(), rsi;
            XmlElement xe1, xe2;
            // Rows are read from the record set's current position with MoveNext only. Field names
            // become element names, so each must be a valid XML name or CreateElement throws.
            // Every value is stored as text. A record with fields A and B becomes a table-named
            // element holding A and B elements, under the root element.
            for (rsi = 0; rsi < rsCount; rsi++)
            {
                xe1 = doc.CreateElement(tableName);
                xe.AppendChild(xe1);
                xe2 = null;
                int fieldscount = rs.GetFieldCount(), fieldsi;
                for (fieldsi = 0; fieldsi < fieldscount; fieldsi++)
                {
                    xe2 = doc.CreateElement(rs.GetFieldName(fieldsi));
                    xe2.InnerText = rs.GetValue(fieldsi);
                    xe1.AppendChild(xe2);
                }
                rs.MoveNext();
            }
            rs.Close();

            XmlNode xn = doc.SelectSingleNode("//*");

            return xn;
        }

        /// <summary>
        /// 将字符串转换为XPath字符串字面量
        /// </summary>
        /// <param name="value">字符串值</param>
        /// <returns>XPath字面量表达式</returns>
        private static string XPathLiteral(string value)
        {
            // Picks quoting that XPath 1.0 can express: single quotes when the value contains
            // none, double quotes when it has no double quote, and otherwise concat() with each
            // single quote supplied as "'". Example: a'b"c becomes concat('a',"'",'b"c'). Null is
            // treated as an empty string.
            if (value == null)
            {
                value = "";
            }
            if (value.IndexOf('\'') < 0)
            {
                return "'" + value + "'";
            }
            if (value.IndexOf('"') < 0)
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

    }
}
