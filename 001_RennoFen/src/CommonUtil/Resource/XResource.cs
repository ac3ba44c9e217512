/*
 * Looks up localised text by resource file and item name, keeping each file's items in a hashtable
 * cached under "App_{language}_{file}". GetValue sets that cache name and then checks the cache.
 * On a miss it calls LoadDbToCache, which reads the Name and Value of each Root/DataItem node from
 * the language's resource folder and pushes the table to the cache. The SysCacheHandler is static,
 * so all instances share it.
 */
using System;
using System.Collections;
using System.Web;
using System.IO;
using CommonUtil.SyledorCache;
using System.Xml;
namespace  CommonUtil.Resource
{
    public class XResource
    {
        private static SysCacheHandler syshandler = new SysCacheHandler();
        private string m_language = "GB";
        private string m_cachename = string.Empty;

        #region
        public XResource(string language)
        {
            m_language = language;
        }
        /// <summary>
        /// Returns the stored value, "No Match" when the file is cached but lacks name, or "Load
        /// Catch Error !" when the file could not be loaded. Example: new
        /// XResource("BG").GetValue("Menu.xml", "Title") reads the cache entry App_BG_Menu.xml.
        /// </summary>
        public string GetValue(string filename, string name)
        {
            m_cachename = string.Format("App_{0}_{1}",m_language,filename);
            if (syshandler.IsContains(m_cachename))
            {
                Hashtable ht = syshandler.GetHashCatch(m_cachename);
                if (ht.Contains(name))
                {
                    return ht[name].ToString();
                }
                return "No Match";
            }
            else
            {
                if (this.LoadDbToCache(filename))
                {
                    Hashtable ht = syshandler.GetHashCatch(m_cachename);
                    if (ht.Contains(name))
                    {
                        return ht[name].ToString();
                    }
                    return "No Match";
                }
                else
                {
                    return "Load Catch Error !";
                }
            }
        }
        /// <summary>
        /// Relies on m_cachename having been set by GetValue for the same file, so it must run
        /// after that assignment. A MapPath failure, such as having no current HttpContext, returns
        /// false.
        /// </summary>
        private bool LoadDbToCache(string filename)
        {
            string path;
            try
            {

                path =HttpContext.Current.Server.MapPath(string.Format(
                    "/grid2008/App_GlobalResources/{0}/{1}"
                    , m_language, filename));

            }
            catch (Exception)
            {
                return false;
            }
            

            //is contains
            if (syshandler.IsContains(m_cachename))
            {

                // The entry may have been filled since GetValue checked; in that case the file is
                // not read again.
                return true;
            }

            string xpath = "Root/DataItem";

            if (!File.Exists(path))
            {

                return false;
            }
            XmlNodeList nodelist = XmlAdapter.GetRootList(path, xpath);
            if (nodelist == null)
            {

                return false;
            }
            string name = string.Empty;
            string value = string.Empty;


            Hashtable ht = new Hashtable();
            //loop node list and push it into hashtable and catch it

            for (int i = 0; i < nodelist.Count; ++i)
            {
                name = XmlAdapter.ReadItem(nodelist[i], "Name");
                value = XmlAdapter.ReadItem(nodelist[i], "Value");

                // On a repeated Name the first item wins, since Hashtable.Add would throw on a
                // duplicate key.
                if (!ht.Contains(name))
                {
                    ht.Add(name, value);

                }
            }
            //push it to cache
            return syshandler.PushToCatch(m_cachename, ht);
        }
        #endregion
    }
}
