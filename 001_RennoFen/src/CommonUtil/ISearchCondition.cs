namespace CommonUtil
{

	/// <summary>
	/// 库类型
	/// </summary>
	public enum DBViewTypes
	{
		FullText=0,
		Abstract=1
	}
	/// <summary>
	/// WebLanguage---支持的字符集类型
	/// 需要开发者注意的是，由于GB中几个代码段，
	/// 和港台的几个代码段是不一致的
	/// 所以架构上最好有以下几种方式来获取各字符集内容：
	/// 1.运行时引入外部代码页--所有内容建议是Unicode(如果做不到，那就必须得有一个或多个转为Unicode的库类)
	/// 2.Web层到字符集的映射
	/// </summary>
	public enum WebLanguage
	{
		GB,		
		EN,		//缺省的后台是英文输出的
		BG,
		GER,
		FRA,
		JAN,
		KOR,
		None
	}

	/// <summary>
	/// 与界面目标有关
	/// </summary>
	public enum Type
	{
		search,//检索编辑框
		recommend,	//推荐
		Navi,//导航
		List,//列表
		Group,//分组
		grid,//grid
		Digital//文摘
	}

	/// <summary>
	/// A search request as passed to the search engine. All criteria are strings, and their format
	/// is defined by the implementers.
	/// </summary>
	public interface ISearchCondition
	{
		//获取库群列表
		string strDBList 
		{
			set;
			get;
		}

		//获取传过来的条件字符串
		string strCondition
		{
			set;
			get;
		}
  
		//获取起始日期
		string strStartDate
		{
			set;
			get;
		}

		// 获取结束日期
		string strEndDate	
		{
			set;
			get;
		}

		// 获取起始年
		string strStartYear 
		{
			set;
			get;
		}

		// 获取结束年
		string strEndYear 
		{
			set;
			get;
		}

		// 获取排序字段
		string strOrderby 
		{
			set;
			get;
		}

		// 获取分组字段
		string strGroupby 
		{
			set;
			get;
		}

		//获取排序方式
		bool bIsAsc 
		{
			set;
			get;
		}

		//获取检索方式
		bool bIsCount 
		{
			set;
			get;
		}

		// 获取导航代码
		string strNaviCode 
		{
			set;
			get;
		}

		// 获取导航字段
		string strNaviField 
		{
			set;
			get;
		}

		// 获取交叉导航代码
		string strNaviCode2 
		{
			set;
			get;
		}

		// 获取交叉导航字段
		string strNaviField2 
		{
			set;
			get;
		}

		// 获取数据源类型
		string strDBCatalog
		{
			set;
			get;
		}
		string strSourceType
		{
			set;
			get;
		}
    
		/// <summary>
		///  字段
		/// </summary>
		string strFields
		{
			set;
			get;
		}

		/// <summary>
		/// 导航编码列表
		/// </summary>
		string strNaviList 
		{
			set;
			get;
		}

		//传过来的当前语言类型
		//绑定翻译相关的表达式转换使用。
		WebLanguage WebLanguage
		{
			set;
			get;
		}

		DBViewTypes DBViewType
		{
			set;
			get;
		}

		string GetCondition(int count);
		/// <summary>
		/// The three database names and the flag are returned through ref parameters.
		/// </summary>
		string GetDbView(ref string MainDB,ref string DupDB,ref string UspDB,ref int iFlag);
	}
}
