/*
 * Installs update files that were already downloaded, and rolls back if anything fails.
 * UpdateFiles works through the list in order. For each file it resolves the install path, keeps a
 * .bak copy of the current file and moves the downloaded copy from the temp folder over it. When
 * NeedReg is 1 it also registers the file and records its version and path in the registry. On
 * success the backups are deleted. On any exception the .bak files are moved back and an
 * UpdateException is thrown. Either way, every file in the temp folder is removed afterwards.
 */
using System;
using System.IO;
using System.Net;
using System.Collections;
using System.Diagnostics;

using Microsoft.Win32;

using CommonUtil;

namespace UpdateUtil
{
	/// <summary>
	/// 升级
	/// </summary>
	public class Update
	{
		#region 变量标识
		private IList updatedFiles = null;
		/// <summary>
		/// 获取升级了的文件信息
		/// </summary>
		public IList UpdatedFiles
		{
			get
			{
				return updatedFiles;
			}
		}

		#endregion


		#region public void UpdateFiles(ArrayList updateFiles)
		/// <summary>
		/// 升级指定的文件
		/// </summary>
		/// <param name="updateFileList"></param>
		public void UpdateFiles(UpdateFileList updateFileList)
		{
			// The list is read once up front, so the catch block restores and cleans up the same
			// entries that were being installed.
			IList lstUpdateFiles = updateFileList.UpdateFiles;
			// Any exception is logged. The .bak copies are then moved back in reverse order and
			// deleted, and an UpdateException is thrown whose message is the caught exception's
			// stack trace text.
			try
			{
				#region 一、更新指定的升级文件信息
				// A null or empty list installs nothing; only the temp folder cleanup in finally
				// runs.
				if (lstUpdateFiles != null && lstUpdateFiles.Count > 0)
				{
					UpdateFile updateFile = null;
					// Files are installed in list order, and each is backed up before it is
					// overwritten, which is what RestoreFiles relies on.
					for (int i = 0; i < lstUpdateFiles.Count; i++)
					{
						//获取当前要升级的UpdateFile
						updateFile = (UpdateFile)updateFileList.UpdateFiles[i];
						//升级已经下载的文件
						UpdteOneFile(updateFile);
					}

					//删除备份文件
					DelBackupFiles(updateFileList.UpdateFiles);
				}
				#endregion
			}
			catch (Exception e)
			{
				//记录日志
				UpdateLog.ErrorHandler("升级失败", e);
				//还原文件
				RestoreFiles(lstUpdateFiles);
				//删除备份文件
				DelBackupFiles(lstUpdateFiles);
				//抛出异常
                throw new UpdateException(e.StackTrace);
			}
			finally
			{
				// Runs on both success and failure, so downloaded files never stay in the temp
				// folder and a later update must fetch them again.
				DeleteDownloadFiles();
			}
		}

		#endregion public void UpdateFiles()

		#region private void DeleteDownloadFiles()
		private void DeleteDownloadFiles()
		{
			string dir = GetStoredFolderName();

			if (Directory.Exists(dir))
			{
				// Only files directly inside the temp folder are deleted; subfolders are left
				// alone.
				string[] arrFiles = Directory.GetFiles(dir);
				if (arrFiles == null)
					return;

				for (int i = 0; i < arrFiles.Length; i++)
				{
					//删除文件
					File.Delete(arrFiles[i]);
				}
			}
		}
		#endregion

		#region private void UpdteOneFile(UpdateFile updateFile)
		private void UpdteOneFile(UpdateFile updateFile)
		{
			//获取文件要更新的完整路径
			string fileFullName = GetInstallFullName(updateFile);

			// A null or empty install path skips the file entirely, so it is neither installed nor
			// added to UpdatedFiles.
			if (fileFullName != null && fileFullName.Length > 0)
			{
				//去掉文件的只读属性
				Util.SetFileAttribute(fileFullName);

				#region 备份文件
				// The backup must come before the copy, because RestoreFiles later moves path.bak
				// back over the installed file.
				BackUpFile(fileFullName);
				#endregion

				#region 将缓存中的文件写到将更新的文件中
				//获取接收的文件全名
				string storedFileName = GetStoredFileFullName(updateFile);

				//拷贝接收的文件到按规则生成的文件全名中
				CopyFile(storedFileName, fileFullName);

				// Registration happens only after the new file is in place; any NeedReg value
				// other than 1 skips it.
				if (updateFile.NeedReg == 1)
				{
					RegFile(fileFullName, updateFile.Version);
				}

				// The list is created lazily, so UpdatedFiles stays null until the first file is
				// installed.
				if (updatedFiles == null)
					updatedFiles = new ArrayList();

				updatedFiles.Add(updateFile);
				#endregion
			}
		}
		#endregion

