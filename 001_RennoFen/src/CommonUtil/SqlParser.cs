/*
 * Splits search-server SQL statements into parts and turns search conditions into readable text.
 * The constructor, or GetCondition on first need, passes a statement to AnalyseSql or
 * AnalyseVarSql. These upper-case it, cut it at FROM, WHERE, GROUP BY, ORDER BY and, for VARSELECT
 * statements, WITH, and leave the pieces in the instance fields. The static helpers work on
 * strings alone: GetDbList and GetSearchFields pull out the table list and field list with regular
 * expressions. ParseCondition chains ParseSameParaSql, ParseSameSenSql and ParseFrequencySql with
 * word replacements to build the display form of a condition.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace CommonUtil
{
    public class SqlParser
    {
        /// <summary>
        /// Leaves every part empty, so the first GetCondition call does the parsing.
        /// </summary>
        public SqlParser()
        {
        }
        /// <summary>
        /// 构造函数，解析检索条件
        /// </summary>
        /// <param name="sqlcommand">待解析的完整SQL语句</param>
        public SqlParser(string sqlcommand)
        {
            // The check, like the parsing itself, reads the statement upper-cased.
            int i = sqlcommand.ToUpper().IndexOf("VARSELECT", 0);
            if (i >= 0)
            {
                AnalyseVarSql(sqlcommand);
            }
            else
            {
                AnalyseSql(sqlcommand);
            }
        }
        /// <summary>
        /// Expands a condition whose field part joins several fields with '&amp;' into one copy per
        /// field, joined with " or ". The field part is everything before the first '=', which must
        /// exist or Substring throws. Example: "TI&amp;KY='x'" gives "TI='x' or KY='x' "; only "or
        /// " is cut from the end, so one trailing space remains.
        /// </summary>
        public static string SplitMultiFieldsSql(string strSql)
        {
            if (strSql == null || strSql.Length == 0)
            {
                return "";
            }
            string strRet = "";
            string strSplited = strSql.Substring(0, strSql.IndexOf("="));
            string[] strArr2 = strSplited.Split('&');
            for (int i = 0; i < strArr2.Length; i++)
            {
                strRet = strRet + strSql.Replace(strSplited, strArr2[i]) + " or ";
            }
            strRet = strRet.Substring(0, strRet.Length - 3);
            return strRet;
        }

        /// <summary>
        /// 获取resultDBs,既已选的数据库代码串
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns>已选的数据库代码串</returns>
        public static string GetDbList(string strSql)
        {
            if (strSql == null || strSql.Length < 11)
            {
                return "";
            }
             strSql = strSql.ToLower();
            // Matches "from", whitespace, a run of word characters and commas, whitespace and
            // "where". A list with spaces after its commas, such as "db1, db2", does not match and
            // gives an empty string.
            string pattern = @"from\s+([\w,]+\s+where)";
            Regex regex = new Regex(pattern);
            string strDbs = regex.Match(strSql).ToString();

            if (strDbs == null || strDbs.Length == 0)
            {
                return "";
            }

            // Cutting 6 from the end drops "where" and one whitespace character, and starting at 5
            // drops "from" and one. Example: "select * from db1,db2 where x=1" matches "from
            // db1,db2 where" and yields "db1,db2", lower-cased.
            strDbs = strDbs.Substring(0, strDbs.Length - 6);
            strDbs = strDbs.Substring(5, strDbs.Length - 5);

            return strDbs;
        }

        /// <summary>
        /// 获取查询字段名
        /// </summary>
        /// <param name="strsql"></param>
        /// <returns></returns>
        public static string GetSearchFields(string strsql)
        {
            if (String.IsNullOrEmpty(strsql) || strsql.Length < 11)
            {
                return String.Empty;
            }
             strsql = strsql.ToLower();
            // (.+) is greedy, so the match runs from the first "select" to the last "from" on the
            // same line. When "from" occurs more than once, everything up to the last one is
            // returned. Cutting 5 from the end removes "from" and the character before it, and
            // starting at 7 removes "select" and the character after it. Example: "select ti,au
            // from db where x" yields "ti,au".
            string pattern = @"(select)(.+)(from)";
            Regex regex = new Regex(pattern);
            string strfield = regex.Match(strsql).ToString();

            if (String.IsNullOrEmpty(strfield))
            {
                return String.Empty;
            }

            strfield = strfield.Substring(0, strfield.Length - 5);
            strfield = strfield.Substring(7, strfield.Length - 7);
            return strfield;
        }


        public static string ParseFrequencySql(string strSql)
        {
            if (strSql == null || strSql.Length == 0)
            {
                return "";
            }
            /*
             此处处理检索条件中的频次检索，如果不这么处理，二次检索时这条语句会产生错误
            例如： (al=运动 $ 5) && (al=心理)
            替换后为：(al=运动(5)) && (al=心理)
             */
            string pattern = @"\s\$\s(?<Value>\d+)";
            // The pattern needs whitespace on both sides of '$' and only digits after it. A '$'
            // without those spaces is left for the loop in ParseCondition.
            Regex regex = new Regex(pattern);
            MatchCollection mc = regex.Matches(strSql);
            for (int i = 0; i < mc.Count; i++)
            {
                strSql = strSql.Replace(mc[i].Value, "(" + mc[i].Groups["Value"].Value + ")");
            }
            return strSql;
        }

        /// <summary>
        /// 获取检索条件
        /// </summary>
        /// <param name="sql">完整的sql语句</param>
        /// <returns>检索条件</returns>
        public string GetCondition(string sql)
        {
            // Parts cached by an earlier parse are returned without looking at sql. Only an empty
            // condition leads to parsing sql, which also overwrites the other parts. The result is
            // upper-cased and keeps its surrounding spaces, e.g. " TI='A' ".
            String cond = m_Condition;
            if (cond.Length == 0)
            {
                int i = sql.ToUpper().IndexOf("VARSELECT", 0);
                if (i >= 0)
                {
                    AnalyseVarSql(sql);
                }
                else
                {
                    AnalyseSql(sql);
                }
            }
            cond = m_Condition;
            return cond;

        }
        public static string ParseSameParaSql(string strSql)
        {
            if (strSql == null || strSql.Length == 0)
            {
                return "";
            }
            // Each " /SEN " marker, followed by exactly two digits, a space and text up to the
            // next quote, becomes the enumeration comma, that text and the same-paragraph phrase;
            // the closing quote is consumed. Example: "TI='a /SEN 05 b'" becomes "TI='a、b 在同一段中".
            string pattern = @"\s\/SEN\s\d\d\s(?<Value>[\w\W]*?)'";
            Regex regex = new Regex(pattern);
            MatchCollection mc = regex.Matches(strSql);
            for (int i = 0; i < mc.Count; i++)
            {
                strSql = strSql.Replace(mc[i].Value, "、" + mc[i].Groups["Value"].Value + " 在同一段中");
            }
            return strSql;
        }

        public static string ParseSameSenSql(string strSql)
        {
            if (strSql == null || strSql.Length == 0)
            {
                return "";
            }
            // Does the same rewrite as ParseSameParaSql, but for the " /NEAR " marker and with the
            // same-sentence phrase.
            string pattern = @"\s\/NEAR\s\d\d\s(?<Value>[\w\W]*?)'";
            Regex regex = new Regex(pattern);
            MatchCollection mc = regex.Matches(strSql);
            for (int i = 0; i < mc.Count; i++)
            {
                strSql = strSql.Replace(mc[i].Value, "、" + mc[i].Groups["Value"].Value + " 在同一句中");
            }
            return strSql;
        }

        /// <summary>
        /// 解析检索条件
        /// </summary>
        /// <param name="strCondition">转义后的检索条件</param>
        /// <returns></returns>
        public static string ParseCondition(string strCondition, string searchMatch)
        {
            // Null or blank input gives two spaces rather than an empty string.
            if (strCondition == null || strCondition.Trim().Length == 0)
            {
                return "  ";
            }
            // These rewrites must run before quotes are removed below, because their patterns end
            // at a closing quote.
            strCondition = ParseSameParaSql(strCondition);
            strCondition = ParseSameSenSql(strCondition);

            strCondition = strCondition.Replace("( (", "(").Replace(") )", ")");
            // Only lower-case connectors with a space on each side are translated. Upper-case "OR"
            // or "AND", or a connector next to a parenthesis, stays as it is.
            strCondition = strCondition.Replace(" or ", " 或者 ").Replace(" and ", " 并且 ").Replace(" not ", " 不包含 ");
            strCondition = strCondition.Replace("'", "");
            strCondition = strCondition.Replace("?", "");

            strCondition = ParseFrequencySql(strCondition);
            //以下处理检索条件中的频次部分
            while (strCondition.IndexOf("$") > -1)
            {
                // Handles a '$' that ParseFrequencySql left by wrapping the text between it and
                // the next ')' in parentheses, e.g. "(al=x$5)" becomes "(al=x(5))". Each pass
                // removes one '$'. A '$' with no later ')' makes Substring throw.
                string strRes1 = strCondition.Substring(0, strCondition.IndexOf("$"));
                string strLeft2 = strCondition.Substring(strCondition.IndexOf("$") + 1);
                strCondition = strRes1 + "(" + strLeft2.Substring(0, strLeft2.IndexOf(")")) + ")" + strLeft2.Substring(strLeft2.IndexOf(")"));
            }
            strCondition = strCondition.Replace("( ", "(");
            strCondition = strCondition.Replace(" )", ")");
            strCondition = strCondition.Replace(" = ", "=").Replace(" % ", "%");

            //如果传入像value的%格式，直接解析
            if (strCondition.IndexOf("%") > -1)        //如果条件中含有模糊匹配的字符
            {
                // Any '%' labels the whole condition as a fuzzy match, even when other terms use
                // '='; only one label is added to the end. Example: "TI % 'abc'" ends as "TI=abc
                // (模糊匹配)".
                strCondition = strCondition.Replace("%","=");
                strCondition = strCondition + " (模糊匹配)";
            }
            else if (strCondition.IndexOf("=") > -1)
            {
                strCondition = strCondition.Replace("%", "=");
                strCondition = strCondition + " (精确匹配)";
            }

            //去除当检索入口为主题时，CLC也进行精确匹配
            strCondition = strCondition.Replace("(精确匹配) (精确匹配)", "(精确匹配)");
            // Only "xls" directly after '=' is renamed, and this happens after the match label has
            // been added.
            strCondition = strCondition.Replace("=xls", "=中英文扩展");
            return strCondition;
        }

        /// <summary>
        /// 分解含有order by 部分的SQL语句
        /// </summary>
        /// <param name="sqlcommand">完整的SQL语句</param>
        private void AnalyseSql(String sqlcommand)
        {
            // Collapsing GROUP BY and ORDER BY makes each keyword 5 characters, so k + 5 and m + 5
            // skip it; i + 4 skips FROM and j + 5 skips WHERE. FROM and WHERE must both be
            // present, or IndexOf/Substring throws. Keywords are looked for outside quoted values,
            // in a copy whose quoted values are blanked out.
            String sql1 = sqlcommand.ToUpper().Replace("GROUP BY", "GROUP").Replace("ORDER BY", "ORDER");
            if (sql1.Trim().Length <= 0)
            {
                return;
            }
            String scan = Regex.Replace(sql1, "'[^']*'", x => new String('_', x.Length));
            int i = scan.IndexOf("FROM", 0);
            int j = scan.IndexOf("WHERE", i);
            int k = scan.IndexOf("GROUP", j);
            int m = scan.IndexOf("ORDER", j);
            // Example: "SELECT TI FROM DB WHERE TI='A' ORDER PY" gives i = 10 and j = 18, so
            // m_Content is "SELECT TI " and m_TableName is " DB ". With m = 31 and k = -1,
            // m_Condition is " TI='A' " and m_OrderBy is " PY". Every part keeps its spaces and is
            // upper-cased, quoted values included.
            this.m_Content = sql1.Substring(0, i);
            this.m_TableName = sql1.Substring(i + 4, j - i - 4);

            if ((k < 0) && (m < 0))
            {
                m_Condition = sql1.Substring(j + 5);
                return;
            }
            // m > k also covers a missing GROUP (k = -1). k > 0 tells the two cases apart, because
            // a GROUP that is found always lies after WHERE.
            if (m > k)
            {
                if (k > 0)
                {
                    m_Condition = sql1.Substring(j + 5, k - j - 5);
                    m_GroupBy = sql1.Substring(k + 5, m - k - 5);
                    m_OrderBy = sql1.Substring(m + 5);
                    return;
                }
                m_Condition = sql1.Substring(j + 5, m - j - 5);
                m_OrderBy = sql1.Substring(m + 5);
                return;
            }
            // The mirror case: GROUP after ORDER, or no ORDER at all (m = -1).
            if (m < k)
            {
                if (m > 0)
                {
                    m_Condition = sql1.Substring(j + 5, m - j - 5);
                    m_OrderBy = sql1.Substring(m + 5, k - m - 5);
                    m_GroupBy = sql1.Substring(k + 5);
                    return;
                }
                m_Condition = sql1.Substring(j + 5, k - j - 5);
                m_GroupBy = sql1.Substring(k + 5);
            }
        }

        /// <summary>
        /// 分解含有查询更新的规则的SQL语句
        /// </summary>
        /// <param name="sqlcommand">完整的SQL语句</param>
        private void AnalyseVarSql(String sqlcommand)
        {
            String sql1 = sqlcommand.ToUpper().Replace("GROUP BY", "GROUP").Replace("ORDER BY", "ORDER");
            if (sql1.Trim().Length <= 0)
            {
                return;
            }
            // Keywords are looked for outside quoted values, as in AnalyseSql.
            String scan = Regex.Replace(sql1, "'[^']*'", x => new String('_', x.Length));
            int i = scan.IndexOf("FROM", 0);
            int j = scan.IndexOf("WHERE", i);
            int k = scan.IndexOf("GROUP", j);
            int m = scan.IndexOf("ORDER", j);
            // m_Addition keeps the WITH keyword itself. When ORDER or GROUP occurs alone, a WITH
            // after it is split off too. When both occur, no m_Addition is split off.
            int n = scan.IndexOf("WITH", j);
            this.m_Content = sql1.Substring(0, i);
            this.m_TableName = sql1.Substring(i + 4, j - i - 4);

            if ((k < 0) && (m < 0))
            {
                // WITH is searched from WHERE in the copy with quotes blanked out. For "... WHERE
                // X='1' WITH ABC", the condition is " X='1' " and m_Addition is "WITH ABC".
                if (n > 0)
                {
                    m_Condition = sql1.Substring(j + 5, n - j - 5);
                    m_Addition = sql1.Substring(n);
                    return;
                }
                m_Condition = sql1.Substring(j + 5);
                return;
            }
            if (m > k)
            {
                if (k > 0)
                {
                    m_Condition = sql1.Substring(j + 5, k - j - 5);
                    m_GroupBy = sql1.Substring(k + 5, m - k - 5);
                    m_OrderBy = sql1.Substring(m + 5);
                    return;
                }
                m_Condition = sql1.Substring(j + 5, m - j - 5);
                if (n > 0)
                {
                    m_OrderBy = sql1.Substring(m + 5, n - m - 5);
                    m_Addition = sql1.Substring(n);
                    return;
                }
                m_OrderBy = sql1.Substring(m + 5);
                return;
            }
            if (m < k)
            {
                if (m > 0)
                {
                    m_Condition = sql1.Substring(j + 5, m - j - 5);
                    m_OrderBy = sql1.Substring(m + 5, k - m - 5);
                    m_GroupBy = sql1.Substring(k + 5);
                    return;
                }
                m_Condition = sql1.Substring(j + 5, k - j - 5);
                if (n > 0)
                {
                    m_GroupBy = sql1.Substring(k + 5, n - k - 5);
                    m_Addition = sql1.Substring(n);
                    return;
                }
                m_GroupBy = sql1.Substring(k + 5);
            }
        }


        /// <summary>
        /// 检索条件所在的字符串
        /// </summary>
        private string m_Condition = "";
        /// <summary>
        /// Holds the upper-cased text after the collapsed ORDER keyword, up to a following GROUP,
        /// or a WITH in VARSELECT statements. It is empty when the statement has no ORDER BY.
        /// </summary>
        public string m_OrderBy = "";
        /// <summary>
        /// 分组(Group by)部分
        /// </summary>
        private string m_GroupBy = "";
        /// <summary>
        /// 动态更新处理部分(WITH)
        /// </summary>
        public string m_Addition = "";
        /// <summary>
        /// 待解析SQL语句中除最后的检索条件外的所有语句
        /// </summary>
        private string m_Content = "";
        /// <summary>
        /// 待解析SQL语句中的数据表名称
        /// </summary>
        public string m_TableName = "";
    }

}
