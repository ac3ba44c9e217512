/*
 * Fetches the update file list from the server, saves it as UpdateFileList.xml in the temp folder,
 * then reports whether an update is needed. DownLoad builds the request URL from UpdateConfig and
 * opens the connection. It hands the response text to OperateMessage, which checks the
 * $flag/$msg/$size/$data header and calls WriteDataToStoredFile to copy the XML body line by line.
 * Afterwards an UpdateFileList is constructed and its NeedUpdate and MustUpdate values are
 * returned. The shared progress fields in DownloadInfo are reset at the start and advanced while
 * the body is written.
 */
using System;
using System.IO;
using System.Net;

using CommonUtil;

namespace UpdateUtil
{
    /// <summary>
    /// 下载指定的升级文件列表xml文件（$FLAG FAIL,$MSG,$SIZE,$DATA）
    /// <![CDATA[
    /// $FLAG SUCC
    /// $SIZE
    /// 397
    /// $DATA
    /// <?xml version="1.0" encoding="utf-8" ?><updatefilelist version="0.02"><item id="1" name="ASKUICtrls.dll" uuidName="20091009110100.001.dll" path="@System" version="3.0.1652.0" size="3541" md5="E535C9BB2AA3DA831924817A070B090A" needReg="1"/></updatefilelist>
    /// $FLAG FAIL
    /// $MSG
    /// 出错了
    /// ]]>
    /// </summary>
	public class DownloadUpdateInfo : DownloadInfo
    {
        #region public static bool DownLoad()
        /// <summary>
        /// 下载指定的升级文件列表xml文件
        /// </summary>
        /// <returns></returns>
        public static bool DownLoad(out bool mustUpdate)
        {
			// Both results default to false, so an empty configured URL returns false without any
			// network call.
			mustUpdate = false;
			bool needUpdate = false;
            // Resets the shared progress state so values left from an earlier download do not
            // carry into this one.
            DownloadInfo.Initial();
            DownloadInfo.curOperate = "正在连接服务器，请稍候…";

            //构造下载链接
            string downloadUrl = UpdateConfig.DownloadUpdatefileListUrl;

            if ((downloadUrl != null) && (downloadUrl != ""))
            {
                //增加验证用户的数据信息
                downloadUrl = downloadUrl + "?productCode=" + UpdateConfig.ProCode + "&curVersion=" + UpdateConfig.CurVersioin + "&seq=" + AppStartupInfo.Sequence;
                // Strips carriage returns, line feeds, tabs and spaces from the whole URL,
                // including any inside the configured address and the parameter values.
                downloadUrl = downloadUrl.Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace(" ", "");

                #region 连接下载链接
                HttpWebRequest webRequest = null;
                HttpWebResponse webResponse = null;
                Stream responseStream = null;

                try
                {
                    //增加允许同时联接该地址所允许的连接数
                    if (ServicePointManager.DefaultConnectionLimit < 50)
                    {
                        // Raises the process-wide connection limit per host to at least 50, as
                        // DownloadFile also does.
                        ServicePointManager.DefaultConnectionLimit = 50;
                    }

                    webRequest = (HttpWebRequest)HttpWebRequest.Create(downloadUrl);
                    // Gives the server 6 minutes (360000 ms) to respond.
                    webRequest.Timeout = 360000;
                    webRequest.KeepAlive = true;
                    webRequest.Method = "GET";
					webRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1; .NET CLR 2.0.50727; .NET CLR 3.0.04506.648; .NET CLR 3.5.21022)";
                    webResponse = (HttpWebResponse)webRequest.GetResponse();
                }
                catch (Exception e)
                {
                    if (webResponse != null)
                    {
                        webResponse.Close();
                    }

                    // The exception is logged, and the caller receives only a DownloadException
                    // with a fixed connection-failure message.
                    Log.ErrorHandler("未能连接到服务器", e);
                    throw new DownloadException("未能连接到服务器，请确保连接到网络上并且下载数据的服务器地址配置正确");
                }
                #endregion

                #region 获取传过来的数据信息（$FLAG FAIL,$MSG,$SIZE,$DATA）
                try
                {
                    //获取输出流
                    DownloadInfo.curOperate = "正在下载升级文件列表信息，请稍候…";
                    // A null body stream skips parsing entirely, so DownLoad then returns false.
                    responseStream = webResponse.GetResponseStream();
                    if (responseStream != null)
                    {
                        //操作返回的数据信息
                        StreamReader reader = new StreamReader(responseStream);
                        try
                        {
                            // OperateMessage throws a DownloadException for a fail status or a
                            // malformed header, and it propagates through the rethrows below.
                            OperateMessage(reader);
                            UpdateFileList updateFileList = new UpdateFileList();
                            
                            // When the list contains no files but names a latest version, the
                            // stored curVer is moved to that version, so the next request reports
                            // it as current.
                            if (updateFileList.UpdateFiles.Count == 0 && updateFileList.LatestVersion!=null && updateFileList.LatestVersion.Length > 0)
                            {
                                UpdateConfig.SetConfigValue("curVer", updateFileList.LatestVersion);
                            }

							needUpdate = updateFileList.NeedUpdate;
							mustUpdate = updateFileList.MustUpdate;

                        }
                        catch (Exception e)
                        {
                            // throw e rethrows the same exception object but restarts its stack
                            // trace at this point.
                            throw e;
                        }
                        finally
                        {
                            // The reader is closed even on failure; the outer finally then closes
                            // the stream and the response.
                            reader.Close();
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    if (responseStream != null)
                    {
                        responseStream.Close();
                    }
                    if (webResponse != null)
                    {
                        webResponse.Close();
                    }
                }
                #endregion
            }

			return needUpdate;
        }

        public static bool DownLoad()
        {
			bool mustUpdate = false;
			// For callers that only need to know whether an update is available; the MustUpdate
			// result is discarded.
			return DownLoad(out mustUpdate); 
        }
        #endregion

        #region private static void OperateMessage(StreamReader reader)
        /// <summary>
        /// 根据传过来的数据流获得文件的信息（$FLAG FAIL,$MSG,$SIZE,$DATA）
        /// </summary>
        /// <param name="reader"></param>
        private static void OperateMessage(StreamReader reader)
        {
            string line = null;

            #region 取得文件信息
            // Looks for the $flag marker within the next 11 lines, comparing trimmed lowercase
            // text, so the marker's case does not matter.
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
            // The status comes from the line after the $flag line. A missing or empty line becomes
            // empty text, which does not start with fail and so continues as success.
            string flagStatus = reader.ReadLine();
            if (string.IsNullOrEmpty(flagStatus))
            {
                flagStatus = string.Empty;
            }
            flagStatus = flagStatus.Trim().ToLower();
            if(flagStatus.StartsWith("fail"))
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
                // The message line keeps its own case and becomes the exception text; if the
                // stream ends there, the message is empty.
                string strFailMsg = reader.ReadLine();
                if (string.IsNullOrEmpty(strFailMsg))
                {
                    strFailMsg = string.Empty;
                }
                strFailMsg = strFailMsg.Trim();
                throw new DownloadException(strFailMsg);
                #endregion
            }
            #endregion 读取数据返回状态标记

            #region 读取文件大小
            // The $size marker must be present, but its value is not used; the $data search below
            // skips over the value line.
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

			// Everything after the $data line is the XML body and is handed to
			// WriteDataToStoredFile.
			DownloadInfo.curOperate = "正在接收下载数据，所需时间取决于数据量大小和网速，请稍候";

			WriteDataToStoredFile(reader);

            #endregion

            #endregion
        }
        #endregion

