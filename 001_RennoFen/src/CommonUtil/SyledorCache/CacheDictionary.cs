namespace CommonUtil.SyledorCache
{
	/// <summary>
	/// The names match the cachename values documented on SysCacheHandler.Add.
	/// </summary>
	public enum CacheDictionay
	{
		DB_DBINFO=0,//数据库类型定义
		DB_DBCATALOG=1,//数据库名称定义
		DB_LIBRARYLIST=2,//库群定义
		CTR_NAVIGROUP=3,//导航定义
		CTR_KNETLISTVIEW=4//列表定义
	}

	public enum CacheGrade
	{
		Application=0,
		Session=1
	}
}
