/*
 * Static helpers for file handling: formatting a byte count for display, and clearing a read-only
 * flag on an existing file.
 */
using System;
using System.IO;
using System.Security.Cryptography;
namespace UpdateUtil
{
	/// <summary>
	/// 工具类
	/// </summary>
	public class Util
	{
		public Util()
		{

		}

        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="fileSize"></param>
        /// <returns></returns>
        public static string GetFileSize(int fileSize)
        {
            string size = "0";
            // Zero or negative sizes return "0" with no unit.
            if (fileSize>0)
            {
                if (fileSize > 0 && fileSize < 1024)
                {
                    size = fileSize.ToString() + " B";
                }
                else if (fileSize >= 1024 && fileSize < 1024 * 1024)
                {
                    // The "n" format gives two decimals with group separators in the current
                    // culture, so 1536 becomes 1.50 K.
                    size = ((Single)fileSize / 1024).ToString("n") + " K";
                }
                else if (fileSize >= 1024 * 1024)
                {
                    size = ((Single)fileSize / (1024 * 1024)).ToString("n") + " M";
                }
            }
            return size;
        }

        /// <summary>
        /// 设置文件属性
        /// </summary>
        /// <param name="fullFileName">文件全路径</param>
        public static void SetFileAttribute(string fullFileName)
        {
            if (File.Exists(fullFileName))
            {
                FileInfo fileInfo = new FileInfo(fullFileName);
                // When ReadOnly is among the flags, every attribute is replaced by Normal, which
                // also clears flags such as Hidden; a missing file is left alone.
                if (fileInfo.Attributes.ToString().IndexOf("ReadOnly") > -1)
                    fileInfo.Attributes = FileAttributes.Normal;
            }
        }
	}
}
