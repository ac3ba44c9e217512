using System;
using System.Diagnostics;

namespace CommonUtil
{
	/// <summary>
	/// COM组件注册
	/// </summary>
	public class RegisterCom
	{
		/// <summary>
		/// 用Windows的regsvr32注册COM服务器文件，返回是否注册成功；非Windows系统无法注册，返回false
		/// </summary>
		/// <param name="file">COM服务器文件</param>
		/// <param name="groupName">厂商名</param>
		/// <param name="productName">产品名</param>
		/// <param name="url">厂商网址</param>
		/// <returns></returns>
		public static bool Register(string file, string groupName, string productName, string url)
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				return false;

			ProcessStartInfo info = new ProcessStartInfo("regsvr32.exe", "/s \"" + file + "\"");
			info.UseShellExecute = false;
			info.CreateNoWindow = true;
			using (Process process = Process.Start(info))
			{
				process.WaitForExit();
				return process.ExitCode == 0;
			}
		}
	}
}
