/*
 * Loads XML files into hashtables that map a key field's text to its XmlNode, and stores each
 * table under the file's name. The static LoadFileToCatch first reads a list of files from
 * SysCatchConfig.xml through GetCatchFiles. It then loads each listed file not yet in application
 * state, after swapping "gb" in its path for the requested language. The instance overload loads
 * one given file. GetCatchName derives every cache name, and failures while finding the config
 * path are kept in the static Information field.
 */
using System;
using System.Xml;
using  System.Collections;
using System.Web;
using System.IO;
using System.Configuration;
namespace CommonUtil.SyledorCache
{
    public class XmlCacheHandler
    {
        /// <summary>
        /// Static and shared by all callers. It holds the last exception message from GetCatchFiles
        /// and is not cleared after a later success.
        /// </summary>
        public static string Information = string.Empty;
        public XmlCacheHandler() 
        {
        }

        /// <summary>
        ///  加载文件到缓存中
        /// </summary>
        /// <param name="filepath">文件路径</param>
        /// <param name="xpath">路径节点</param>
        /// <param name="keyfiled">缓存名称</param>
        /// <returns></returns>
        public bool LoadFileToCatch(string filepath, string xpath,string keyfiled)
        {
            //load file
            if (!File.Exists(filepath))
            {
                return false;
            }
            // The cache name is the part of filepath after the last '/', so a file-system path
            // using '\' separators becomes one long name. When no nodes are found nothing is
            // cached, yet the method still returns true; only a missing file gives false.
            SysCacheHandler syshandler = new SysCacheHandler();
            
            XmlNodeList nodelist = XmlAdapter.GetRootList(filepath, xpath);
            Hashtable ht = new Hashtable();
            string tempvalue = string.Empty;
           string tempkey = GetCatchName(filepath);
            if (nodelist != null)
            {
                for (int i = 0; i < nodelist.Count; ++i)
                {
                   // Each node is keyed by the text of its keyfiled child. The whole XmlNode, not
                   // just one field, is stored as the value.
                   tempvalue= XmlAdapter.ReadItem(nodelist[i], keyfiled);
                    // On a repeated key field the first node is kept, as in the static overload.
                    if (!ht.ContainsKey(tempvalue))
                    {
                        ht.Add(tempvalue, nodelist[i]);
                    }
                    
                }
                //push it to cache
                syshandler.Add(tempkey, ht);
            }
            return true;
        }
        /// <summary>
        /// 加载系统缓存
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public static bool LoadFileToCatch(string language)
        {
            //Load catch file cfg first
            XmlObject[] xo = GetCatchFiles();
            // Without a readable config list nothing is loaded and false is returned. Otherwise
            // the result is true, even when some files are skipped.
            if (xo == null)
                return false;
            string keyvalue = null;
            string name = null;
            SysCacheHandler syshandler = new SysCacheHandler();
            for (int cc = 0; cc < xo.Length; ++cc)
            {
                XmlObject temp = xo[cc];
                ///get file name 
                name = GetCatchName(temp.FilePath);

                // Files whose name is already in application state are skipped, so repeated calls
                // do not reload them.
                if (HttpContext.Current.Application[name] == null)
                {
                    // Every "gb" in the configured path is replaced, case-sensitively. For
                    // example, "/res/gb/dict.xml" with language "bg" becomes "/res/bg/dict.xml".
                    string path = HttpContext.Current.Server.MapPath(temp.FilePath.Replace("gb",language));
                   
                    
                    //load file
                    if (!File.Exists(path))
                    {
                        // A file missing for this language is skipped without an error.
                        continue;
                    }
                    XmlNodeList nodelist = XmlAdapter.GetRootList(path, temp.XPath);
                    if (nodelist != null)
                    {
                        Hashtable ht = new Hashtable();
                        for (int i = 0; i < nodelist.Count; ++i)
                        {
                            keyvalue = XmlAdapter.ReadItem(nodelist[i], temp.KeyField);

                            if (!ht.ContainsKey(keyvalue))
                            {
                                ht.Add(keyvalue, nodelist[i]);
                            }
                        }
                        //push it to cache
                       syshandler.Add(name, ht);

                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 获取缓存文件的名称
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static string GetCatchName(string path)
        {
            // Example: "/grid2008/Config/gb/Dict.xml" gives "Dict.xml"; a path without '/' is
            // returned whole.
            string[] namearray = path.Split('/');
            return namearray[namearray.Length - 1];
        }
        /// <summary>
        /// get catch files configuration info
        /// </summary>
        /// <returns></returns>
        private static XmlObject[] GetCatchFiles()
        {
            string path ;
            string Language;
            try
            {
                 // A missing Language setting falls back to the gb folder. Errors here, such as
                 // MapPath without a current HttpContext, are caught, recorded in Information and
                 // reported as null.
                 Language =ConfigurationSettings.AppSettings["Language"];
                 path=HttpContext.Current.Server.MapPath("/grid2008/Config/"+(string.IsNullOrEmpty(Language)?"gb":Language)+"/Digital/SysCatchConfig.xml");
            }
            catch (Exception ex)
            {
                Information = ex.Message;
                return null;
            }
            
            string xpath = "Root/DataItem";
            
            if (!File.Exists(path))
            {
                return null;
            }
            XmlNodeList nodelist = XmlAdapter.GetRootList(path, xpath);
            if (nodelist == null)
            {
                return null;
            }
            // One XmlObject is made per DataItem, filled from its Name, FilePath, XPath and
            // KeyField children.
            XmlObject[] xol = new XmlObject[nodelist.Count];
            for (int i = 0; i < xol.Length; ++i)
            {
                XmlObject xo = new XmlObject();
                xo.Name = XmlAdapter.ReadItem(nodelist[i], "Name");
                xo.FilePath = XmlAdapter.ReadItem(nodelist[i], "FilePath");
                xo.XPath = XmlAdapter.ReadItem(nodelist[i], "XPath");
                xo.KeyField = XmlAdapter.ReadItem(nodelist[i], "KeyField");
                xol[i] = xo;
            }
            return xol;
        }
    }
    /// <summary>
    /// Plain holder for one SysCatchConfig.xml entry: the file to load, the XPath that selects its
    /// items, and the child whose text becomes each item's key.
    /// </summary>
    public class XmlObject
    {
        public string Name;
        public string FilePath;
        public string XPath;
        public string KeyField;
    }
    /// <summary>
    /// Fixed cache names. CacheManage looks up the column and database name tables under
    /// DB_COLUMNTODBNAME and DB_DBNAMETOCOLUMN.
    /// </summary>
    public class SysCacheDict
    {
        public const string DB_DBINFO = "PRIBEZA_DBINFO";
        public const string DB_DBCATALOG = "PRIBEZA_DBCATALOG";
        public const string DB_DBPARAM = "PRIBEZA_DBPARAM";
        public const string DB_LIBBRIEF = "PRIBEZA_LIBBRIEF";
        public const string DB_BKY = "PRIBEZA_百库源数据";
        public const string DB_COLUMNTODBNAME = "SYS_CACHE_DB_COLUMNTODBNAME";
        public const string DB_DBNAMETOCOLUMN = "SYS_CACHE_DB_DBNAMETOCOLUMN";
        public SysCacheDict()
        {
        }
    }
}
