/*
 * Shared helpers for the data layer. SequenceIDGenerator hands out integer IDs in blocks: a stored
 * procedure returns a block number, and IDs inside the block come from a per-table in-memory
 * counter under a lock. VNetDate, VNetInt and VNetString check or normalise dates, integers and
 * strings. VNetString's validators return true when input does not match, and several raise
 * DVAPException. VNetUtil.CheckCondition turns a true condition into a debug failure and a
 * DVAPException.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.ZJVNET.CommonFunction.ErrorHandling;

namespace Microsoft.ZJVNET.CommonFunction.CommonUtil
{
	/// <summary>
	/// 生成序列号的模块
	/// </summary>	
	public sealed class SequenceIDGenerator
	{
        /// <summary>
        /// The private constructor keeps callers on the static API.
        /// </summary>
        private SequenceIDGenerator()
        {
        }

        //定义序列号的缓存
        //注意缓存以表名为键，表名区分大小写
        private static Hashtable sequenceIDCache = new Hashtable();

        //读取序列号的缓存大小
        private static int cacheLimit = GetCacheLimit();
        /// <summary>
        /// Runs once during static initialisation; a missing or non-numeric SequenceIDCacheLimit
        /// setting gives 100.
        /// </summary>
        private static int GetCacheLimit(){
            try
            {
                return System.Int32.Parse(ConfigurationSettings.AppSettings["SequenceIDCacheLimit"]);
            }
            catch
            {
                return 100;
            }
        }

        /// <summary>
        /// 获取自动增长字段的值
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="columnName">字段名</param>
        /// <returns>字段名的值</returns>
        public static int GetSequenceID(string tableName, string columnName)
        {
            object sequenceIDObj;
            int sequenceID, sequenceStartID;
            // The lock makes read, increment and store of the per-table counter one step, so two
            // threads in this process never get the same ID.
            lock (sequenceIDCache.SyncRoot)
            {
                //从缓存中获取当前最大的序列号
                sequenceIDObj = sequenceIDCache[tableName];
                // First use of a table in this process: the database block number N gives a start
                // ID of N times cacheLimit.
                if (sequenceIDObj == null)
                {
                    //在数据库中取得序列号
                    sequenceID = DBGetSequenceID(tableName, columnName);
                    // With cacheLimit 100 and a block number of 7 the first ID is 700; later calls
                    // give 701 to 799 from the cache.
                    sequenceStartID = sequenceID * cacheLimit;
                }
                else
                {
                    //获取当前缓存里面的序列号   
                    sequenceStartID = System.Int32.Parse(sequenceIDObj.ToString());
                    // Reaching the next multiple, such as 800, means the block is used up, so a
                    // new block number is fetched instead of issuing 800 from the old one.
                    if (((++sequenceStartID) % cacheLimit) == 0)
                    {
                        sequenceID = DBGetSequenceID(tableName, columnName);
                        sequenceStartID = sequenceID * cacheLimit;
                    }
                }
                // The cache key is the table name only; columnName is used solely when asking the
                // database.
                sequenceIDCache[tableName] = sequenceStartID;
                return sequenceStartID ;
            }
        }

        //数据库方式获取序列号
        private static int DBGetSequenceID(string tableName, string columnName)
        {
            // The connection string is read from configuration on every call.
            string connStr = ConfigurationSettings.AppSettings["DBConnectionStr"];
            SqlConnection myConn = new SqlConnection(connStr);

            try
            {
                // The procedure takes table and column names (up to 40 characters) and returns the
                // block number through the output parameter.
                SqlCommand myCmd = new SqlCommand("dbo.zj_util_GetSequenceID", myConn);
                myCmd.CommandType = System.Data.CommandType.StoredProcedure;
                SqlParameter parm = myCmd.Parameters.Add(
                    "@tableName", SqlDbType.VarChar, 40);
                parm.Direction = System.Data.ParameterDirection.Input;
                parm.Value = tableName;

                parm = myCmd.Parameters.Add(
                    "@columnName", SqlDbType.VarChar, 40);
                parm.Direction = System.Data.ParameterDirection.Input;
                parm.Value = columnName;

                parm = myCmd.Parameters.Add(
                    "@sequenceID", SqlDbType.Int);
                parm.Direction = System.Data.ParameterDirection.Output;

                myConn.Open();
                myCmd.ExecuteNonQuery();

                // The output value is read only after ExecuteNonQuery has completed.
                int sequenceID = System.Int32.Parse(parm.Value.ToString());

                // A negative block number is reported as failure code -11003.
                if (sequenceID < 0)
                    throw new DVAPException(-11003, "序列号生成失败", false);

                return sequenceID;
            }
            catch (DVAPException dvapex)
            {
                // Rethrows the DVAPException raised above so the general handler below does not
                // wrap it again.
                throw dvapex;
            }
            catch (System.Exception ex)
            {
                int ErrorNumber = -11003;
                string Description = ex.Message;
                // Other exceptions become -11003 with the original message appended.
                throw new DVAPException(ErrorNumber, "序列号生成失败＝》" + Description, false);
            }
            catch
            {
                // Reached only for thrown objects that are not System.Exception; reported as
                // -11004.
                int ErrorNumber = -11004;
                throw new DVAPException(ErrorNumber, "系统错误！序列号生成失败", false);
            }
            finally
            {
                // Runs on every path, including when Open failed.
                myConn.Close();
            }
        }
	}

    /// <summary>
    /// 日期处理类
    /// </summary>
    public class VNetDate
    {
        public VNetDate()
        {
        }

        /// <summary>
        /// 验证日期格式
        /// </summary>
        public static bool ValidateDate(string sDate)
        {
            // All three groups are named, so .NET numbers them year 1, month 2, day 3, and
            // Groups.Count is 4 with the whole match.
            string pattern = @"^(?<year>\d{4})-(?<month>\d{1,2})-(?<day>\d{1,2})$";
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(pattern);
           
         
            bool bValid = true;
            bool bValid2 = true;
            bValid = r.IsMatch(sDate);
            if (bValid)
            {		
                System.Text.RegularExpressions.Match m = r.Match(sDate);
                int iCount =m.Groups.Count;
                if (iCount!=4)
                    bValid=false;
                else
                {
                    iCount =Convert.ToInt32(m.Groups[1].Value);
                    // Years before 2000 are rejected in both formats.
                    if (iCount<2000)
                        bValid=false;
                    iCount =Convert.ToInt32(m.Groups[2].Value);
                    if (iCount>12||iCount<1)
                        bValid =false;
                    iCount =Convert.ToInt32(m.Groups[3].Value);
                    // Day is only checked against 1 to 31, so "2005-2-30" is accepted.
                    if (iCount>31||iCount<1)
                        bValid =false;
                }
            }
            else
            {
                // Fallback month/day/year form. \b instead of ^ and $ lets it match inside a
                // longer string.
                pattern=@"\b(?<month>\d{1,2})/(?<day>\d{1,2})/(?<year>\d{4})\b";
                r = new System.Text.RegularExpressions.Regex(pattern);
                bValid2 = r.IsMatch(sDate);
                if (bValid2)
                {
                    // bValid is false here from the failed first match, so it must be reset before
                    // the range checks.
                    bValid=bValid2;
                    System.Text.RegularExpressions.Match m = r.Match(sDate);
                    int iCount =m.Groups.Count;
                    if (iCount!=4)
                        bValid=false;
                    else
                    {
                        iCount =Convert.ToInt32(m.Groups[1].Value);
                        if (iCount>12||iCount<1)
                            bValid=false;
                        iCount =Convert.ToInt32(m.Groups[2].Value);
                        if (iCount>31||iCount<1)
                            bValid =false;
                        iCount =Convert.ToInt32(m.Groups[3].Value);
                        if (iCount<2000)
                            bValid=false;
                    }
                }
            }
            return(bValid);
        }
    }

    /// <summary>
    /// 整数处理类
    /// </summary>
    public class VNetInt
    {
        public VNetInt()
        {
        }

        // 金额为负数时返回真
        public static bool ValidateMoney(long MoneyNum)
        {
            bool result = true;
            // Zero counts as not negative: -1 gives true, 0 gives false.
            if(MoneyNum >= 0)
                result = false;
            return(result);
        }

        /// <summary>
        /// 将字符串转换为整数，当失败时，则返回-1
        /// </summary>
        /// <param name="strData">待转换数据</param>
        /// <returns>转换后的整数</returns>
        public static int  GetInt(string strData)
        {
            int result=0;
            try
            {
                // Convert.ToInt32 returns 0 for null, so null gives 0 rather than -1.
                result=System.Convert.ToInt32(strData);
            }
            catch
            {
                // A real input of "-1" gives the same result as a failed conversion.
                result=-1;
            }
            finally
            {

            }
            return result;
        }

        /// <summary>
        /// 判断是数字
        /// </summary>
        /// <param name="strData">关键字</param>
        /// <returns>是数字则为真</returns>
        public static bool  IsInt(string strData)
        {
            int data;
            // Null counts as an integer here; other strings must parse as Int32.
            return strData==null || int.TryParse(strData, out data);
        }

        /// <summary>
        /// 判断是否是有效整型，包括0
        /// </summary>
        /// <param name="strData">关键字</param>
        /// <returns>是数字则为真</returns>
        public static bool  IsPositiveInt(string strData)
        {
            try
            {
                // "0" and null give true because GetInt returns 0; "abc" and "-5" give false.
                int data=GetInt(strData);
                if(data>=0)
                    return true;
                return false;
            }
            catch(FormatException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// 空串处理类
    /// </summary>
    public class VNetString
    {
        public VNetString()
        {
        }

        /// <summary>
        /// 判断是不是空对象
        /// </summary>
        /// <param name="strData">关键字</param>
        /// <returns>为空则真</returns>
        public static bool  IsNull(string strData)
        {
            // True for null or "".
            return (strData==null || strData=="" || strData.Length==0);
        }

        /// <summary>
        /// 去掉对象空格
        /// </summary>
        /// <param name="strData">去空格的字符串</param>
        /// <returns>去空格后的关键字</returns>
        public static string Trim(string strData)
        {
            // Null becomes "", so callers can always use the result.
            if(strData==null || strData=="" || strData.Length==0)
                strData ="";
            else
                strData = strData.Trim();
            return strData;
        }

        /// <summary>
        /// 转换为字符类型，为空时不进行转换
        /// </summary>
        /// <param name="objData">转换对象</param>
        /// <returns>转换后的字符</returns>
        public static string ToString(object objData)
        {
            string result;
            // Null becomes "" instead of throwing.
            if( objData == null)
                result="";
            else
                result= objData.ToString();
            return result;
        }

        /// <summary>
        /// 转换HTML中的特殊字符为不会被客户端认为是HTML语言的字符或从字符中恢复
        /// </summary>
        /// <param name="sVal">含有特殊字符的串或含有替换字符的串</param>
        /// <param name="replaceOrRecover">替换还是恢复</param>
        /// <returns>转换后的字符或从字符中恢复的字符串</returns>
        public static string ReplaceHTMLTag(string sVal,bool replaceOrRecover)
        {
            string returnStr="";
            // Only "" returns early; a null sVal reaches Replace and throws
            // NullReferenceException.
            if (sVal == "")
                return "";
            else
            {
                returnStr = sVal;
                if (replaceOrRecover)
                {//替换
                    // Only angle brackets are escaped, so "<b>" becomes "&lt;b&gt;" and recovering
                    // reverses it exactly.
                    returnStr=returnStr.Replace("<","&lt;");
                    returnStr=returnStr.Replace(">","&gt;");
                }
                else
                {
                    returnStr=returnStr.Replace("&lt;","<");
                    returnStr=returnStr.Replace("&gt;",">");
                }
                return returnStr; 
            }
        }

        //检验字符串
        public static bool ValidateStr(string Sourse, string RegularNum, int Length, int ErrorNum)
        {
            // Null and wrong length are thrown as DVAPException with the caller's ErrorNum rather
            // than returned.
            if (Sourse == null)
                throw new DVAPException(ErrorNum, "验证字符串字符串不能为空");
            if (Sourse.Length != Length)
                throw new DVAPException(ErrorNum, Sourse + "串的长度不够" + Length.ToString());
            // Every letter n in the pattern becomes the length: "^\d{n}$" with 6 becomes
            // "^\d{6}$".
            RegularNum = RegularNum.Replace("n", Length.ToString());
            // The result is inverted: true means the string does not match the pattern.
            return (!System.Text.RegularExpressions.Regex.IsMatch(Sourse,
                      RegularNum));
        }

        //检验字符串
        public static bool ValidateStr(string Sourse, string Regular)
        {
            if (Sourse == null)
                throw new DVAPException(-10226, "检查字符串是否在取值范围之内时，检查字符串为空。");

            // True when Sourse does not match Regular; null throws -10226.
            return (!System.Text.RegularExpressions.Regex.IsMatch(Sourse, Regular));
        }

        public static bool ContrainStr(string Sourse, string RegularEnum)
        {
            if (Sourse == null)
                throw new DVAPException(-10228, "检查字符串是否在取值范围之内时，检查字符串为空。");
            // Same inverted test as ValidateStr, with -10228 for null.
            return (!System.Text.RegularExpressions.Regex.IsMatch(Sourse, RegularEnum));
        }

        //验证数据长度，必须是数字
        public static bool ValidateNumstr(string numstr, string numLength)
        {
            // numLength goes straight into the quantifier, so "6" requires exactly six digits and
            // "4,6" allows four to six.
            string regularstr = @"^\d{" + numLength + @"}$";
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(regularstr);

            return r.IsMatch(numstr);
        }

        //密码检查，长度不能小于指定大小，也不能有空格等特殊字符
        public static bool CheckAndFormatPassword(string strPwd, int minLength, out string formattedPwd, out string errMsg)
        {
            errMsg = "";
            // formattedPwd is always the trimmed input, even when the check fails; a null strPwd
            // throws here.
            formattedPwd = strPwd.Trim();
            // A password that is empty after trimming gets the same message as one containing a
            // space.
            if(formattedPwd!="")
                if(formattedPwd.IndexOf(" ")<0)
                    if(minLength>0)
                        if(formattedPwd.Length>=minLength)
                            return(true);
                        else
                        {
                            errMsg="对不起，您输入的密码长度必须大于等于" + minLength.ToString() + "位";
                            return(false);
                        }
                    else
                        return(true);
                else
                {
                    errMsg="对不起，您输入的密码中包含了空格等非法字符";
                    return(false);
                }
            else
            {
                errMsg="对不起，您输入的密码中包含了空格等非法字符";
                return(false);
            }
        }

        //检查是否包含保留字符(sql语句中使用的特殊字符)
        public static bool CheckProtectedSqlChar(string toCheckStr)
        {
            // False on the first reserved character found: space, quote, percent, greater-than,
            // less-than or equals.
            if(toCheckStr.IndexOf(" ")>=0)
                return(false);
            if(toCheckStr.IndexOf("'")>=0)
                return(false);
            if(toCheckStr.IndexOf("%")>=0)
                return(false);
            if(toCheckStr.IndexOf(">")>=0)
                return(false);
            if(toCheckStr.IndexOf("<")>=0)
                return(false);
            if(toCheckStr.IndexOf("=")>=0)
                return(false);

            return(true);
        }

        //去除保留字符(sql语句中使用的特殊字符)
        public static string GetRidOfProtectedSqlChar(string toCheckStr)
        {
            // Removes the same characters that CheckProtectedSqlChar rejects: "a b='c'" becomes
            // "abc".
            if(toCheckStr.IndexOf(" ")>=0)
                toCheckStr=toCheckStr.Replace(" ","");
            if(toCheckStr.IndexOf("'")>=0)
                toCheckStr=toCheckStr.Replace("'","");
            if(toCheckStr.IndexOf("%")>=0)
                toCheckStr=toCheckStr.Replace("%","");
            if(toCheckStr.IndexOf(">")>=0)
                toCheckStr=toCheckStr.Replace(">","");
            if(toCheckStr.IndexOf("<")>=0)
                toCheckStr=toCheckStr.Replace("<","");
            if(toCheckStr.IndexOf("=")>=0)
                toCheckStr=toCheckStr.Replace("=","");

            return(toCheckStr);
        }
    }

    /// <summary>
    /// Utility functions used to assert error conditions.
    /// </summary>
    public class VNetUtil
    {
        public VNetUtil()
        {
        }

        /// <summary>
        /// Raises a debug assertion and throws an error
        /// when the condition is true.
        /// </summary>
        public static void CheckCondition(bool condition,
             int errorNumber,
             string errorText)
        {
            // A true condition means the error case.
            if (condition)
            {
                // Debug.Fail runs only in DEBUG builds; the exception below is thrown in every
                // build.
                System.Diagnostics.Debug.Fail(VNetString.ToString(errorNumber), errorText);
                throw new DVAPException(errorNumber,errorText);
            }
        }
    }
}
