/*
 * Keeps startup values in static fields shared by the whole process. Update.GetInstallFullName
 * builds install paths from AppBasePath, and DownloadUpdateInfo.DownLoad sends Sequence to the
 * server as the seq query value.
 */
namespace UpdateUtil
{
	/// <summary>
	/// 系统启动时的个别参数
	/// </summary>
	public class AppStartupInfo
	{
		private static string startupFile;
		/// <summary>
		/// 系统启动文件
		/// </summary>
		public static string StartupFile
		{
			get
			{
				return startupFile;
			}
			set
			{
				startupFile = value;
			}
		}

		private static string appBasePath;
		/// <summary>
		/// 系统启动目录
		/// </summary>
		public static string AppBasePath
		{
			get
			{
				return appBasePath;
			}
			set
			{
				appBasePath = value;
			}
		}
        /// <summary>
        /// Stays null until set; the seq query value is then empty, because string concatenation
        /// treats null as an empty string.
        /// </summary>
        private static string sequence = null;
        /// <summary>
        /// 渠道号
        /// </summary>
        public static string Sequence
        {
            get
            {
                return sequence;
            }
            set
            {
                sequence = value;
            }
        }
	}
}
