/*
 * Tests BasicCondition.GetCondition, which puts fields, a database list, a condition, a date
 * range, navigation codes and an order into one select statement. It also tests SqlParser, which
 * splits a statement into table, condition, order and addition parts and turns a condition into
 * readable Chinese text. The expected strings are compared whole, so the doubled spaces, leading
 * spaces and upper-casing they show are part of the behaviour being pinned down.
 */
using CommonUtil;
using Xunit;

namespace CommonUtil.Tests
{
    // Building a search statement, splitting it and describing its condition.
    public class SearchStatementTests
    {
        /// <summary>
        /// Sets only the database list and the condition text; each test adds the other fields its
        /// case needs.
        /// </summary>
        private static BasicCondition Condition(string dbList, string condition)
        {
            BasicCondition c = new BasicCondition();
            c.strDBList = dbList;
            c.strCondition = condition;
            return c;
        }

        [Fact]
        public void GetConditionJoinsFieldsDatabasesConditionDatesNavigationAndOrder()
        {
            BasicCondition c = Condition("CJFD,CDMD", "题名='计算机'");
            c.strFields = "题名,作者";
            c.strStartDate = "2001-01-01";
            c.strEndDate = "2005-12-31";
            c.strNaviCode = "A001+B'02";
            c.strOrderby = "出版日期";
            // Traced: the fields give select 题名,作者, and the dates become a 出版日期 range. With no
            // navigation field set, each '+'-separated code goes against 专题子栏目代码, quoted with ?
            // appended and its apostrophe doubled, so B'02 becomes 'B''02?'. An order that is not
            // ascending adds desc.
            Assert.Equal("select 题名,作者 from CJFD,CDMD where 题名='计算机' and ((出版日期>='2001-01-01' and 出版日期<='2005-12-31') )"
                + " and 专题子栏目代码='A001?'+'B''02?'  order by 出版日期 desc", c.GetCondition(0));
        }

        [Fact]
        public void GetConditionRules()
        {
            // An empty database list gives no statement.
            Assert.Equal("", Condition(" ", "x").GetCondition(0));

            // One end of the date range, with no condition before it.
            BasicCondition end = Condition("CJFD", "");
            end.strEndDate = "2005";
            // With no fields the statement selects *, and with only an end date the range holds
            // just 出版日期<=.
            Assert.Equal("select * from CJFD where ((出版日期<='2005') )", end.GetCondition(0));

            // 行业代码 prefixes each navigation code with the first 总库分类码 of the condition.
            BasicCondition trade = Condition("CJFD", "总库分类码='A?' and 题名='x'");
            trade.strNaviField = "行业代码";
            trade.strNaviCode = "01+02";
            // The 总库分类码 value A? drops its ? and gains _ to give the prefix A_, so codes 01 and 02
            // become 'A_01?' and 'A_02?'.
            Assert.Equal("select * from CJFD where 总库分类码='A?' and 题名='x' and 行业代码='A_01?'+'A_02?' ", trade.GetCondition(0));

            // Ascending and relevant orders get no desc.
            BasicCondition asc = Condition("CJFD", "a='1'");
            asc.strOrderby = "py";
            asc.bIsAsc = true;
            Assert.Equal("select * from CJFD where a='1' order by py", asc.GetCondition(0));
            BasicCondition relevant = Condition("CJFD", "a='1'");
            relevant.strOrderby = "relevant";
            Assert.Equal("select * from CJFD where a='1' order by relevant", relevant.GetCondition(0));
        }

        [Fact]
        public void SqlParserSplitsTheStatement()
        {
            // The parser upper-cases the statement and keeps the spaces around each part, so the
            // table comes out as " CJFD " and the order as " PY".
            SqlParser parser = new SqlParser("select * from cjfd where ti='x' order by py");
            Assert.Equal(" CJFD ", parser.m_TableName);
            // The condition comes from the statement given to the constructor, not from the
            // argument.
            Assert.Equal(" TI='X' ", parser.GetCondition("ignored"));
            Assert.Equal(" PY", parser.m_OrderBy);
        }

