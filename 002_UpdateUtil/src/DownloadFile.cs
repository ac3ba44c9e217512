/*
 * Downloads one update file over HTTP and saves it into the temp folder under
 * UpdateConfig.StartPath. GetStreamReader opens a GET request and returns a reader over the
 * response body. OperateMessage walks the text header ($flag, status line, $size, $data) and turns
 * a fail status or a missing marker into a DownloadException. WriteDataToStoredFile reads exactly
 * Size bytes, checks their MD5 against the expected value and only then writes them to disk.
 * Progress goes into the static fields inherited from DownloadInfo, so every download shares one
 * progress state.
 */
using System;
using System.IO;
using System.Net;

using CommonUtil;

namespace UpdateUtil
{
	/// <summary>
	/// 用于下载指定的文件
	/// </summary>
	public partial class DownloadFile : DownloadInfo
	{
		/// <summary>
		/// 是否第一次下载，若为第一次下载，request和response等对象需重新设置
		/// </summary>
		private static bool firstDownload = true;
        /// <summary>
        /// 是否第一次下载，若为第一次下载，request和response等对象需重新设置
        /// </summary>
        public static bool FirstDownload
        {
            // Write-only; DownloadFiles.DownLoad sets it to true before each file it fetches.
            set
            {
                firstDownload = value;
            }
        }

        /// <summary>
        /// Static response holders, null until assigned; being static, every download in the
        /// process shares them.
        /// </summary>
        private static HttpWebResponse response = null;
		private static HttpWebResponse responseRec = null;


		#region private static StreamReader GetStreamReader(string strStreamURL, out HttpWebResponse httpWebResponse)
		/// <summary>
		/// 根据指定的下载地址获取输出读对象
		/// </summary>
		/// <param name="strStreamURL">下载地址</param>
		/// <param name="httpWebResponse">获取的HttpWebResponse对象</param>
		/// <returns>下载数据的输出流</returns>
		private static StreamReader GetStreamReader(string strStreamURL, out HttpWebResponse httpWebResponse)
		{
			StreamReader reader = null;
			Stream baseStream = null;
			HttpWebRequest webRequest = null;
			httpWebResponse = null;

			try
			{
				//增加允许同时联接该地址所允许的连接数
				if (ServicePointManager.DefaultConnectionLimit < 50)
				{
					// Raises the process-wide limit of concurrent connections per host to at least
					// 50; a higher existing value is kept.
					ServicePointManager.DefaultConnectionLimit = 50;
				}

				webRequest = (HttpWebRequest)HttpWebRequest.Create(strStreamURL);
				// Timeout is in milliseconds, so 360000 allows 6 minutes for the server to answer.
				webRequest.Timeout = 360000;
				webRequest.KeepAlive = true;
				webRequest.Method = "GET";
				webRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1; .NET CLR 2.0.50727; .NET CLR 3.0.04506.648; .NET CLR 3.5.21022)";
				// GetResponse throws a WebException for HTTP error statuses as well as network
				// failures, so both end up in the catch below.
				httpWebResponse = (HttpWebResponse)webRequest.GetResponse();
				baseStream = httpWebResponse.GetResponseStream();
				// If there is no body stream, the method returns a null reader instead of
				// throwing.
				if (baseStream != null)
					reader = new StreamReader(baseStream);
			}
			catch (Exception e)
			{
				// The failure is logged, and the response is closed and cleared so that a failed
				// call never hands back an open response.
				Log.WriteLog(e);
				if (httpWebResponse != null)
				{
					httpWebResponse.Close();
					httpWebResponse = null;
				}

                // Callers see only a DownloadException with a fixed connection-failure message;
                // the caught exception goes to the log.
                throw new DownloadException("未能连接到服务器，请确保连接到网络上并且下载数据的服务器地址配置正确");
			}
			return reader;
		}
		#endregion

