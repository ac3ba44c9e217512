/*
 * Builds one SQL-like query string from search settings that callers store through the properties
 * before calling GetCondition. GetCondition takes the view list, appends the free-text condition,
 * then a date range from ConstructDateCondition, then a navigation-code filter from GetSqlNavi,
 * and finally an order clause. The helpers talk through shared state: ConstructDateCondition
 * writes _strDateCondition, and GetSqlNavi sets the caller's bExistCondition flag so each later
 * clause knows whether to start with " and ". The date part is rebuilt on every call, so repeated
 * calls give the same text.
 */
namespace CommonUtil
{
    using CommonUtil.SyledorCache;
    using System;
    using System.Text;
    using System.Web;

    public class BasicCondition : ISearchCondition
    {
        private string _strCondition;
        private string _strStartDate;
        private string _strEndDate;
        private string _strOrderby;
        private string _strGroupby;
        private bool _bIsAsc;
        private bool _bIsCount;
        private string _strNaviCode;
        private string _strNaviField;
        private string _strNaviCode2;
        private string _strNaviField2;
        private string _strDBCatalog;
        private string _strSourceType;
        private string _strDBList;
        private string _strStartYear;
        private string _strEndYear;
        private string _strFields;
        private string _strDateField;
        private WebLanguage _webLanguage;
        private DBViewTypes m_dbviewtype;
        private string _strNaviList;
        /// <summary>
        /// Holds pieces of the form "(...) or ", each ending in the three characters "or " that
        /// GetCondition cuts off before wrapping the rest in parentheses.
        /// </summary>
        private string _strDateCondition;

        /// <summary>
        /// Empty strings rather than null let the Length checks in GetCondition and
        /// ConstructDateCondition run without null guards. _bIsAsc starts false, so an order clause
        /// gets " desc" unless a caller sets bIsAsc. _strNaviList has no default and stays null.
        /// </summary>
        public BasicCondition()
        {
            this._strCondition = "";
            this._strDateCondition = "";
            this._strStartDate = "";
            this._strEndDate = "";
            this._strOrderby = "";
            this._strGroupby = "";
            this._bIsAsc = false;
            this._strNaviCode = "";
            this._strNaviField = "专题子栏目代码";
            this._strNaviCode2 = "";
            this._strNaviField2 = "文献标识码";
            this._strDBCatalog = "";
            this._strSourceType = "";
            this._strDBList = "";
            this._strStartYear = "";
            this._strEndYear = "";
            this._strFields = "*";
            this._strDateField = "出版日期";
            this._webLanguage = WebLanguage.GB;
        }

