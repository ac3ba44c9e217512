/*
 * Keeps search parameters as strings in the ASP.NET session and returns them as objects, under the
 * key prefix + page name + session ID. Param uses the prefix "param". ConParam, SqlParam and
 * QueryParam declare static setParam and getParam with the same signatures, which hide the base
 * methods and call the protected overloads with "conparam", "sqlparam" or "queryparam". Because
 * these methods are static, the class named in the call decides the prefix, and so which session
 * slot is used.
 */
using System;
using System.Web;

namespace CommonUtil
{
    public class Param
    {

        #region 操作CONDITION_PARAM

        /// <summary>
        /// 设置检索条件
        /// </summary>
        /// <param name="PageName">页面名称</param>
        /// <param name="sValue">检索条件内容</param>        
        public static void setParam(string PageName, string SessionID, string sValue)
        {
            setParam("param",PageName, SessionID, sValue);
        }

        /// <summary>
        /// 获取之前设置的检索条件
        /// </summary>
        /// <param name="PageName">页面名称</param>
        /// <returns>检索条件内容</returns>
        public static object getParam(string PageName, string SessionID)
        {
            return getParam("param",PageName, SessionID);
        }

        /// <summary>
        /// Overwrites any earlier value under the same key. Storing null makes later reads return
        /// null, the same as an unset key.
        /// </summary>
        protected static void setParam(string ParamType,string PageName, string SessionID, string sValue)
        {
            //创建关联本页面SESSION
            String sqlSessionName = ParamType + PageName + SessionID;
            //根据query存储本SESSION
            HttpContext.Current.Session[sqlSessionName] = sValue;
        }
        /// <summary>
        /// 获取当前SESSION缓存的检索条件
        /// </summary>
        /// <param name="PageName">页面名称</param>
        /// <returns>检索条件内容</returns>
        protected static object getParam(string ParamType, string PageName, string SessionID)
        {
            String contParamSessionName = ParamType + PageName + SessionID;
            // Returns null when nothing was stored for this prefix, page and session ID. Callers
            // receive an object and convert it themselves.
            object obj = HttpContext.Current.Session[contParamSessionName];
            return obj;
        }
        #endregion
    }

    public class ConParam : Param
    {

        #region 操作CONDITION_PARAM

        /// <summary>
        /// 设置检索条件
        /// </summary>
        /// <param name="PageName">页面名称</param>
        /// <param name="sValue">检索条件内容</param>        
        public static void setParam(string PageName, string SessionID, string sValue)
        {
            // Uses the same page name and session ID as Param.setParam, but the "conparam" prefix
            // keeps the two values apart.
            setParam("conparam", PageName, SessionID, sValue);
        }

        /// <summary>
        /// 获取当前SESSION缓存的检索条件
        /// </summary>
        /// <param name="PageName">页面名称</param>
        /// <returns>检索条件内容</returns>
        public static object getParam(string PageName, string SessionID)
        {
            return getParam("conparam", PageName, SessionID);
        }

        #endregion
    }
    public class SqlParam:Param
    {

        #region 操作SQL_PARAM

        /// <summary>
        /// 设置sql的参数
        /// </summary>
        /// <param name="PageName">页面名称</param>
        /// <param name="sValue">sql的参数</param>
        public static void setParam(string PageName, string SessionID, string sValue)
        {
            setParam("sqlparam", PageName, SessionID, sValue);
        }

        public static object getParam(string PageName, string SessionID)
        {
            return getParam("sqlparam", PageName, SessionID);
        }

        #endregion
    }

    public class QueryParam : Param
    {
        #region 操作SQL_PARAM

        /// <summary>
        /// 设置sql的参数
        /// </summary>
        /// <param name="PageName">页面名称</param>
        /// <param name="sValue">sql的参数</param>
        public static void setParam(string PageName, string SessionID, string sValue)
        {
            setParam("queryparam", PageName, SessionID, sValue);
        }

        public static object getParam(string PageName, string SessionID)
        {
            return getParam("queryparam", PageName, SessionID);
        }

        #endregion
    }
}
