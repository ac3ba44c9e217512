/*
 * Turns search settings into a query over one or more database views described by the cached table
 * "PRIBEZA_DBINFO". GetCondition calls GetDbView, which resolves codes, view names or a catalog
 * into a comma-separated view list. Through ConstructDB it sorts views of type "L" into MainDB and
 * views typed "U" or empty into UspDB, counting the latter in iFlag. If U views exist,
 * GetUspSubTable may swap the list for per-class sub-table names. GetSqlHead then picks the
 * keyword, followed by the condition, date, navigation, order and WITH clauses. All helpers share
 * and overwrite the same fields, _strDBList above all.
 */
namespace CommonUtil
{
    using CommonUtil.SyledorCache;
    using System;
    using System.Collections;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Web;
    using System.Xml;
    using TPI;

    public class ScdbCondition : ISearchCondition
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
        /// <summary>
        /// Before GetCondition this holds codes or view names separated by commas, spaces or '+'.
        /// After GetDbView it holds the resolved comma-separated view names without a trailing
        /// comma.
        /// </summary>
        private string _strDBList;
        private string _strStartYear;
        private string _strEndYear;
        private string _strFields;
        private string _strNaviList;
        private WebLanguage _webLanguage;
        private DBViewTypes m_dbviewtype;
        /// <summary>
        /// Collects "(...) or " pieces; GetDbView clears it whenever matching rows are found.
        /// </summary>
        private string _strDateCondition;
        private bool _bSaveTable;

        /// <summary>
        /// Ascending is the default here, so " desc" is added only after a caller sets bIsAsc to
        /// false. The default field list " * " carries its own spaces because GetSqlHead appends it
        /// straight after the keyword.
        /// </summary>
        public ScdbCondition()
        {
            this._strCondition = "";
            this._strDateCondition = "";
            this._strStartDate = "";
            this._strEndDate = "";
            this._strOrderby = "";
            this._strGroupby = "";
            this._bIsAsc = true;
            this._bIsCount = false;
            this._strNaviCode = "";
            this._strNaviField = "专题子栏目代码";
            this._strNaviCode2 = "";
            this._strNaviField2 = "期刊标识码";
            this._strDBCatalog = "";
            this._strSourceType = "";
            this._strDBList = "";
            this._strStartYear = "";
            this._strEndYear = "";
            this._strFields = " * ";
            this._bSaveTable = false;
            this._webLanguage = WebLanguage.GB;
            this.m_dbviewtype = DBViewTypes.FullText;
        }

        /// <summary>
        /// Files one view under its table type. "L" views join MainDB; views typed "U" or empty
        /// join UspDB and raise iFlag by one; any other type is skipped and never enters
        /// _strDBList. Each accepted name goes into _strDBList with a trailing comma that GetDbView
        /// trims later. bMain and bDup record whether a separator is needed, so L views A then B
        /// make MainDB "A,B".
        /// </summary>
        private void ConstructDB(ref string MainDB, ref string DupDB, ref string UspDB, ref int iFlag, string strName, string strType, ref bool bMain, ref bool bDup)
        {
            if ((strType != null) && (strType == "L"))
            {
                this._strDBList = this._strDBList + strName + ",";
                if (bMain)
                {
                    MainDB = MainDB + "," + strName;
                }
                else
                {
                    // When the first L view arrives after exactly two U views, the count 2 is set
                    // back to 1 before counting continues.
                    if (iFlag == 2)
                    {
                        iFlag = 1;
                    }
                    MainDB = MainDB + strName;
                    bMain = true;
                }
            }
            else if (strType != null)
            {
                if ((strType == "U") || (strType == ""))
                {
                    iFlag++;
                    this._strDBList = this._strDBList + strName + ",";
                    if (bDup)
                    {
                        UspDB = UspDB + "," + strName;
                    }
                    else
                    {
                        UspDB = UspDB + strName;
                        bDup = true;
                    }
                }
            }
        }

