using System;

namespace CommonUtil
{
	/// <summary>
	/// 数据格式检测
	/// </summary>
	public class DataDetect
	{
		/// <summary>
		/// 是否为格式正确的http或https地址
		/// </summary>
		/// <param name="url"></param>
		/// <param name="absolute">是否必须为绝对地址</param>
		/// <returns></returns>
		public static bool IsValidUrl(string url, bool absolute)
		{
			Uri uri;
			if (!Uri.TryCreate(url, absolute ? UriKind.Absolute : UriKind.RelativeOrAbsolute, out uri))
				return false;
			return !uri.IsAbsoluteUri || uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
		}
	}
}