		#region private static void OperateMessage(...)
		/// <summary>
		/// 根据输出流，处理下载文件的头部相关信息
		/// </summary>
		/// <param name="reader"></param>
		private static string OperateMessage(StreamReader reader, UpdateFile updateFile)
		{
			string line = null;

			#region 取得文件信息
			// Each marker search reads at most 11 lines, because the counter is incremented before
			// the <= 10 test. Lines are trimmed and lowercased, so "$FLAG SUCC" is matched as
			// "$flag succ".
			int needBreakCount = 0;
			do
			{
				needBreakCount++;
				line = reader.ReadLine();
				if (line != null)
				{
					line = line.Trim().ToLower();
				}
				else
				{
					// At end of stream line stays null, and the check after the loop reports that
					// as a format error.
					break;
				}
			}
			while ((line.IndexOf("$flag") < 0) && (needBreakCount <= 10));
			//读取到文件信息
			if (line == null || line.IndexOf("$flag") < 0)
			{
				throw new DownloadException("从服务器中获取到的数据不符合规定格式");
			}

			#region 读取数据返回状态标记
			// The status is the line after the $flag line. A missing line becomes empty and is
			// treated as success, since only a status starting with fail takes the error path.
			string flagStatus = (reader.ReadLine() ?? string.Empty).Trim().ToLower();
			if (flagStatus.StartsWith("fail"))
			{
				#region 读取数据返回状态描述
				needBreakCount = 0;
				do
				{
					needBreakCount++;
					line = reader.ReadLine();
					if (line != null)
					{
						line = line.Trim().ToLower();
					}
					else
					{
						break;
					}
				}
				while ((line.IndexOf("$msg") < 0) && (needBreakCount <= 10));

				if (line == null || line.IndexOf("$msg") < 0)
				{
					throw new DownloadException("从服务器中获取到的数据不符合规定格式");
				}
				// The line after $msg, trimmed but with its case unchanged, becomes the exception
				// message, so the server's failure text reaches the caller.
				string strFailMsg = (reader.ReadLine() ?? string.Empty).Trim();
				throw new DownloadException(strFailMsg);
				#endregion
			}
			#endregion 读取数据返回状态标记

			#region 读取文件大小
			// Only the presence of the $size marker is checked. Its value line is not parsed; the
			// $data search below steps over it, and the byte count comes from updateFile.Size.
			needBreakCount = 0;
			do
			{
				needBreakCount++;
				line = reader.ReadLine();
				if (line != null)
				{
					line = line.Trim().ToLower();
				}
				else
				{
					break;
				}
			}
			while ((line.IndexOf("$size") < 0) && (needBreakCount <= 10));
			//读取到文件大小信息
			if (line == null || line.IndexOf("$size") < 0)
			{
				throw new DownloadException("从服务器中获取到的数据不符合规定格式");
			}
			#endregion 读取文件大小

			#region 读取下载的数据
			needBreakCount = 0;
			do
			{
				needBreakCount++;
				line = reader.ReadLine();
				if (line != null)
				{
					line = line.Trim().ToLower();
				}
				else
				{
					break;
				}
			}
			while ((line.IndexOf("$data") < 0) && (needBreakCount <= 10));
			//读取到数据
			if (line == null || line.IndexOf("$data") < 0)
			{
				throw new DownloadException("从服务器中获取到的数据不符合规定格式");
			}

			// Resets the status text to zero of the expected size, formatted by Util.GetFileSize,
			// before any data is read.
			curOperate = "正在下载文件" + updateFile.Name + " (0/" + Util.GetFileSize(updateFile.Size) + ")";
			// Consumes the first line after $data and returns it trimmed; unlike the marker lines,
			// it is not lowercased.
			line = reader.ReadLine();//读取数据第一行
			if (line == null)
			{
				throw new DownloadException("从服务器中获取到的数据不符合规定格式");
			}

			#endregion

			#endregion 取得返回数据的头部相关信息

			return line.Trim();
		}
		#endregion

		#region private static void WriteDataToStoredFile(...)
		/// <summary>
		/// 将网络上下载的文件内容存储到下载文件中
		/// </summary>
		/// <param name="baseStream"></param>
		/// <param name="updateFile"></param>
		private static void WriteDataToStoredFile(Stream baseStream, UpdateFile updateFile)
		{
			#region 将网络上下载的文件内容存储到下载文件中
			// GetStoredFileFullName deletes any earlier file of this name and leaves an empty one
			// in its place, which is why FileMode.Open below finds the file.
			string fullName = GetStoredFileFullName(updateFile.UuidName);
			int count = 0;
			// The whole file is held in memory, in a buffer sized by the expected Size. If the
			// stream ends early, the tail of the buffer stays zero and the MD5 check fails.
			byte[] bytesDownload = new byte[updateFile.Size];

			int tmpCount = 0;
			while (count < bytesDownload.Length)
			{
				// Requests at most 1024 bytes per read. For Size 3541, when every read is full,
				// the requests are 1024, 1024, 1024 and then 469.
				if (bytesDownload.Length - count > 1024)
				{
					tmpCount = baseStream.Read(bytesDownload, count, 1024);
				}
				else
				{
					tmpCount = baseStream.Read(bytesDownload, count, bytesDownload.Length - count);
				}

				// Read returns 0 at end of stream; the loop stops there instead of spinning.
				if (tmpCount <= 0)
					break;

				count += tmpCount;
				curSize = count;
				totalSize = bytesDownload.Length;
				curOperate = "正在下载文件" + updateFile.Name + " (" + Util.GetFileSize(count) + "/" + Util.GetFileSize(updateFile.Size) + ")";
				// curSize and totalSize feed SetProValue, which maps the bytes read so far onto
				// the progress bar range.
				SetProValue();
			}

            // The hash is compared to updateFile.Md5 with exact string equality, so both must use
            // the same letter case.
            string md5 = CommonUtil.MD5Crypt.Encrypt(bytesDownload);
            if (updateFile.Md5 != md5)
            {
                throw new DownloadException("下载的升级文件不正确");
            }

			//创建文件，并将下载的数据写入到文件中
			FileStream fs = new FileStream(fullName, FileMode.Open);
			// Writing starts at offset 0 of the freshly emptied file, so the file ends up exactly
			// Size bytes long.
			fs.Write(bytesDownload, 0, bytesDownload.Length);
			fs.Close();
			#endregion

		}
		#endregion

	}
}