        /// <summary>
        /// A positive iCount asks for a "top N" query (see GetSqlHead). Zero selects the configured
        /// fields and, with several views or any U view, adds the WITH clause. Returns an empty
        /// string when no view resolves. Example: a single L view V, condition "a=1", order "F",
        /// bIsAsc true and iCount 0 give "select * from V WHERE a=1 order by F".
        /// </summary>
        public string GetCondition(int iCount)
        {
            StringBuilder builder = new StringBuilder("");
            int iFlag = 0;
            string mainDB = "";
            string dupDB = "";
            string uspDB = "";
            bool bExistCondition = false;
            this._strDBList = this.GetDbView(ref mainDB, ref dupDB, ref uspDB, ref iFlag);
            if ((this._strDBList == null) || (this._strDBList == ""))
            {
                return "";
            }
            // When U views exist, the list may be replaced by sub-table names derived from the
            // navigation codes.
            if (uspDB.Length > 0)
            {
                this._strDBList = this.GetUspSubTable(uspDB);
            }
            string strSqlMain = this.GetSqlHead(this._strDBList, iCount, iFlag);
            builder.Append(strSqlMain);
            if ((this._strCondition != null) && (this._strCondition.Length > 0))
            {
                builder.Append(this._strCondition);
                bExistCondition = true;
            }
            // Any date text has its trailing "or " cut and is wrapped in parentheses before it is
            // appended.
            if ((this._strDateCondition != null) && (this._strDateCondition.Length > 0))
            {
                if (bExistCondition)
                {
                    builder.Append(" and ");
                }
                this._strDateCondition = "(" + this._strDateCondition.Substring(0, this._strDateCondition.Length - 3) + ")";
                builder.Append(this._strDateCondition);
            }
            if ((this._strNaviList != null) && (this._strNaviList.Length > 0))
            {
                if (bExistCondition)
                {
                    builder.Append(" and ");
                }
                builder.Append(" (");
                builder.Append(this.GetNaviList(this._strNaviList));
                builder.Append(") ");
                bExistCondition = true;
            }
            // Navigation codes become a WHERE filter only when no U views were found; otherwise
            // they go to GetUspSubTable instead. _strNaviCode and _strNaviCode2 must be non-null,
            // because their Length is read here.
            if ((uspDB.Length == 0) && (((this._strNaviCode.Length > 0) || (this._strNaviCode2.Length > 0))))
            {
                strSqlMain = this.GetSqlNavi(ref bExistCondition);
                builder.Append(strSqlMain);
            }
            if ((this._strOrderby != null) && (this._strOrderby != ""))
            {
                // An order by "relevant" is written only when a free-text condition exists; other
                // order fields are always written.
                if ((this._strOrderby != "relevant") || (this._strCondition.Length > 0))
                {
                    builder.Append(" order by ");
                    builder.Append(this._strOrderby);
                    if (!this._bIsAsc)
                    {
                        if ((this._strOrderby != "relevant") && (this._strOrderby != "dec"))
                        {
                            builder.Append(" desc");
                        }
                    }
                }
            }
            // The WITH clause is added when the list holds several views, or when U views exist
            // and no row limit was asked for. MAINDB lists the L views or is NULL, and DUPDB and
            // REFCOL follow.
            if ((this._strDBList.IndexOf(",") != -1) || ((iFlag > 0) && (iCount == 0)))
            {
                if ((mainDB != null) && (mainDB.Trim() != ""))
                {
                    builder.Append(" WITH MAINDB=(" + mainDB + ")");
                }
                else
                {
                    builder.Append(" WITH MAINDB=NULL");
                }
                if ((dupDB != null) && (dupDB.Trim() != ""))
                {
                    builder.Append(",DUPDB=(" + dupDB + ")");
                }
                else
                {
                    builder.Append(",DUPDB=NULL");
                }
                builder.Append(",REFCOL=NULL");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns the shared date text as it stands, including any parentheses GetCondition has
        /// already added.
        /// </summary>
        public string GetDateCondition()
        {
            return this._strDateCondition;
        }

        /// <summary>
        /// Picks published rows that match _strDBList by code or view name. When that list is
        /// empty, it matches _strDBCatalog and, if set, _strSourceType instead; with all three
        /// empty, every published row is taken. Returns _strDBList unchanged when the cache is
        /// missing or no row matches.
        /// </summary>
        public string GetDbView(ref string MainDB, ref string DupDB, ref string UspDB, ref int iFlag)
        {
            string strWhere = string.Empty;
            DataTable dt = DbCacheHandler.GetDbCache("PRIBEZA_DBINFO");
            if (dt != null)
            {
                strWhere = " 是否发布='是' ";
                if ((this._strDBList != null) && (this._strDBList != ""))
                {
                    // Commas and spaces become '+', so all three act as separators: "a,b" gives
                    // the filter (代码='a' or 视图名称='a' or 代码='b' or 视图名称='b').
                    string strDBViews = this._strDBList.Replace(',', '+').Replace(' ', '+');
                    string[] strArr = strDBViews.Split('+');
                    strWhere = strWhere + " and (";
                    for (int i = 0; i < strArr.Length; i++)
                    {
                        if (i == 0)
                        {
                            strWhere += string.Format(" 代码='{0}' or 视图名称='{0}' ", strArr[i].Replace("'", "''"));
                        }
                        else
                        {
                            strWhere += string.Format(" or 代码='{0}' or 视图名称='{0}' ", strArr[i].Replace("'", "''"));
                        }
                    }
                    strWhere += ")";
                }
                else if ((this._strDBCatalog != null) && (this._strDBCatalog != ""))
                {
                    strWhere = strWhere + " and 数据库分类名称='" + this._strDBCatalog.Replace("'", "''") + "'";
                    if ((this._strSourceType != null) && (this._strSourceType.Length > 0))
                    {
                        strWhere = strWhere + " and 资源种类='" + this._strSourceType.Replace("'", "''") + "'";
                    }
                }
                if ((strWhere != null) && (strWhere != ""))
                {
                    iFlag = 0;
                    Hashtable ht = new Hashtable();
                    if (this._bSaveTable)
                    {
                        ht.Add("跨库检索", "U");
                    }
                    // Exceptions from the filter expression or from reading a column are
                    // swallowed, and whatever _strDBList holds at that moment is returned.
                    try
                    {
                        DataRow[] rows = dt.Select(strWhere);
                        if (rows.Length > 0)
                        {
                            bool bMain = false;
                            bool bDup = false;
                            this._strDBList = "";
                            this._strDateCondition = "";
                            string strViewName = string.Empty;
                            foreach (DataRow row in rows)
                            {
                                // DBViewType decides whether the full-text or the abstract view
                                // column names the table; any other value uses the full-text
                                // column.
                                switch (this.m_dbviewtype)
                                {
                                    case DBViewTypes.FullText:
                                        strViewName = (row["视图名称"] == null) ? "" : row["视图名称"].ToString();
                                        break;

                                    case DBViewTypes.Abstract:
                                        strViewName = (row["题录视图名称"] == null) ? "" : row["题录视图名称"].ToString();
                                        break;

                                    default:
                                        strViewName = (row["视图名称"] == null) ? "" : row["视图名称"].ToString();
                                        break;
                                }
                                // Wrapping both sides in commas makes this match whole names only.
                                // A view named by several rows is filed once, and the repeats do
                                // not raise iFlag.
                                if (("," + this._strDBList + ",").IndexOf("," + strViewName + ",") == -1)
                                {
                                    this.ConstructDB(ref MainDB, ref DupDB, ref UspDB, ref iFlag, strViewName, row["表类型"].ToString(), ref bMain, ref bDup);
                                }
                            }
                            // Reduces the U count to a mode: 2 when it equals the number of
                            // matched rows, 1 when it is lower but above zero, and 0 otherwise.
                            // Two U rows out of two give 2; one U row among three gives 1.
                            if (iFlag == rows.Length)
                            {
                                iFlag = 2;
                            }
                            else if (iFlag > 0)
                            {
                                iFlag = 1;
                            }
                            if (this._strDBList.Length > 0)
                            {
                                // Removes the comma left by the last ConstructDB call.
                                this._strDBList = this._strDBList.Substring(0, this._strDBList.Length - 1);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return this._strDBList;
        }

        /// <summary>
        /// Adds the published view names for a catalog and an optional source type to _strDBList,
        /// skipping names already present. It then removes the last character of a non-empty list.
        /// MainDB, UspDB and iFlag are untouched, and an empty catalog leaves the list as it is.
        /// </summary>
        public string GetDbView(string strDbCatalog, string strSourceType)
        {
            if ((strDbCatalog != null) && (strDbCatalog != ""))
            {
                string strWhere = "是否发布='是' and 数据库分类名称='" + strDbCatalog.Replace("'", "''") + "'";
                if ((strSourceType != null) && (strSourceType != ""))
                {
                    strWhere = strWhere + " and 资源种类='" + strSourceType.Replace("'", "''") + "'";
                }
                DataTable dt = DbCacheHandler.GetDbCache("PRIBEZA_DBINFO");
                if (dt != null)
                {
                    DataRow[] rows = dt.Select(strWhere);
                    if (rows.Length > 0)
                    {
                        foreach (DataRow row in rows)
                        {
                            if (("," + this._strDBList + ",").IndexOf("," + row["视图名称"] + ",") == -1)
                            {
                                this._strDBList = this._strDBList + row["视图名称"] + ",";
                            }
                        }
                    }
                }
                if (this._strDBList.Length > 0)
                {
                    this._strDBList = this._strDBList.Substring(0, this._strDBList.Length - 1);
                }
            }
            return this._strDBList;
        }

        /// <summary>
        /// Maps a database code to its view name only for tables of type "L". For any other type,
        /// an unknown code or a missing cache it returns an empty string. dbcode must be non-null.
        /// </summary>
        private string GetDbName(string dbcode)
        {
            string strDbName = string.Empty;
            DataTable dt = DbCacheHandler.GetDbCache("PRIBEZA_DBINFO");
            if (dt != null)
            {
                string strExpr = "代码='" + dbcode.Replace("'", "''") + "'";
                DataRow[] drs = dt.Select(strExpr);
                if ((drs.Length > 0) && (drs[0]["表类型"].ToString() == "L"))
                {
                    strDbName = drs[0]["视图名称"].ToString();
                }
            }
            return strDbName;
        }

        /// <summary>
        /// For an L table, appends "(V.F&gt;='S' and V.F&lt;='E') or " with the field qualified by
        /// the view name V. For other types it appends "V.题名=* or " whenever either date is set. An
        /// L table with an empty field adds nothing.
        /// </summary>
        private void ConstructDateCondition(string strDbName, string strType, string strField)
        {
            if (strType == "L")
            {
                if ((strField != null) && (strField != ""))
                {
                    strField = strDbName + "." + strField;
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
            else if ((this._strStartDate.Length > 0) || (this._strEndDate.Length > 0))
            {
                this._strDateCondition = this._strDateCondition + strDbName + ".题名=* or ";
            }
        }

        /// <summary>
        /// Parses '|'-separated entries of the form "code:c1;c2". Each entry becomes "V.&lt;navi
        /// field&gt;='c1?'+'c2?'" for the L view V named by the code, and the entries are joined
        /// with " or "; entries without ':' are skipped. Example: "D:a;b;" with D mapped to view V
        /// gives " V.专题子栏目代码='a?'+'b?'", followed by the terms GetAllNavi adds.
        /// </summary>
        private string GetNaviList(string navilist)
        {
            string strNavi = "";
            string[] sNavi = navilist.Split(new char[] { '|' });
            if (sNavi == null)
            {
                return "";
            }
            string strNaviDB = "";
            for (int i = 0; i < sNavi.Length; i++)
            {
                if (sNavi[i].IndexOf(":") > -1)
                {
                    string sdbcode = sNavi[i].Substring(0, sNavi[i].IndexOf(":"));
                    string sDb = this.GetDbName(sdbcode);
                    strNaviDB = strNaviDB + sDb + ",";
                    string sCodes = sNavi[i].Substring(sNavi[i].IndexOf(":") + 1);
                    if ((sCodes != null) && (sCodes.Length != 0))
                    {
                        // Each ';' closes a code with '?' and separates it from the next by '+'.
                        // The '+' left by a trailing ';' is removed so that QuoteCodes gets no
                        // empty last part.
                        sCodes = sCodes.Replace(";", "?+");
                        if (sCodes[sCodes.Length - 1] == '+')
                        {
                            sCodes = sCodes.Substring(0, sCodes.Length - 1);
                        }
                        if (i == 0)
                        {
                            strNavi = strNavi + " " + sDb + "." + this._strNaviField + "=" + QuoteCodes(sCodes);
                        }
                        else
                        {
                            strNavi = strNavi + " or " + sDb + "." + this._strNaviField + "=" + QuoteCodes(sCodes);
                        }
                    }
                }
            }
            // Adds an "or V.<field>=*" term for every view in _strDBList that has no entry in this
            // list.
            strNavi = strNavi + this.GetAllNavi(strNaviDB);
            return strNavi;
        }

        /// <summary>
        /// Wraps each '+'-separated part in single quotes and doubles quotes inside it, so "a+b'c"
        /// becomes "'a'+'b''c'" and an empty input yields "''".
        /// </summary>
        private static string QuoteCodes(string codes)
        {
            string[] parts = codes.Split(new char[] { '+' });
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = "'" + parts[i].Replace("'", "''") + "'";
            }
            return string.Join("+", parts);
        }

        /// <summary>
        /// Membership is tested with IndexOf on the comma-joined list of navigation views rather
        /// than by exact name comparison.
        /// </summary>
        private string GetAllNavi(string strdb)
        {
            string res = "";
            string[] DB = this._strDBList.Split(new char[] { ',' });
            if (DB == null)
            {
                return "";
            }
            for (int i = 0; i < DB.Length; i++)
            {
                if (strdb.IndexOf(DB[i]) == -1)
                {
                    res = res + " or " + DB[i] + "." + this._strNaviField + "=*";
                }
            }
            return res;
        }

        /// <summary>
        /// "select" is used only when the list holds a single view and either there are no U views
        /// or iFlag is 1 with a row limit; every other case uses "VARSELECT". A positive iCount
        /// produces "top N * from" and ignores _strFields, so iFlag 2, iCount 10 and view A give
        /// "VARSELECT top 10 * from A WHERE ".
        /// </summary>
        private string GetSqlHead(string dbView, int iCount, int iFlag)
        {
            StringBuilder builder = new StringBuilder("");
            if ((iFlag == 0) || ((iFlag == 1) && (iCount > 0)))
            {
                if (this._strDBList.IndexOf(",") == -1)
                {
                    builder.Append("select");
                }
                else
                {
                    builder.Append("VARSELECT");
                }
            }
            else
            {
                builder.Append("VARSELECT");
            }
            if (iCount == 0)
            {
                builder.Append(this._strFields + " from ");
            }
            else
            {
                builder.Append(" top ");
                builder.AppendFormat("{0}", iCount);
                builder.Append(" * from ");
            }
            builder.Append(dbView);
            builder.Append(" WHERE ");
            return builder.ToString();
        }

        /// <summary>
        /// Builds up to two navigation filters joined with " and ", one from
        /// _strNaviCode/_strNaviField and one from _strNaviCode2/_strNaviField2. Each takes either
        /// the 语义树条码 form or the quoted "field='c?'+'d?' " form.
        /// </summary>
        private string GetSqlNavi(ref bool bExistCondition)
        {
            StringBuilder builder = new StringBuilder("");
            if ((this._strNaviCode != null) && (this._strNaviCode != ""))
            {
                if (bExistCondition)
                {
                    builder.Append(" and ");
                }
                // Comma-separated codes that contain '$' lose their first character and are
                // matched on 主题词; the rest are matched on 语义树条码. So "$k,t" gives "(主题词='k' or
                // 语义树条码='t') ".
                if (this._strNaviField == "语义树条码")
                {
                    builder.Append("(");
                    string[] sCode = this._strNaviCode.Split(new char[] { ',' });
                    string mainKey = string.Empty;
                    string newKey = string.Empty;
                    for (int i = 0; i < sCode.Length; i++)
                    {
                        if (sCode[i].IndexOf("$") != -1)
                        {
                            mainKey = mainKey + sCode[i].Substring(1) + "+";
                        }
                        else
                        {
                            newKey = newKey + sCode[i] + "+";
                        }
                    }
                    if (mainKey != string.Empty)
                    {
                        if (newKey != string.Empty)
                        {
                            builder.Append("主题词=" + QuoteCodes(mainKey.Trim('+')) + " or ");
                        }
                        else
                        {
                            builder.Append("主题词=" + QuoteCodes(mainKey.Trim('+')));
                        }
                    }
                    if (newKey != string.Empty)
                    {
                        builder.Append("语义树条码=" + QuoteCodes(newKey.Trim('+')));
                    }
                    builder.Append(") ");
                    bExistCondition = true;
                }
                else
                {
                    builder.Append(this._strNaviField);
                    builder.Append("='");
                    string strtemp = this._strNaviCode.Replace("'", "''").Replace("+", "?'+'");
                    strtemp = strtemp.Replace(",", "?'+'");
                    builder.Append(strtemp);
                    builder.Append("?' ");
                    bExistCondition = true;
                }
            }
            // The second code set is handled the same way, with _strNaviField2 choosing the form.
            if ((this._strNaviCode2 != null) && (this._strNaviCode2 != ""))
            {
                if (bExistCondition)
                {
                    builder.Append(" and ");
                }
                if (this._strNaviField2 == "语义树条码")
                {
                    builder.Append("(");
                    string[] sCode = this._strNaviCode2.Split(new char[] { ',' });
                    string mainKey = string.Empty;
                    string newKey = string.Empty;
                    for (int i = 0; i < sCode.Length; i++)
                    {
                        if (sCode[i].IndexOf("$") != -1)
                        {
                            mainKey = mainKey + sCode[i].Substring(1) + "+";
                        }
                        else
                        {
                            newKey = newKey + sCode[i] + "+";
                        }
                    }
                    if (mainKey != string.Empty)
                    {
                        if (newKey != string.Empty)
                        {
                            builder.Append("主题词=" + QuoteCodes(mainKey.Trim('+')) + " or ");
                        }
                        else
                        {
                            builder.Append("主题词=" + QuoteCodes(mainKey.Trim('+')));
                        }
                    }
                    if (newKey != string.Empty)
                    {
                        builder.Append("语义树条码=" + QuoteCodes(newKey.Trim('+')));
                    }
                    builder.Append(") ");
                    bExistCondition = true;
                }
                else
                {
                    builder.Append(this._strNaviField2);
                    builder.Append("='");
                    string strtemp = this._strNaviCode2.Replace("'", "''").Replace("+", "?'+'");
                    strtemp = strtemp.Replace(",", "?'+'");
                    builder.Append(strtemp);
                    builder.Append("?' ");
                    bExistCondition = true;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// With navigation codes set, replaces the view list by names built from each view's 来源描述
        /// value and each class alias returned by a query on the navigation table that navi.xml
        /// configures for _strDBCatalog. Sources "S1,S2" and aliases a then b give
        /// "S1_a,S2_a,S1_b,S2_b". A missing cache, row, config node or record set, or an empty
        /// result, returns _strDBList unchanged.
        /// </summary>
        private string GetUspSubTable(string dblist)
        {
            if ((this._strNaviCode != null) && (this._strNaviCode != ""))
            {
                Search search = new Search();
                RecordSet rstemp = null;
                DataTable dt = DbCacheHandler.GetDbCache("PRIBEZA_DBINFO");
                if (dt == null)
                {
                    return this._strDBList;
                }
                string[] dbs = dblist.Split(',');
                StringBuilder sbTemp = new StringBuilder();
                for (int i = 0; i < dbs.Length; i++)
                {
                    if (i == 0)
                    {
                        sbTemp.AppendFormat(" 视图名称='{0}' ", dbs[i].Replace("'", "''"));
                    }
                    else
                    {
                        sbTemp.AppendFormat(" or 视图名称='{0}' ", dbs[i].Replace("'", "''"));
                    }
                }
                DataRow[] drs = dt.Select(sbTemp.ToString());
                if (drs.Length == 0)
                {
                    return this._strDBList;
                }
                string strWhere = string.Empty;
                foreach (DataRow dr in drs)
                {
                    strWhere = strWhere + "," + dr["来源描述"].ToString();
                }
                string strSQL = string.Empty;
                strWhere = strWhere.Substring(1, strWhere.Length - 1);
                string dbName = null;
                // The catalog node's "DbName" attribute names the table that holds class codes and
                // aliases, and the node must carry that attribute.
                XmlNode node = Config.GetNodeByCatalogName("gb", Type.Navi, "navi.xml", "SCDB", this._strDBCatalog);
                if (node != null)
                {
                    dbName = node.Attributes["DbName"].Value;
                }
                else
                {
                    return this._strDBList;
                }
                // Commas in the navigation codes become '+', so QuoteCodes quotes each code
                // separately.
                strSQL = "select * from " + dbName + " where Sys_fld_class_code =" + QuoteCodes(this._strNaviCode.Replace(",", "+"));
                search.SqlSearch(strSQL, ref rstemp, false, false);
                if (rstemp == null)
                {
                    return this._strDBList;
                }
                rstemp.MoveFirst();
                string strRes = "";
                while (!rstemp.IsEOF())
                {
                    // All sources are paired with the current record's alias before the loop moves
                    // to the next record.
                    string[] sTemp = strWhere.Split(',');
                    for (int j = 0; j < sTemp.Length; j++)
                    {
                        strRes = strRes + "," + sTemp[j] + "_" + rstemp.GetValue("sys_fld_class_alias");
                    }
                    rstemp.MoveNext();
                }
                rstemp.Close();
                if (strRes.Length == 0)
                {
                    return this._strDBList;
                }
                strRes = strRes.Substring(1, strRes.Length - 1);
                return strRes;
            }
            return this._strDBList;
        }

        /// <summary>
        /// Set before GetCondition as codes or view names; GetDbView overwrites it with the
        /// resolved view list.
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

        /// <summary>
        /// When U views exist, these codes choose the sub-tables in GetUspSubTable instead of
        /// filtering the WHERE clause.
        /// </summary>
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
        /// The value 语义树条码 switches GetSqlNavi to the 主题词/语义树条码 form. GetNaviList and GetAllNavi
        /// also use this value as the column name.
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

        /// <summary>
        /// Read by GetDbView only when strDBList is empty, and by GetUspSubTable to find the
        /// navi.xml node.
        /// </summary>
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
        /// Appended directly after "select" or "VARSELECT" in GetSqlHead, so it needs a leading
        /// space like the default " * ". It is ignored when a row count is given.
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

        public bool IsSaveTable
        {
            set
            {
                this._bSaveTable = value;
            }
        }

        /// <summary>
        /// Expects the "code:c1;c2|code2:..." format that GetNaviList parses.
        /// </summary>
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

        /// <summary>
        /// Chooses between the full-text and abstract view columns in GetDbView; it defaults to
        /// FullText.
        /// </summary>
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
