/*
 * Renders HTML templates read from disk in the system default encoding, replacing "<%=name%>"
 * placeholders with supplied text. Both methods read line by line and rejoin the lines with
 * "\r\n", so every line, the last one included, ends in that break.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.IO;
using System.Collections.Generic;
namespace CommonUtil.SyledorPage
{
    public class PageHandler
    {
        /// <summary>
        /// Only the &lt;%=errmsg%&gt; placeholder is filled, and the result is written straight to
        /// output.
        /// </summary>
        private void DisplayLoginFrameNew(System.Web.UI.HtmlTextWriter output, string strErrMsg, int LoginFlag, string iWidth, string iHeight,string path)
        {
           
          
            StringBuilder sb = new StringBuilder();
            using (StreamReader sr = new StreamReader(path, Encoding.Default))
            {
                while (sr.Peek() >= 0)
                {
                    sb.AppendFormat("{0}\r\n", sr.ReadLine());
                }
            }
            sb.Replace("<%=errmsg%>", strErrMsg);
            output.Write(sb.ToString());
        }

        /// <summary>
        /// A missing file gives "", and a null dictionary leaves the placeholders as they are.
        /// Example: key "title" with value "Home" replaces every &lt;%=title%&gt; with Home.
        /// </summary>
        public static string DisplayHtml(string htmlpath, Dictionary<string,string> param)
        {
            if (!File.Exists(htmlpath))
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();

            using (StreamReader sr = new StreamReader(htmlpath, Encoding.Default))
            {
                while (sr.Peek() >= 0)
                {
                    sb.AppendFormat("{0}\r\n", sr.ReadLine());
                }
            }
            if (param != null)
            {
                foreach (KeyValuePair<string, string> temp in param)
                {
                    sb.Replace("<%=" + temp.Key + "%>", temp.Value);
                }
            }
            return sb.ToString();
        }
    }
}