		#region private string GetInstallFullName(UpdateFile updateFile)
		/// <summary>
		///  获取升级文件的完成路径
		/// </summary>
		/// <param name="updateFile"></param>
		/// <returns>升级文件的完成路径</returns>
		private string GetInstallFullName(UpdateFile updateFile)
		{
			string strPath = null;

			try
			{
				// A Path of "@system", in any case, installs into the Windows system directory,
				// and an empty Path installs into AppBasePath. Any other Path is a folder under
				// AppBasePath and is joined to Name with no separator, so it needs its own
				// trailing backslash. For example, C:\App with lib\ and a.dll gives
				// C:\App\lib\a.dll.
				if (updateFile.Path.ToLower() == "@system")
				{
					//升级系统目录文件,不需要判断文件是否已经存在于系统目录中
					strPath = Environment.SystemDirectory;
					if (strPath != "")
						strPath = strPath + "\\" + updateFile.Name;
				}
				else if (updateFile.Path != "")
				{
					//升级路径是指定目录的文件（或目录是多级），需要判断相应的目录是否已经存在
					strPath = AppStartupInfo.AppBasePath + "\\" + updateFile.Path + updateFile.Name;
					// Creates the target folder when missing, since File.Copy does not create
					// directories.
					if (!Directory.Exists(AppStartupInfo.AppBasePath + "\\" + updateFile.Path))
						Directory.CreateDirectory(AppStartupInfo.AppBasePath + "\\" + updateFile.Path);
				}
				else
					strPath = AppStartupInfo.AppBasePath + "\\" + updateFile.Name;
			}
			catch (WebException we)
			{
				UpdateLog.ErrorHandler("下载更新文件出错", we);
				throw new DownloadException(we.StackTrace);
			}

			return strPath;
		}
		#endregion

		#region private string GetStoredFileFullName(...)
		/// <summary>
		/// 获取UpdateData/temp目录下要使用的文件名，仅提供给“更新指定的升级文件信息”这一动作使用
		/// </summary>
		/// <param name="updateFile"></param>
		/// <returns></returns>
		private string GetStoredFileFullName(UpdateFile updateFile)
		{
			string fullName = null;
			if (updateFile != null)
			{
				fullName = UpdateConfig.StartPath;

				// Gives StartPath\temp\UuidName whether or not StartPath already ends with a
				// backslash. This is the same place where the downloaders write the file, but this
				// method only builds the path and never touches the file.
				if (fullName.EndsWith("\\"))
					fullName = fullName + "temp\\" + updateFile.UuidName;
				else
					fullName = fullName + "\\temp\\" + updateFile.UuidName;
			}
			return fullName;
		}
		#endregion

		#region private string GetStoredFolderName()
		/// <summary>
		/// 获取UpdateData/temp目录，仅提供给“下载升级文件信息”这一动作使用
		/// </summary>
		/// <returns></returns>
		private string GetStoredFolderName()
		{
			string dir = UpdateConfig.StartPath;

			// Points at the same temp folder the downloads are written to, always ending with a
			// backslash.
			if (dir.EndsWith("\\"))
				dir += "temp\\";
			else
				dir += "\\temp\\";

			return dir;
		}
		#endregion

		#region private void RegFile(...)
		private void RegFile(string fileFullName, string version)
		{
			if (File.Exists(fileFullName))
			{
                string groupName = "SampleVendor";
                // Registry values are written only when RegisterCom.Register reports success; if
                // the file is missing, registration is skipped.
                if(RegisterCom.Register(fileFullName,groupName,"多客服","http://www.vendor.example"))
				{
					//注册成功，写注册表
					//设置顶层目录名
					FileInfo fi = new FileInfo(fileFullName);

					//更新类目录名
					string strClassName = fi.Name.Remove(fi.Name.Length - 4, 4);

					// The key name is the file name with its last four characters removed, so
					// a.dll gives a. It is created under HKEY_LOCAL_MACHINE\SOFTWARE inside the
					// group key.
					RegistryKey hklm = Registry.LocalMachine;

					//注册表目录名
					string strSubKeyName = "SOFTWARE\\" + groupName + "\\" + strClassName;

					RegistryKey classKey = null;
					// CreateSubKey opens or creates the group key so its child names can be
					// listed. An existing class key is opened writable; otherwise it is created.
					if (isHaveSubKey(hklm.CreateSubKey("SOFTWARE\\" + groupName).GetSubKeyNames(), strClassName))
					{
						classKey = hklm.OpenSubKey(strSubKeyName, true);
					}
					else
					{
						classKey = hklm.CreateSubKey(strSubKeyName);
					}

					//置注册表中的值
					if (classKey != null)
					{
						// Records the version from the file list and the installed path.
						classKey.SetValue("FileVersion", version);
						classKey.SetValue("FilePath", fileFullName);

						//注册表写入关闭
						classKey.Close();
					}
				}
			}
		}
		#endregion

