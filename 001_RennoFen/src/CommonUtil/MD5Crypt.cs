using System;
using System.Security.Cryptography;

namespace CommonUtil
{
	/// <summary>
	/// MD5摘要
	/// </summary>
	public class MD5Crypt
	{
		/// <summary>
		/// 数据的MD5值，32位大写十六进制数字，如E535C9BB2AA3DA831924817A070B090A
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static string Encrypt(byte[] data)
		{
			using (MD5 md5 = MD5.Create())
			{
				return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "");
			}
		}
	}
}