        [Fact]
        public void SqlParserSplitsEachShape()
        {
            // A condition that ends the statement has no trailing space; one cut off by a later
            // clause keeps the space before that clause.
            Assert.Equal(" X=1", new SqlParser("select * from a where x=1").GetCondition(""));

            SqlParser groupOrder = new SqlParser("select * from a where x=1 group by g order by o");
            Assert.Equal(" X=1 ", groupOrder.GetCondition(""));
            Assert.Equal(" O", groupOrder.m_OrderBy);

            SqlParser orderGroup = new SqlParser("select * from a where x=1 order by o group by g");
            // Whichever of GROUP BY and ORDER BY comes first, the condition stops there, and the
            // order runs to the next clause or to the end.
            Assert.Equal(" X=1 ", orderGroup.GetCondition(""));
            Assert.Equal(" O ", orderGroup.m_OrderBy);

            SqlParser groupOnly = new SqlParser("select * from a where x=1 group by g");
            Assert.Equal(" X=1 ", groupOnly.GetCondition(""));
            // With no ORDER BY, m_OrderBy is an empty string rather than null.
            Assert.Equal("", groupOnly.m_OrderBy);

            // A VARSELECT statement may end in a WITH clause, which is kept whole, keyword
            // included, as m_Addition.
            SqlParser with = new SqlParser("VARSELECT * FROM A WHERE X=1 WITH R=1");
            Assert.Equal(" X=1 ", with.GetCondition(""));
            Assert.Equal("WITH R=1", with.m_Addition);

            SqlParser orderWith = new SqlParser("VARSELECT * FROM A WHERE X=1 ORDER BY O WITH R");
            Assert.Equal(" X=1 ", orderWith.GetCondition(""));
            Assert.Equal(" O ", orderWith.m_OrderBy);
            Assert.Equal("WITH R", orderWith.m_Addition);

            // Keywords inside a quoted value don't split it; ORDER or GROUP may come without WITH.
            SqlParser quoted = new SqlParser("select * from a where ti='blood group' order by py");
            Assert.Equal(" TI='BLOOD GROUP' ", quoted.GetCondition(""));
            Assert.Equal(" PY", quoted.m_OrderBy);
            SqlParser quotedWith = new SqlParser("VARSELECT * FROM A WHERE TI='WORK WITH DATA' WITH R=1");
            Assert.Equal(" TI='WORK WITH DATA' ", quotedWith.GetCondition(""));
            Assert.Equal("WITH R=1", quotedWith.m_Addition);
            Assert.Equal(" O", new SqlParser("VARSELECT * FROM A WHERE X=1 ORDER BY O").m_OrderBy);
            Assert.Equal(" X=1 ", new SqlParser("VARSELECT * FROM A WHERE X=1 GROUP BY G").GetCondition(""));

            // A parser built empty parses the statement given to GetCondition.
            Assert.Equal(" B=2", new SqlParser().GetCondition("select * from a where b=2"));
        }

        [Fact]
        public void StatementPartsAreReadOut()
        {
            // GetDbList lower-cases the list and needs a WHERE after it; with no FROM or no WHERE
            // it gives "".
            Assert.Equal("cjfd,cdmd", SqlParser.GetDbList("select * from CJFD,CDMD where ti=x"));
            Assert.Equal("", SqlParser.GetDbList("select *"));
            Assert.Equal("", SqlParser.GetDbList("select * from cjfd"));
            Assert.Equal("ti,au", SqlParser.GetSearchFields("SELECT ti,au FROM cjfd where x"));
            Assert.Equal("", SqlParser.GetSearchFields("short"));
            // Fields joined by & each get the value in a condition joined by or, so ti&ab=cancer
            // becomes ti=cancer or ab=cancer with a trailing space; null gives "".
            Assert.Equal("ti=cancer or ab=cancer ", SqlParser.SplitMultiFieldsSql("ti&ab=cancer"));
            Assert.Equal("", SqlParser.SplitMultiFieldsSql(null));
        }

        [Fact]
        public void ParseConditionDescribesTheCondition()
        {
            // and and or become 并且 and 或者 and the quotes are dropped; a % operator makes the
            // suffix 模糊匹配 instead of 精确匹配.
            Assert.Equal("al=运动 并且 al=心理 (精确匹配)", SqlParser.ParseCondition("al='运动' and al='心理'", ""));
            Assert.Equal("ti=x 或者 ti=y (模糊匹配)", SqlParser.ParseCondition("ti % 'x' or ti='y'", ""));
            // $ 5 becomes (5) after the value and not becomes 不包含, and the doubled parentheses in
            // the next case collapse to one pair.
            Assert.Equal("(al=运动(5)) 并且 (al=心理) (精确匹配)", SqlParser.ParseCondition("(al='运动' $ 5) and (al='心理')", ""));
            Assert.Equal("(al=运动(5)) 不包含 (al=心理) (精确匹配)", SqlParser.ParseCondition("( (al=运动$5) ) not (al=心理)", ""));
            // /SEN and /NEAR, with their numbers, join the two words with 、 and add 在同一段中 or
            // 在同一句中.
            Assert.Equal("al=a、b 在同一段中 (精确匹配)", SqlParser.ParseCondition("al='a /SEN 01 b'", ""));
            Assert.Equal("al=a、b 在同一句中 (精确匹配)", SqlParser.ParseCondition("al='a /NEAR 05 b'", ""));
            // The value xls is described as 中英文扩展 rather than shown as it stands.
            Assert.Equal("ti=中英文扩展 (精确匹配)", SqlParser.ParseCondition("ti='xls'", ""));
            // Blank input comes back as two spaces.
            Assert.Equal("  ", SqlParser.ParseCondition(" ", ""));
        }
    }
}
