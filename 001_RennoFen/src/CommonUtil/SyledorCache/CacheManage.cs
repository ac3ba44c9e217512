/*
 * Reads and resets lookup tables kept in ASP.NET application state. GetDbTypeByCode and
 * GetDbTypeByName load their hashtable through DbCacheHandler on first use and fall back to a
 * fixed default when the table or key is missing. GetDbNameByColumn and GetColumnByDbName only
 * read what is already cached and return an empty string otherwise. ReSetApplicationCache empties
 * application state, so the lazily loaded tables are rebuilt on their next lookup, while the
 * column tables stay empty until they are loaded again.
 */
using System;
using System.Collections;
using System.Web;
using CommonUtil.Resource;
namespace CommonUtil.SyledorCache
{
    public class CacheManage
    {
        /// <summary>
        /// Reads application state directly, so it needs a live HttpContext; an unknown name yields
        /// null.
        /// </summary>
        public static object GetCacheContent(string cachename)
        {
            return HttpContext.Current.Application[cachename];
        }

        /// <summary>
        /// 添加缓存
        /// </summary>
        /// <param name="cachename"></param>
        /// <param name="cachevalue"></param>
        /// <returns></returns>
        public static bool AddContentToCache(string cachename, string cachevalue)
        {

            SysCacheHandler cache = new SysCacheHandler();
            return cache.Add(cachename, cachevalue);
        }

        public static bool IsContains(string cachename, CacheGrade cachegrade)
        {
            SysCacheHandler cache = new SysCacheHandler();
            return cache.IsContains(cachename);
        }


        /// <summary>
        /// 根据dbcode得到dbtype
        /// </summary>
        /// <param name="dbcode"></param>
        /// <returns></returns>
        public static string GetDbTypeByCode(string dbcode)
        {
            // The table is loaded only when nothing is stored under the name, and then read again.
            // If loading fails, the second read is null and the default name is returned.
            object obj = CacheManage.GetCacheContent("DB_CODE_TONAME");
            if (obj == null)
            {
                DbCacheHandler.LoadDbToCache("DB_CODE_TONAME");
                obj = CacheManage.GetCacheContent("DB_CODE_TONAME");
            }
            // Anything stored under the name that is not a Hashtable is treated like a missing
            // table.
            if (obj is Hashtable)
            {
                Hashtable ht = (Hashtable)obj;
                if (ht.ContainsKey(dbcode))
                {
                    return ht[dbcode].ToString();
                }
                return "中国学术文献网络出版总库";
            }
            return "中国学术文献网络出版总库";
        }



        /// <summary>
        /// 根据dbname得到dbtype
        /// </summary>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static string GetDbTypeByName(string dbname)
        {
            // Follows the same pattern as GetDbTypeByCode with the DB_NAME_TOCODE table; an
            // unknown name yields "ZKCALD".
            object obj = CacheManage.GetCacheContent("DB_NAME_TOCODE");
            if (obj == null)
            {
                DbCacheHandler.LoadDbToCache("DB_NAME_TOCODE");
                obj = CacheManage.GetCacheContent("DB_NAME_TOCODE");
            }
            if (obj is Hashtable)
            {
                Hashtable ht = (Hashtable)obj;
                if (ht.ContainsKey(dbname))
                {
                    return ht[dbname].ToString();
                }
                return "ZKCALD";
            }
            return "ZKCALD";
        }

        /// <summary>
        /// 根据栏目获取对应的数据库名
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public static string GetDbNameByColumn(string column)
        {
            // No loading is attempted here, so every lookup returns an empty string until the
            // column table is cached.
            object obj = CacheManage.GetCacheContent(SysCacheDict.DB_COLUMNTODBNAME);
            if (obj == null)
            {
                return string.Empty;
            }
            Hashtable ht = (Hashtable)obj;
            if (ht.Contains(column))
            {
                return ht[column].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 根据数据库名获取对应的栏目
        /// </summary>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static string GetColumnByDbName(string dbname)
        {
            // This is the reverse lookup of GetDbNameByColumn, with the same empty result when the
            // table or key is missing.
            object obj = CacheManage.GetCacheContent(SysCacheDict.DB_DBNAMETOCOLUMN);
            if (obj == null)
            {
                return string.Empty;
            }
            Hashtable ht = (Hashtable)obj;
            if (ht.Contains(dbname))
            {
                return ht[dbname].ToString();
            }
            return string.Empty;
        }

        #region 清空系统缓存
        /// <summary>
        /// 清空系统缓存
        /// </summary>
        /// <returns></returns>
        public static bool ReSetApplicationCache()
        {
            try
            {
                // Lock holds off other requests while RemoveAll clears every application entry,
                // including tables unrelated to databases.
                System.Web.HttpContext.Current.Application.Lock();
                System.Web.HttpContext.Current.Application.RemoveAll();
                System.Web.HttpContext.Current.Application.UnLock();
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion
    }
}
