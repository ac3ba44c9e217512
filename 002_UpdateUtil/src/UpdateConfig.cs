/*
 * Reads and writes the update settings file, updateConfig.xml, through XmlConfigUtil. By default
 * the file sits in the application domain directory; LoadConfigXml(string) points the class at
 * another file and clears the cached state. Every getter and setter first calls the private
 * LoadConfigXml, which creates the folder, and a skeleton file if needed, and opens it only once.
 * The two download URL properties cache their first non-empty result. They prefer a valid main
 * address, then a valid backup address, then any non-empty text.
 */
using System;
using System.IO;
using System.Text;

using CommonUtil;

namespace UpdateUtil
{
	/// <summary>
	/// 获取和设置updateConfig.xml节点值。
	/// </summary>
	public static class UpdateConfig
	{
		#region config "UpdateConfig";

		/// <summary>
		/// These static values are set when the class is first used. filePath is startPath plus the
		/// file name, joined by plain concatenation.
		/// </summary>
		private static string startPath = AppConfig.CurrentDomainDirectory;
		private static string filePath = startPath + "updateConfig.xml";
		private static CommonUtil.XmlConfigUtil _config = null;
		#endregion
		#region public static string StartPath
		public static string StartPath
		{
			get
			{
				// Always returns the path with a trailing backslash, so C:\App becomes C:\App\; a
				// null path stays null.
				if (startPath != null && !startPath.EndsWith("\\"))
				{
					return startPath + "\\";
				}

				return startPath;
			}
		}
		#endregion
		#region public void LoadConfigXml(string updateConfigFile)
		/// <summary>
		/// 加载指定的升级配置文件
		/// </summary>
		/// <param name="updateConfigFile"></param>
		public static void LoadConfigXml(string updateConfigFile)
		{
			if (updateConfigFile == null)
			{
				throw new Exception("升级信息配置文件名不能为空");
			}

			if (!File.Exists(updateConfigFile))
			{
				throw new Exception("指定升级信息配置文件不存在");
			}

			//设置STARTPATH	
			FileInfo f = new FileInfo(updateConfigFile);
			// FileInfo.DirectoryName has no trailing backslash; StartPath adds one when it is
			// read.
			startPath = f.DirectoryName;
			filePath = f.FullName;

			//设置_config
			_config = null;
			// Clearing _config and the cached URLs makes the next access read the newly chosen
			// file.
			downloadUpdatefileListUrl = null;
			downloadUpdatefileUrl = null;
			LoadConfigXml();
		}
		#endregion
		#region private void LoadConfigXml()
		/// <summary>
		/// 加载配置文件的内容
		/// </summary>
		private static void LoadConfigXml()
		{
			// _config is loaded once and then reused; only LoadConfigXml(string) clears it.
			if (_config == null)
			{
				//判断文件夹是否存在，若不存在则创建 
				if (!Directory.Exists(startPath))
				{
					Directory.CreateDirectory(startPath);
				}

				//判断文件是否存在，若不存在则创建 
				if (!File.Exists(filePath))
				{
					// A missing file is replaced by a skeleton whose proCode, curVer and URL nodes
					// are empty.
					CreateConfigXml(filePath, "", "", "", "");
				}

				Util.SetFileAttribute(filePath);

				_config = new XmlConfigUtil(filePath);
			}
		}
		#endregion
		#region private void CreateConfigXml(string fileName)
		/// <summary>
		/// 创建配置文件
		/// </summary>
		/// <param name="fileName"></param>
		private static void CreateConfigXml(string fileName, string proCode, string curVer, string updatefileListUrl, string updatefileUrl)
		{
			//构建回车与tab符
			string enter = "\r\n";
			string tab = "	";
			string tab2 = tab + tab;
			string tab3 = tab + tab + tab;

			StringBuilder str = new StringBuilder();

			// Overwrites the whole file (append is false) and writes it as UTF-8.
			StreamWriter sw = new StreamWriter(fileName, false, Encoding.UTF8);
			str.Append(@"<?xml version=""1.0"" encoding=""utf-8"" ?>" + enter);
			str.Append(@"<Config>" + enter);

			//构建产品代码
			str.Append(tab + @"<proCode>" + enter);
			// Each value goes on its own indented line between its tags, which is why
			// GetConfigValue trims line breaks, tabs and spaces.
			if (proCode != null)
				str.Append(tab2 + proCode + enter);
			str.Append(tab + @"</proCode>" + enter);

			//构建客户端当前版本
			str.Append(tab + @"<curVer>" + enter);
			if (curVer != null)
				str.Append(tab2 + curVer + enter);
			str.Append(tab + @"</curVer>" + enter);

			//构建客户端单个升级文件信息下载地址
			str.Append(tab + @"<download>" + enter);

			//服务器上升级文件列表数据的地址
			str.Append(tab2 + "<updatefileListUrl>" + enter);
			if (updatefileListUrl != null)
				str.Append(tab3 + updatefileListUrl + enter);
			str.Append(tab2 + "</updatefileListUrl>" + enter);

			//服务器上升级文件的地址
			str.Append(tab2 + "<updatefileUrl>" + enter);
			if (updatefileUrl != null)
				str.Append(tab3 + updatefileUrl + enter);
			str.Append(tab2 + "</updatefileUrl>" + enter);

			str.Append(tab + @"</download>" + enter);

			str.Append(@"</Config>" + enter + enter);

			sw.WriteLine(str.ToString());
			sw.Close();
		}
		#endregion
		#region public string GetConfigValue(string name)
		/// <summary>
		/// 根据给定名值获取其节点的值（若有子节点，则用“.“隔开名值）
		/// </summary>
		/// <param name="name">"pages.index.login"、"pages.welcome"</param>
		/// <returns></returns>
		public static string GetConfigValue(string name)
		{
			LoadConfigXml();

			// Nested nodes are named with dots, so download.updatefileListUrl reaches
			// <updatefileListUrl> inside <download>.
			string s = _config.GetXmlConfig(name);
			if (s != null)
				s = s.TrimEnd('\n', '\t', '\r', ' ').TrimStart('\n', '\t', '\r', ' ');
			return s;
		}
		#endregion

