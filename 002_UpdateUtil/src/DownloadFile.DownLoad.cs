using System;
using System.IO;

namespace UpdateUtil
{
	public partial class DownloadFile
	{
		#region public static void DownLoad(UpdateFile updateFile)
		/// <summary>
		/// 下载指定的升级文件到temp目录（$FLAG,$SIZE,$DATA之后为文件内容的base64编码），并校验文件的MD5
		/// </summary>
		/// <param name="updateFile"></param>
		public static void DownLoad(UpdateFile updateFile)
		{
			//构造下载链接
			string downloadUrl = UpdateConfig.DownloadUpdatefileUrl + "?productCode=" + UpdateConfig.ProCode + "&uuidName=" + updateFile.UuidName;
			downloadUrl = downloadUrl.Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace(" ", "");

			//每个文件重新建立连接
			StreamReader reader = GetStreamReader(downloadUrl, out response);
			firstDownload = false;
			try
			{
				string data = OperateMessage(reader, updateFile);
				WriteDataToStoredFile(new MemoryStream(Convert.FromBase64String(data)), updateFile);
			}
			finally
			{
				reader.Close();
				response.Close();
			}
		}
		#endregion
	}
}