        #region private static void WriteDataToStoredFile(StreamReader reader)
        /// <summary>
        /// 将网络上下载的数据存储到下载文件中UpdateData/UpdateFileList.xml
        /// </summary>
        /// <param name="reader"></param>
        private static void WriteDataToStoredFile(StreamReader reader)
        {
			// curSize counts the UTF-8 bytes of each trimmed line written, not counting line
			// breaks.
			DownloadInfo.curSize = 0;

            #region 将网络上下载的数据存储到下载文件中
            StreamWriter sw = null;
            try
            {
                // Creates an empty UpdateFileList.xml in the temp folder, deleting any previous
                // copy.
                string fullName = GetStoredFileFullName("UpdateFileList.xml");
                // A StreamWriter opened with only a path writes UTF-8 without a byte order mark.
                sw = new StreamWriter(fullName);
                string endFlag = "</updatefilelist>";
                int writeCount = 0;
                string strReadLine = null;

                System.Text.Encoding utf8 = System.Text.Encoding.UTF8;

                while (true)
                {
                    // writeCount cycles from 1 to 10, so SetProValue runs once for every 10 lines
                    // written.
                    writeCount++;
                    strReadLine = reader.ReadLine();
                    if (strReadLine == null)
                    {
                        //已经下载完毕
                        break;
                    }

                    // Each line is trimmed and written with a fresh line break, so indentation
                    // sent by the server is dropped.
                    strReadLine = strReadLine.Trim();
                    //写入到文件中，为了方便起见换行写入，文件大小并不准确
                    sw.WriteLine(strReadLine);
					DownloadInfo.curSize += utf8.GetBytes(strReadLine).Length;
                    if (writeCount == 10)//10行进行一次设置
                    {
						DownloadInfo.SetProValue();
                        writeCount = 0;
                    }
                    
                    // Stops at the first line containing </updatefilelist>, after writing that
                    // line; anything later in the response is ignored. The match is
                    // case-sensitive, because body lines are not lowercased.
                    if (strReadLine.IndexOf(endFlag) >= 0)
                    {
                        //读取到结束标记
                        break;
                    }
				}
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
				// curSize is reset whether or not writing succeeded, and the writer is flushed and
				// closed here in every case.
				DownloadInfo.curSize = 0;
                if (sw != null)
                {
                    sw.Flush();
                    sw.Close();
                }
            }
            #endregion
        }
        #endregion
    }

}
