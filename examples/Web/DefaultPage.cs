using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using CommonUtil;
using CommonUtil.Resource;
using CommonUtil.SyledorCache;
using CommonUtil.SyledorPage;
using Microsoft.ZJVNET.CommonFunction.CommonUtil;

namespace Example
{
    /// <summary>
    /// A search page as the site builds one: the databases come from its configuration, the words from
    /// its resources, the statement from BasicCondition, and the answer from an HTML template.
    /// </summary>
    public class DefaultPage : Page
    {
        protected Literal title;
        protected CheckBoxList dbs;
        protected TextBox q;
        protected Literal result;

        protected void Page_Load(object sender, EventArgs e)
        {
            XmlCacheHandler.LoadFileToCatch(Config.GetConfigValue("Language"));
            XResource words = new XResource("GB");
            title.Text = words.GetValue("page.xml", "title");
            if (!IsPostBack)
            {
                foreach (XmlNode db in Config.GetNodeByConfig("Search", "", "", "dbs.xml", "GB", "/DataConfiger/db"))
                    dbs.Items.Add(new ListItem(db.InnerText, Config.ReadNodeAttribute(db, "name")));
                CommonUI.BindCheckBoxList(dbs, Request.QueryString["db"] ?? "");
                q.Text = Request.QueryString["q"] ?? "";
            }
            if (q.Text.Trim().Length == 0 || CommonUI.GetListControlSelectdCount(dbs) == 0)
                return;

            BasicCondition condition = new BasicCondition();
            condition.strDBList = CommonUI.ReadCheckBoxList(dbs);
            condition.strCondition = "题名='" + q.Text.Trim().Replace("'", "''") + "'";
            string statement = condition.GetCondition(0);
            ConParam.setParam("Default", Session.SessionID, statement);

            DataTable log = new DataTable();
            log.Columns.Add("SessionID", typeof(string));
            log.Columns.Add("Statement", typeof(string));
            log.Rows.Add(Session.SessionID, statement);

            Dictionary<string, string> values = new Dictionary<string, string>();
            values["label"] = Server.HtmlEncode(words.GetValue("page.xml", "condition"));
            values["condition"] = Server.HtmlEncode(SqlParser.ParseCondition(new SqlParser(statement).GetCondition(statement), ""));
            values["databases"] = Server.HtmlEncode(SqlParser.GetDbList(statement));
            values["statement"] = Server.HtmlEncode(statement);
            values["log"] = Server.HtmlEncode(CommonDatabase.GetInsertSql(log.Rows[0], "SearchLog"));
            result.Text = PageHandler.DisplayHtml(Server.MapPath("skin/GB/result.html"), values);
        }
    }
}
