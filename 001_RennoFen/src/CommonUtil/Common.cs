/*
 * Static helpers for a web search front end: reading request values, checking and cutting strings,
 * normalising dates, mapping query operator tokens, converting Chinese script, and reading
 * database code lists through Search. ParseParam ties two of them together. A '$' parameter is
 * looked up with GetFormValue, and a '#' token is mapped by GetPRIBEZADefine. The two
 * width-limited truncators count each character in the 一-龥 range as two units and every other
 * character as one. GetDbCodeList and GetNaviCodeList run SQL through Search.SqlSearch, join a
 * result column with ';', and close each record set they read.
 */
using System;
using System.Data;
using System.Web;
using System.Text.RegularExpressions;
using System.Text;
using System.Xml.Xsl;
using Microsoft.VisualBasic;
namespace CommonUtil
{
    public class Common
    {
        /// <summary>
        /// Looks in posted form fields first and falls back to the query string only when the form
        /// value is null or empty. The literal "undefined" is swapped for the default only when it
        /// came from the query string; a form value of "undefined" is returned as is. A live
        /// HttpContext is required.
        /// </summary>
        public static string GetFormValue(string key, string defaultvalue)
        {
            string strValue = HttpContext.Current.Request.Form[key];
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = HttpContext.Current.Request.QueryString[key];
                if (string.IsNullOrEmpty(strValue) || strValue == "undefined")
                {

                    strValue = defaultvalue;
                }
            }
            return strValue;
        }

