/*
 * Downloads a list of UpdateFile items one after another through DownloadFile. DownLoad exposes
 * the item in progress through CurDownloadFile and appends each finished item to DownloadedFiles.
 * DownloadFinish turns true only after every item has succeeded.
 */
using System.Collections;

namespace UpdateUtil
{
	/// <summary>
	/// 用于下载指定的文件
	/// </summary>
	public class DownloadFiles
	{
		private IList downloadedFiles = null;
		/// <summary>
		/// 已下载的文件
		/// </summary>
		public IList DownloadedFiles
		{
			get
			{
				return downloadedFiles;
			}
		}

		private UpdateFile curDownloadFile = null;
		/// <summary>
		/// 当前正在下载的文件
		/// </summary>
		public UpdateFile CurDownloadFile
		{
			get
			{
				return curDownloadFile;
			}
		}

		private IList updateFiles = null;
		/// <summary>
		/// 下载的文件列表
		/// </summary>
		public IList UpdateFiles
		{
			get
			{
				return updateFiles;
			}
		}

		private bool downloadFinish = false;
		/// <summary>
		/// 是否下载全部完毕
		/// </summary>
		public bool DownloadFinish
		{
			get
			{
				return downloadFinish;
			}
		}

		public DownloadFiles(IList updateFiles)
		{
			//设置全局变量
			downloadFinish = false;
			curDownloadFile = null;

			this.updateFiles = updateFiles;
			downloadedFiles = new ArrayList();
		}

		/// <summary>
		/// 开始下载
		/// </summary>
		public void DownLoad()
		{
			for (int i = 0; i < updateFiles.Count; i++)
			{
				//获取当前要下载的UpdateFile
				curDownloadFile = (UpdateFile)updateFiles[i];

				//下载文件，若失败，抛出错误
				DownloadFile.FirstDownload = true;
				// If a file fails, its exception leaves the loop: later items are not tried,
				// DownloadFinish stays false, and DownloadedFiles holds only the items before the
				// failed one.
				DownloadFile.DownLoad(curDownloadFile);
				downloadedFiles.Add(curDownloadFile);
			}

			downloadFinish = true;
		}

		private void download()
		{
			DownloadFile.DownLoad(curDownloadFile);
		}
	}
}