		#region 判断是否存在该子项
		/// <summary>
		/// 判断是否存在该子项
		/// </summary>
		/// <param name="strAllKeyName">索引数组</param>
		/// <param name="strFindKey">关键词</param>
		/// <returns></returns>
		private bool isHaveSubKey(string[] strAllKeyName, string strFindKey)
		{
			bool bHaveThisKey = false;
			if (strAllKeyName != null && strAllKeyName.Length > 0 && strFindKey.Length > 0)
			{
				for (int i = 0; i < strAllKeyName.Length; i++)
				{
					// Compares names case-insensitively, as registry key names are. A null or
					// empty name array returns false.
					if (strAllKeyName[i].ToLower() == strFindKey.ToLower())
					{
						bHaveThisKey = true;
						break;
					}
				}
			}
			return bHaveThisKey;
		}
		#endregion 判断是否存在该子项


		#region private void BackUpFile(string fileFullName)
		/// <summary>
		/// 备份文件
		/// </summary>
		/// <param name="fileFullName">要备份的文件完整路径</param>
		private void BackUpFile(string fileFullName)
		{
			if (File.Exists(fileFullName))
			{
				// Overwrites any older .bak. A file that did not exist before has no backup, so a
				// rollback leaves the newly copied file in place.
				File.Copy(fileFullName, fileFullName + ".bak", true);
			}
		}
		#endregion

		#region private void RestoreFiles(IList lstUpdateFiles)
		/// <summary>
		/// 还原文件
		/// </summary>
		/// <param name="lstUpdateFiles">要还原的文件列表</param>
		private void RestoreFiles(IList lstUpdateFiles)
		{
			if (lstUpdateFiles != null && lstUpdateFiles.Count > 0)
			{
				string filePath = null;
				UpdateFile updateFile = null;
                string oldBakFileName;
                FileInfo bakFileInfo;
				// Walks the list backwards, the reverse of install order. Every entry is visited,
				// including files never reached, but only those with a .bak next to them are
				// changed.
				for (int i = lstUpdateFiles.Count - 1; i > -1; i--)
				{
					updateFile = (UpdateFile)lstUpdateFiles[i];
					filePath = GetInstallFullName(updateFile);

                    if (filePath != null && File.Exists(filePath))
                    {
                        oldBakFileName = filePath + ".bak";
                        if (File.Exists(oldBakFileName))
                        {
                            Util.SetFileAttribute(filePath);
                            // The current file is deleted first because FileInfo.MoveTo fails when
                            // the destination already exists.
                            File.Delete(filePath);
                            bakFileInfo = new FileInfo(oldBakFileName);
                            bakFileInfo.MoveTo(filePath);
                        }
                    }
				}
			}
		}
		#endregion

		#region private void DelBackupFiles(IList lstUpdateFiles)
		/// <summary>
		/// 删除备份文件
		/// </summary>
		/// <param name="lstUpdateFiles">要删除备份了的文件列表</param>
		private void DelBackupFiles(IList lstUpdateFiles)
		{
			if (lstUpdateFiles != null && lstUpdateFiles.Count > 0)
			{
				string filePath = null;
				UpdateFile updateFile = null;
                string bakFileName;

				// Looks for a backup only next to a file that exists, so a .bak whose file is gone
				// is kept.
				for (int i = lstUpdateFiles.Count - 1; i > -1; i--)
				{
					updateFile = (UpdateFile)lstUpdateFiles[i];
					filePath = GetInstallFullName(updateFile);

                    if (filePath != null && File.Exists(filePath))
                    {
                        bakFileName = filePath + ".bak";
                        if (File.Exists(bakFileName))
                        {
                            Util.SetFileAttribute(bakFileName);
                            File.Delete(bakFileName);
                        }
                    }
				}
			}
		}
		#endregion


		#region private void CopyFile(string ordiFileName, string desFileName)
		private void CopyFile(string ordiFileName, string desFileName)
		{
			if (ordiFileName != null && desFileName != null)
			{
				if (File.Exists(ordiFileName))
				{
					//去掉文件的只读属性
					Util.SetFileAttribute(ordiFileName);
					// Overwrites the destination and then deletes the temp copy, so each
					// downloaded file is used once; a missing source is skipped without error.
					File.Copy(ordiFileName, desFileName, true);
					File.Delete(ordiFileName);
				}
			}
		}
		#endregion

	}
}
