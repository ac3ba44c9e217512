/*
 * Holds the progress state that all downloaders share: the bar's minimum, maximum and current
 * values, the status text, and byte counters. Subclasses update curSize and totalSize and then
 * call SetProValue, while a UI can poll the public static properties. Initial resets everything
 * before a new run.
 */
using System.IO;

namespace UpdateUtil
{
	/// <summary>
	/// 下载过程中所使用的数据和配置信息
	/// </summary>
	public class DownloadInfo
	{
		private static int proMaxValue = 100;
		/// <summary>
		/// 进度条的最大值
		/// </summary>
		public static int ProMaxValue
		{
			get
			{
				return proMaxValue;
			}
			set
			{
				proMaxValue = value;
			}
		}

		private static int proMinValue = 0;
		/// <summary>
		/// 进度条的最小值
		/// </summary>
		public static int ProMinValue
		{
			get
			{
				return proMinValue;
			}
			set
			{
				proMinValue = value;
			}
		}

		private static int proCurValue = 0;
		/// <summary>
		/// 进度条的当前值
		/// </summary>
		public static int ProCurValue
		{
			get
			{
				return proCurValue;
			}
			set
			{
				proCurValue = value;
			}
		}

		protected static string curOperate = null;
		/// <summary>
		/// 下载过程中的当前操作的提示
		/// </summary>
		public static string CurOperate
		{
			get
			{
				return curOperate;
			}
			set
			{
				curOperate = value;
			}
		}

		#region protected static void SetProValue()
		/// <summary>
		/// 根据所有下载文件的长度总和与已经下载的总文件长度来设置进度条的值
		/// </summary>
		protected static void SetProValue()
		{
			// Without a positive total the ratio has no meaning, so the current value is left as
			// it was.
			if (totalSize <= 0)
				return;
			// Scales curSize/totalSize linearly onto the range. For example, 512 of 2048 bytes
			// with range 0..100 gives 0.25 * 100 + 0 = 25. Results above the maximum are capped at
			// the maximum.
			int tempValue = (int)(curSize / (totalSize * 1.0) * (proMaxValue - proMinValue) + proMinValue);
			if (tempValue > proMaxValue)
				proCurValue = proMaxValue;
			else
				proCurValue = tempValue;
		}
		#endregion

		protected static long curSize = 0;
		protected static long totalSize = 0;
		#region protected static string GetStoredFileFullName(...)
		/// <summary>
		/// 获取存储下载数据的文件全名
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		protected static string GetStoredFileFullName(string fileName)
		{
			//存储文件的目录
			string dir = UpdateConfig.StartPath + "temp";
			if (!Directory.Exists(dir))
				Directory.CreateDirectory(dir);

			//存储文件的全名，若已存在，则删除存储文件
			string fullName = dir + "\\" + fileName;
			// Any earlier file of the same name is deleted, then an empty file is created and
			// closed, so callers always get an existing, empty file.
			if (File.Exists(fullName))
				File.Delete(fullName);
			FileStream fs = File.Create(fullName);
			fs.Close();

			return fullName;
		}
		#endregion

		#region protected static void Initial()
		protected static void Initial()
		{
			proMaxValue = 100;
			proMinValue = 0;
			proCurValue = 0;
			curOperate = null;
			curSize = 0;
			totalSize = 0;
		}
		#endregion
	}
}
