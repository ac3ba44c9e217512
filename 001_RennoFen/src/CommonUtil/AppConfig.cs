using System;

namespace CommonUtil
{
	/// <summary>
	/// 程序运行环境的配置信息
	/// </summary>
	public class AppConfig
	{
		/// <summary>
		/// 程序所在的目录（以目录分隔符结尾）
		/// </summary>
		public static string CurrentDomainDirectory
		{
			get
			{
				return AppDomain.CurrentDomain.BaseDirectory;
			}
		}
	}
}