		#region public void SetConfigValue(string name, string configValue)
		/// <summary>
		/// 根据给定名值设置其节点的值（若有子节点，则用“.“隔开名值）
		/// </summary>
		/// <param name="name">"pages.index.login"、"userName"</param>
		/// <param name="configValue">节点的值</param>
		public static void SetConfigValue(string name, string configValue)
		{
			LoadConfigXml();

			_config.SaveXmlConfig(name, configValue);
		}
		#endregion



		#region public static string CurVersioin
		private static string curVersion;
		/// <summary>
		/// 客户端当前版本
		/// </summary>
		public static string CurVersioin
		{
			get
			{
				// Read again from the file on every access. An empty or missing value yields
				// "0.00", which the file list request then sends.
				curVersion = GetConfigValue("curVer");
				if (curVersion != null && curVersion.Trim().Length > 0)
				{
					return curVersion.Trim();
				}
				else
				{
					return "0.00";
				}
			}
			set
			{
				SetConfigValue("curVer", value);
			}
		}
		#endregion
		#region public static string ProCode
		private static string proCode;
		/// <summary>
		/// 产品代码
		/// </summary>
		public static string ProCode
		{
			get
			{
				// Not cached: each read goes back to the file, and the result may be null.
				proCode = GetConfigValue("proCode");
				return proCode;
			}
			set
			{
				SetConfigValue("proCode", value);
			}
		}
		#endregion

		#region public static string DownloadUpdatefileListUrl
		private static string downloadUpdatefileListUrl;
		/// <summary>
		/// 服务器上升级文件列表数据的地址
		/// </summary>
		public static string DownloadUpdatefileListUrl
		{
			get
			{
				// The first non-empty result is cached until LoadConfigXml(string) clears it.
				if (!string.IsNullOrEmpty(downloadUpdatefileListUrl))
				{
					return downloadUpdatefileListUrl;
				}

				string tmp = GetConfigValue("download.updatefileListUrl");
                string tmp2;
				// Tries, in order: a valid main URL, a valid backup URL, a non-empty main value,
				// then a non-empty backup value. For example, an empty main and a valid backup
				// gives the backup. If both are empty, nothing is cached and the lookup runs again
				// next time.
				if (CommonUtil.DataDetect.IsValidUrl(tmp, true))
				{
					downloadUpdatefileListUrl = tmp;
					return downloadUpdatefileListUrl;
				}

				tmp2 = GetConfigValue("download.updatefileListUrlBak");
                if (CommonUtil.DataDetect.IsValidUrl(tmp2, true))
                {
                    downloadUpdatefileListUrl = tmp2;
                    return downloadUpdatefileListUrl;
                }

                if (!string.IsNullOrEmpty(tmp))
                {
                    downloadUpdatefileListUrl = tmp;
                    return downloadUpdatefileListUrl;
                }
                else if (!string.IsNullOrEmpty(tmp2))
                {
                    downloadUpdatefileListUrl = tmp2;
                    return downloadUpdatefileListUrl;
                }

                return downloadUpdatefileListUrl;
			}
		}
		#endregion

		#region public static string DownloadUpdatefileUrl
		private static string downloadUpdatefileUrl;
		/// <summary>
		/// 服务器上升级文件的地址
		/// </summary>
		public static string DownloadUpdatefileUrl
		{
			get
			{
				if (!string.IsNullOrEmpty(downloadUpdatefileUrl))
				{
					return downloadUpdatefileUrl;
				}

				// Uses the same order and caching as DownloadUpdatefileListUrl, reading the
				// updatefileUrl and updatefileUrlBak nodes.
				string tmp = GetConfigValue("download.updatefileUrl");
                if (CommonUtil.DataDetect.IsValidUrl(tmp, true))
                {
                    downloadUpdatefileUrl = tmp;
                    return downloadUpdatefileUrl;
                }
				string tmp2 = GetConfigValue("download.updatefileUrlBak");
                if (CommonUtil.DataDetect.IsValidUrl(tmp2, true))
                {
                    downloadUpdatefileUrl = tmp2;
                    return downloadUpdatefileUrl;
                }

                if (!string.IsNullOrEmpty(tmp))
                {
                    downloadUpdatefileUrl = tmp;
                    return downloadUpdatefileUrl;
                }
                else if (!string.IsNullOrEmpty(tmp2))
                {
                    downloadUpdatefileUrl = tmp2;
                    return downloadUpdatefileUrl;
                }

                return downloadUpdatefileUrl;
			}
		}
		#endregion

	}
}