        /// <summary>
        /// Returns true only when every comma-separated piece parses as an int. Single quotes
        /// become spaces before the split, and int.Parse accepts surrounding spaces, so "1, 2"
        /// passes while "1,a" fails. An empty string splits into one empty piece, which fails to
        /// parse, so it returns false. A null argument throws before the try is reached.
        /// </summary>
        public static bool Sqlvalidation(string values)
        {
            values = values.Replace('\'', ' ').Trim();
            string[] allvalue = values.Split(new char[] { ',' });

            for (int temp = allvalue.Length, i = 0; i < temp; ++i)
            {
                try
                {


                    int.Parse(allvalue[i]);
                }
                catch (Exception)
                {

                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Keeps s whole when its weighted width fits l. The width is found by replacing each 一-龥
        /// character with "zz", so such a character counts as two. Otherwise characters are dropped
        /// from the end until the width is at most l - 3, leaving three units spare. Example:
        /// "abcdef" with l = 4 has width 6, so the loop cuts back to "a" (width 1 ≤ 1). When l is
        /// below 3 not even the empty string fits, and "" is returned after the loop.
        /// </summary>
        public static string getCountStr2(string s, int l)
        {
            string tempstr = s;
            if (Regex.Replace(tempstr, "[一-龥]", "zz", RegexOptions.IgnoreCase).Length <= l)
            {
                return tempstr;
            }
            else
            {
                // The first pass uses the full length, so the untouched string is tested once more
                // against the tighter l - 3 limit.
                for (int i = tempstr.Length; i >= 0; i--)
                {
                    tempstr = tempstr.Substring(0, i);
                    if (Regex.Replace(tempstr, "[一-龥]", "zz", RegexOptions.IgnoreCase).Length <= l - 3)
                    {
                        return tempstr;
                    }
                }
            }
            return "";

        }

        /// <summary>
        /// Builds a prefix whose weighted width stays within length, counting a 一-龥 character as
        /// two units and any other as one. It stops at the first character that would exceed the
        /// limit. Example: "ab中c" with length 3 gives running widths 1, 2, 4, so it returns "ab".
        /// Unlike getCountStr2 it reserves no spare units.
        /// </summary>
        public static string getCountStr(string stringToSub, int length)
        {
            Regex regex = new Regex("[一-龥]+", RegexOptions.Compiled);
            char[] stringChar = stringToSub.ToCharArray();
            StringBuilder sb = new StringBuilder();
            int nLength = 0;
            for (int i = 0; i < stringChar.Length; i++)
            {
                if (regex.IsMatch((stringChar[i]).ToString()))
                {
                    nLength += 2;
                }
                else
                {
                    nLength = nLength + 1;
                }

                // The check comes before the append, so a two-unit character that would overflow
                // by one is left out rather than included.
                if (nLength > length)
                {
                    break;
                }
                sb.Append(stringChar[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Splits on '.', '/' and '-' to decide how to check the value. One part must be a base-10
        /// integer from 1900 to 2100. Three or more parts are parsed with DateTime.Parse and
        /// rewritten as yyyy-MM-dd, so "2008/3/5" becomes "2008-03-05". Two parts are accepted
        /// unchanged when the value with "-01" appended parses. Any failure, including a null
        /// argument throwing inside the try, returns "". An empty string comes back unchanged.
        /// </summary>
        public static string ChangeDate(string str)
        {
            try
            {
                if (str != "")
                {
                    string spstr = "./-";
                    char[] spchar = spstr.ToCharArray();
                    string[] td = str.Split(spchar);
                    if (td.Length == 1)
                    {
                        int tmpy = Convert.ToInt32(td[0], 10);
                        if ((tmpy < 1900) || (tmpy > 2100))
                        {
                            return "";
                        }
                    }
                    else if (td.Length == 2)
                    {
                        string temp = str + "-01";
                        DateTime sm = DateTime.Parse(temp);
                        temp = sm.ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        str = DateTime.Parse(str).ToString("yyyy-MM-dd");
                    }
                }
            }
            catch
            {
                return "";
            }
            return str;
        }

        /// <summary>
        /// The long #PRIBEZA_ form and the short form map to the same character. An unrecognised
        /// value, including one that starts with '#', comes back unchanged, so ParseParam passes it
        /// through as literal text.
        /// </summary>
        public static string GetPRIBEZADefine(string param)
        {
            switch (param)
            {
                case "#PRIBEZA_AND":
                case "#AND":
                    return "*";
                case "#PRIBEZA_OR":
                case "#OR":
                    return "+";
                case "#PRIBEZA_NOT":
                case "#NOT":
                    return "-";
                case "#PRIBEZA_COMMA":
                case "#COMMA":
                    return ",";
                //范围检索里面表示空格
                case "#PRIBEZA_SIGN":
                case "#SIGN":
                    return "#";
                default:
                    return param;
            }
        }
        /// <summary>
        /// Resolves a parameter by its first character. "$name" is replaced by the request value
        /// called name, or by "" when that is absent. "#..." goes through GetPRIBEZADefine, and
        /// anything else is kept. Example: "$kw" reads the form or query field kw. An empty string
        /// returns at once; param must not be null, since param[0] is read directly.
        /// </summary>
        public static string ParseParam(string param)
        {
            if (param == "") return "";
            switch (param[0])
            {
                case '$':
                    param = Common.GetFormValue(param.Substring(1, param.Length - 1), "");
                    break;
                case '#':
                    param = Common.GetPRIBEZADefine(param);
                    break;
                default:
                    break;
            }
            return param;
        }

        /// <summary>
        /// Turns the ### and $$$ highlight markers into an opening and a closing red font tag, so
        /// "a###b$$$c" becomes a&lt;font color='red'&gt;b&lt;/font&gt;c. RemoveColor strips the
        /// same markers instead.
        /// </summary>
        public static string MarkRed(string inString)
        {
            string redStart = "<font color='red'>";
            string redEnd = "</font>";
            if (inString != null)
            {
                inString = inString.Replace("###", redStart);
                inString = inString.Replace("$$$", redEnd);
            }
            else
            {
                return null;
            }
            return inString;
        }

        /// <summary>
        /// Trims only a non-empty string. oldstring must not be null, because Length is read before
        /// anything else.
        /// </summary>
        public static string getString(string oldstring)
        {
            if (oldstring.Length > 0)
            {
                oldstring = oldstring.Trim();
            }
            return oldstring;
        }

        /// <summary>
        /// Removes every ### and $$$ marker that MarkRed would turn into tags and keeps the text
        /// between them. A null argument passes through.
        /// </summary>
        public static string RemoveColor(string oldstring)
        {
            if (oldstring != null)
            {
                if (oldstring.IndexOf("###") >= 0)
                {
                    oldstring = oldstring.Replace("###", "");
                }
                if (oldstring.IndexOf("$$$") >= 0)
                {
                    oldstring = oldstring.Replace("$$$", "");
                }
            }
            return oldstring;
        }

        /// <summary>
        /// Accepts digit-only strings that contain at least one non-zero digit. "007" and "12"
        /// match, while "0", "", "-5" and "1.5" do not.
        /// </summary>
        public static bool IsInt(string str)
        {
            return Regex.IsMatch(str, @"^[0-9]*[1-9][0-9]*$");
        }

        /// <summary>
        /// Returns true when DateTime.Parse accepts the text under the current culture. Empty text
        /// gives false. A null argument throws inside the try and also yields false.
        /// </summary>
        public static bool IsDate(string str)
        {
            try
            {
                if (str.Length != 0)
                {
                    str = DateTime.Parse(str).ToString("yyyy-MM-dd");
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Converts simplified text to Traditional Chinese with the Visual Basic Strings.StrConv
        /// routine.
        /// </summary>
        public static string ConvertGBToBG(string strSrcString)
        {
            return Strings.StrConv(strSrcString, VbStrConv.TraditionalChinese, 0);
        }

        /// <summary>
        /// Converts only when LanguageType is "BG" in any letter case; any other value returns the
        /// source unchanged. LanguageType must not be null, since ToUpper is called on it.
        /// </summary>
        public static string ConvertGBToBG(string strSrcString, string LanguageType)
        {
            if (LanguageType.ToUpper() == "BG")
            {
                return Strings.StrConv(strSrcString, VbStrConv.TraditionalChinese, 0);
            }
            else
            {
                return strSrcString;
            }
        }

        public static string ConvertBGToGB(string strSrcString)
        {
            return Strings.StrConv(strSrcString, VbStrConv.SimplifiedChinese, 0);
        }

        /// <summary>
        /// Like the two-argument ConvertGBToBG, this converts only for "BG". It also returns a null
        /// or empty source without calling StrConv.
        /// </summary>
        public static string ConvertBGToGB(string strSrcString, string LanguageType)
        {
            if (LanguageType.ToUpper() == "BG" && !string.IsNullOrEmpty(strSrcString))
            {
                return Strings.StrConv(strSrcString, VbStrConv.SimplifiedChinese, 0);
            }

            else
            {
                return strSrcString;
            }
        }

        /// <summary>
        /// Returns the 代码 values of published pribeza_dbinfo rows whose classification name or
        /// total-library code equals dbname, joined with ';'. For example, rows A and B give "A;B".
        /// Single quotes in dbname are doubled so the name stays inside its SQL literal. Errors and
        /// empty results give an empty string.
        /// </summary>
        public static string GetDbCodeList(string dbname)
        {
            Search s = new Search();
            string sqlDbCode = string.Format("select 代码 from pribeza_dbinfo where (数据库分类名称='{0}' or 总库代码='{0}')and 是否发布='是'", (dbname ?? string.Empty).Replace("'", "''"));
            TPI.RecordSet RSCode = null;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // This SqlSearch overload returns "" on success and an error text otherwise, so a
            // length of zero means the query ran.
            if (s.SqlSearch(sqlDbCode, ref RSCode, false).Length <= 0)
            {
                // A null record set that comes back with an empty returned text is still treated
                // as nothing found.
                if (RSCode != null)
                {
                    int icount = RSCode.GetCount();
                    // GetValue reads the current row, so MoveNext must follow each read to reach
                    // the next code.
                    for (int i = 0; i < icount; ++i)
                    {

                        sb.AppendFormat("{0};", RSCode.GetValue("代码"));
                        RSCode.MoveNext();
                    }
                    RSCode.Close();
                    // Drops the trailing ';' left by the last AppendFormat.
                    if (sb.Length > 1)
                    {
                        sb.Remove(sb.Length - 1, 1);
                    }
                    return sb.ToString();

                }
                else
                {
                    return string.Empty;
                }
               
            }
            else
            {
                return string.Empty;
            }
            
        }

        /// <summary>
        /// Works in two queries. The first finds the navigation table named in the first published
        /// pribeza_dbcatalog row that matches dbname by category name or code. The second reads
        /// that table's Sys_FLD_CLASS_CODE values for classes of grade 2 or lower and joins them
        /// with ';'. Any error, missing row or blank table name gives an empty string.
        /// </summary>
        public static string GetNaviCodeList(string dbname)
        {
            Search s = new Search();
            string sqlDbCode = string.Format("select 导航数据库 from pribeza_dbcatalog where (分类名称='{0}' or 代码='{0}') and 是否发布='是'", (dbname ?? string.Empty).Replace("'", "''"));
            TPI.RecordSet RSCode = null;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            if (s.SqlSearch(sqlDbCode, ref RSCode, false).Length <= 0)
            {
                if (RSCode == null)
                {
                    return string.Empty;
                }
                if (RSCode.GetCount() < 1)
                {
                    RSCode.Close();
                    return string.Empty;
                }
                // Only the first matching catalogue row is used, even when several rows match.
                string tablename = RSCode.GetValue("导航数据库");


                // The first record set is closed before RSCode is reused for the second query.
                RSCode.Close();
           

                // A blank table name stops here, because the second query needs a table to select
                // from.
                if (tablename.Length <= 0)
                    return string.Empty;
                sqlDbCode = string.Format("select Sys_FLD_CLASS_CODE from  {0} where SYS_FLD_CLASS_GRADE<=2", tablename);
                if (s.SqlSearch(sqlDbCode, ref RSCode, false).Length <= 0)
                {
                    if (RSCode == null)
                    {
                        return string.Empty;
                    }
                    int recordnum = RSCode.GetCount();
                    if (recordnum == 0)
                    {
                        RSCode.Close();
                        return string.Empty;
                    }
                    for (int i = 0; i < recordnum; ++i)
                    {

                        sb.AppendFormat("{0};", RSCode.GetValue("Sys_FLD_CLASS_CODE"));
                        RSCode.MoveNext();
                    }
                    // Like the query above, this record set is closed before returning.
                    RSCode.Close();
                    // Removes the final ';', so codes 01 and 0101 come out as "01;0101".
                    if (sb.Length > 0)
                    {
                        sb.Remove(sb.Length - 1, 1);
                    }
                    return sb.ToString();

                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
