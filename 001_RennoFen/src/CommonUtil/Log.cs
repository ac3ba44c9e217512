/*
 * Appends timestamped lines to a log file named by the day's date in the program directory, and
 * ignores any failure to write. The exception overload and ErrorHandler both go through
 * WriteLog(string), and ErrorHandler also hands its text back to the caller.
 */
using System;
using System.IO;
using System.Text;

namespace CommonUtil
{
	/// <summary>
	/// 日志：追加写入程序目录下按日期命名的日志文件（yyyyMMdd.log）
	/// </summary>
	public class Log
	{
		/// <summary>
		/// 写入一条日志；写日志失败时不影响调用者
		/// </summary>
		/// <param name="message"></param>
		public static void WriteLog(string message)
		{
			try
			{
				string fileName = AppConfig.CurrentDomainDirectory + DateTime.Now.ToString("yyyyMMdd") + ".log";
				File.AppendAllText(fileName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + "\r\n", Encoding.UTF8);
			}
			catch
			{
			}
		}

		/// <summary>
		/// 将异常写入日志
		/// </summary>
		/// <param name="ex"></param>
		public static void WriteLog(Exception ex)
		{
			WriteLog(ex.ToString());
		}

		/// <summary>
		/// 异常处理：记录日志，返回“错误头,异常信息”
		/// </summary>
		/// <param name="errorHead">错误头</param>
		/// <param name="ex"></param>
		/// <returns></returns>
		public static string ErrorHandler(string errorHead, Exception ex)
		{
			string handString = "";
			// With a null head the result is just ex.Message; " Save " with "Denied" gives
			// "Save,Denied".
			if (errorHead != null)
				handString = errorHead.Trim() + ",";
			handString += ex.Message;
			// The stack trace is written only to the log, never into the returned text.
			WriteLog(handString + "\r\n" + ex.StackTrace);
			return handString;
		}
	}
}