        /// <summary>
        /// Returns an empty string when no view list is set. Otherwise the text starts with "select
        /// &lt;fields&gt; from &lt;views&gt; where ", and a clause gets " and " only if an earlier
        /// clause was written. Example: fields "*", views "V", condition "a=1", no dates, navi code
        /// "N" and order "F" descending give "select * from V where a=1 and 专题子栏目代码='N?'  order by
        /// F desc".
        /// </summary>
        public string GetCondition(int count)
        {
            StringBuilder builder = new StringBuilder("");
            int iFlag = 0;
            string mainDB = "";
            string dupDB = "";
            string uspDB = "";
            bool bExistCondition = false;
            // GetDbView here hands back _strDBList, so the reference arguments keep their initial
            // values and the view list must already have been set through strDBList.
            this._strDBList = this.GetDbView(ref mainDB, ref dupDB, ref uspDB, ref iFlag);
            if ((this._strDBList == null) || (this._strDBList.Trim().Length == 0))
            {
                return "";
            }
            string strSqlMain = "select " + this._strFields + " from " + this._strDBList + " where ";
            builder.Append(strSqlMain);
            if ((this._strCondition != null) && (this._strCondition.Length > 0))
            {
                builder.Append(this._strCondition);
                bExistCondition = true;
            }
            // Clearing first stops date clauses from piling up across calls, because
            // ConstructDateCondition appends rather than assigns.
            this._strDateCondition = "";
            this.ConstructDateCondition(this._strDateField);
            if ((this._strDateCondition != null) && (this._strDateCondition.Length > 0))
            {
                if (bExistCondition)
                {
                    builder.Append(" and ");
                }
                // Drops the trailing "or " and wraps the rest: with field F and dates S and E,
                // "(F>='S' and F<='E') or " becomes "((F>='S' and F<='E') )".
                this._strDateCondition = "(" + this._strDateCondition.Substring(0, this._strDateCondition.Length - 3) + ")";
                builder.Append(this._strDateCondition);
                bExistCondition = true;
            }
            if ((this._strNaviCode != null) && (this._strNaviCode.Length > 0))
            {
                strSqlMain = this.GetSqlNavi(ref bExistCondition);
                builder.Append(strSqlMain);
            }
            if ((this._strOrderby != null) && (this._strOrderby != ""))
            {
                builder.Append(" order by ");
                builder.Append(this._strOrderby);
                // Descending is the default here, but the order values "relevant" and "dec" never
                // get " desc", even when bIsAsc is false.
                if (!this._bIsAsc)
                {
                    if ((this._strOrderby != "relevant") && (this._strOrderby != "dec"))
                    {
                        builder.Append(" desc");
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns the stored view list unchanged and writes none of the reference parameters.
        /// </summary>
        public string GetDbView(ref string MainDB, ref string DupDB, ref string UspDB, ref int iFlag)
        {
            return this._strDBList;
        }

        /// <summary>
        /// Produces "&lt;field&gt;='c1?'+'c2?' " from _strNaviCode. Both '+' and ',' separate codes
        /// and single quotes are doubled, so for "A+B,C" the value part becomes 'A?'+'B?'+'C?'.
        /// Sets bExistCondition so later clauses are joined with " and ".
        /// </summary>
        protected string GetSqlNavi(ref bool bExistCondition)
        {
            StringBuilder builder = new StringBuilder("");
            if ((this._strNaviCode != null) && (this._strNaviCode != ""))
            {
                if (bExistCondition)
                {
                    builder.Append(" and ");
                }
                string naviCode = this._strNaviCode;
                // For the 行业代码 field each code is prefixed with a catalog value taken from
                // _strCondition, which must then be non-null.
                if (this._strNaviField == "行业代码")
                {
                    // The offset 7 below equals the length of the searched text, so the substring
                    // starts just after its opening quote and ends before the next '?'. With a
                    // condition holding 总库分类码='X?' and navi code "A+B", naviCode becomes
                    // "X_A+X_B". If either marker is missing, the codes are used as given.
                    int beginIndex = this._strCondition.IndexOf("总库分类码='");
                    if (beginIndex != -1)
                    {
                        int categoryIndex = this._strCondition.IndexOf("?", beginIndex);
                        if (categoryIndex != -1)
                        {
                            string firstCatalog = this._strCondition.Substring(beginIndex + 7, (categoryIndex - beginIndex) - 7);
                            // Removes any quote characters left at either edge of the extracted
                            // value.
                            firstCatalog = firstCatalog.Trim('\'');
                            string[] result = this._strNaviCode.Split(new char[] { '+' });
                            string tempString = string.Empty;
                            for (int i = 0; i < result.Length; i++)
                            {
                                tempString = tempString + firstCatalog + "_" + result[i] + "+";
                            }
                            naviCode = tempString.TrimEnd(new char[] { '+' });
                        }
                    }
                }
                builder.Append(this._strNaviField);
                builder.Append("='");
                string strtemp = naviCode.Replace("'", "''").Replace("+", "?'+'");
                strtemp = strtemp.Replace(",", "?'+'");
                builder.Append(strtemp);
                builder.Append("?' ");
                bExistCondition = true;
            }
            return builder.ToString();
        }

        /// <summary>
        /// Appends one "(...) or " piece to _strDateCondition when a start date, an end date or
        /// both are set, using &gt;= and &lt;= on the given field and doubling quotes. Nothing is
        /// added for an empty field name or when no date is set. _strStartDate and _strEndDate must
        /// be non-null because their Length is read.
        /// </summary>
        protected void ConstructDateCondition(string strField)
        {
            if ((strField != null) && (strField != ""))
            {
                bool bDateAnd = true;
                string strDate = "";
                if (this._strStartDate.Length > 0)
                {
                    bDateAnd = false;
                    strDate = strField + ">='" + this._strStartDate.Replace("'", "''") + "'";
                }
                if (this._strEndDate.Length > 0)
                {
                    if (bDateAnd)
                    {
                        strDate = strDate + strField + "<='" + this._strEndDate.Replace("'", "''") + "'";
                    }
                    else
                    {
                        strDate = strDate + " and " + strField + "<='" + this._strEndDate.Replace("'", "''") + "'";
                    }
                }
                if (strDate != "")
                {
                    this._strDateCondition = this._strDateCondition + "(" + strDate + ") or ";
                }
            }
        }

        /// <summary>
        /// Input to GetCondition as the text placed after "from"; GetCondition writes the same
        /// value back.
        /// </summary>
        public string strDBList
        {
            get
            {
                return this._strDBList;
            }
            set
            {
                this._strDBList = value;
            }
        }

        public string strCondition
        {
            get
            {
                return this._strCondition;
            }
            set
            {
                this._strCondition = value;
            }
        }

        public string strStartDate
        {
            get
            {
                return this._strStartDate;
            }
            set
            {
                this._strStartDate = value;
            }
        }

        public string strEndDate
        {
            get
            {
                return this._strEndDate;
            }
            set
            {
                this._strEndDate = value;
            }
        }

        public string strStartYear
        {
            get
            {
                return this._strStartYear;
            }
            set
            {
                this._strStartYear = value;
            }
        }

        public string strEndYear
        {
            get
            {
                return this._strEndYear;
            }
            set
            {
                this._strEndYear = value;
            }
        }

        public string strOrderby
        {
            get
            {
                return this._strOrderby;
            }
            set
            {
                this._strOrderby = value;
            }
        }

        public bool bIsAsc
        {
            get
            {
                return this._bIsAsc;
            }
            set
            {
                this._bIsAsc = value;
            }
        }
        public string strGroupby
        {
            get
            {
                return this._strGroupby;
            }
            set
            {
                this._strGroupby = value;
            }
        }

        public bool bIsCount
        {
            get
            {
                return this._bIsCount;
            }
            set
            {
                this._bIsCount = value;
            }
        }

        public string strNaviCode
        {
            get
            {
                return this._strNaviCode;
            }
            set
            {
                this._strNaviCode = value;
            }
        }

        /// <summary>
        /// Setting this to 行业代码 makes GetSqlNavi prefix each code with the catalog value.
        /// </summary>
        public string strNaviField
        {
            get
            {
                return this._strNaviField;
            }
            set
            {
                this._strNaviField = value;
            }
        }

        public string strNaviCode2
        {
            get
            {
                return this._strNaviCode2;
            }
            set
            {
                this._strNaviCode2 = value;
            }
        }

        public string strNaviField2
        {
            get
            {
                return this._strNaviField2;
            }
            set
            {
                this._strNaviField2 = value;
            }
        }

        public string strDBCatalog
        {
            get
            {
                return this._strDBCatalog;
            }
            set
            {
                this._strDBCatalog = value;
            }
        }

        public string strSourceType
        {
            get
            {
                return this._strSourceType;
            }
            set
            {
                this._strSourceType = value;
            }
        }

        /// <summary>
        /// Names the column that ConstructDateCondition compares against; it defaults to 出版日期.
        /// </summary>
        public string strDateField
        {
            get
            {
                return this._strDateField;
            }
            set
            {
                this._strDateField = value;
            }
        }

        /// <summary>
        /// Inserted verbatim between "select " and " from "; it defaults to "*".
        /// </summary>
        public string strFields
        {
            get
            {
                return this._strFields;
            }
            set
            {
                this._strFields = value;
            }
        }

        public string strNaviList
        {
            get
            {
                return this._strNaviList;
            }
            set
            {
                this._strNaviList = value;
            }
        }

        public WebLanguage WebLanguage
        {
            get
            {
                return this._webLanguage;
            }
            set
            {
                this._webLanguage = value;
            }
        }

        public DBViewTypes DBViewType
        {
            get
            {
                return this.m_dbviewtype;
            }
            set
            {
                this.m_dbviewtype = value;
            }
        }
    }
}
