/*
 * Reads the update manifest from a temp folder under UpdateConfig.StartPath as soon as an instance
 * is built, so the constructor either fills the flags, version text and file list or throws
 * UpdateException when the file is missing. XmlConfigUtil reads the single values by key, and each
 * updatefilelist node becomes an UpdateFile built from its attributes. The properties are plain
 * settable fields, so callers can overwrite anything that was loaded.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using CommonUtil;

namespace UpdateUtil
{
	/// <summary>
	/// 待升级文件列表
	/// </summary>
	public class UpdateFileList
	{
		//文件是否需要升级
		private bool needUpdate =false;
		//文件是否必须升级
		private bool mustUpdate=false;
		//最新升级版本号
		private string latestVersion;
		//最新升级版本描述
		private string latestVersionDesc;
		//升级文件列表
		private IList updateFiles =null;
        /// <summary>
        /// 升级文件列表
        /// </summary>
        public UpdateFileList()
		{
            //加载待升级的文件列表
			LoadUpdateFileList();
		}

        /// <summary>
        /// 文件是否需要升级
        /// </summary>
		public bool NeedUpdate
		{
			get
			{
				return this.needUpdate;
			}
			set
			{
				this.needUpdate = value;
			}
		}

        /// <summary>
        /// 文件是否必须升级
        /// </summary>
		public bool MustUpdate
		{
			get
			{
				return this.mustUpdate;
			}
			set
			{
				this.mustUpdate = value;
			}
		}

        /// <summary>
        /// 最新升级版本号
        /// </summary>
		public string LatestVersion
		{
			get
			{
				return this.latestVersion;
			}
			set
			{
				this.latestVersion = value;
			}
		}

        /// <summary>
        /// 最新升级版本描述
        /// </summary>
		public string LatestVersionDesc
		{
			get
			{
				return this.latestVersionDesc;
			}
			set
			{
				this.latestVersionDesc = value;
			}
		}

        /// <summary>
        /// 升级文件列表
        /// </summary>
		public IList UpdateFiles
		{
			get
			{
				return this.updateFiles;
			}
			set
			{
				this.updateFiles = value;
			}
		}

        /// <summary>
        /// 加载待升级的文件列表
        /// </summary>
		private void LoadUpdateFileList()
		{
			string path = UpdateConfig.StartPath +@"temp\UpdateFileList.xml";

			// A missing manifest is an error, not an empty list, so callers must be ready to catch
			// UpdateException from the constructor.
			if(File.Exists(path))
			{
				//读取xml信息
				XmlConfigUtil xmlConfigUtil = new XmlConfigUtil(path);
				string needUp_temp = xmlConfigUtil.GetXmlConfig("needUpdate");
				// An absent or empty flag falls back to false.
				if(string.IsNullOrEmpty(needUp_temp)) needUp_temp="false";
				string mustUp_temp = xmlConfigUtil.GetXmlConfig("mustUpdate");
				if(string.IsNullOrEmpty(mustUp_temp)) mustUp_temp = "false";
				// Only the text false, in any letter case, yields false; any other value, such as
				// True or 1, yields true.
				NeedUpdate = (needUp_temp.ToLower()=="false")?false:true;
				MustUpdate = (mustUp_temp.ToLower()=="false")?false:true;
				this.latestVersion = xmlConfigUtil.GetXmlConfig("latestVer");
				this.LatestVersionDesc = xmlConfigUtil.GetXmlConfig("latestVersionDesc");

				XmlNode[] nodes = xmlConfigUtil.GetSelectedNodes("updatefilelist");
				UpdateFile updateFile = null;
				// With no updatefilelist nodes, UpdateFiles keeps its initial null instead of
				// becoming an empty list, so readers must check for null.
				if(nodes!=null && nodes.Length >0)
				{
					this.UpdateFiles = new ArrayList();

					for(int i=0;i<nodes.Length;i++)
					{
						updateFile = new UpdateFile();
						// A missing id attribute becomes 0; a non-numeric id makes Convert.ToInt32
						// throw FormatException.
						int id = (xmlConfigUtil.GetNodeAttribute(nodes[i],"id")==null)?0:Convert.ToInt32(xmlConfigUtil.GetNodeAttribute(nodes[i],"id"));
						// Entries whose id is 0 or missing are skipped and never added to the
						// list.
						if(id==0)continue;
						updateFile.ID = id;
						updateFile.Name = xmlConfigUtil.GetNodeAttribute(nodes[i],"name");
						updateFile.UuidName = xmlConfigUtil.GetNodeAttribute(nodes[i],"uuidName");
						updateFile.Path = xmlConfigUtil.GetNodeAttribute(nodes[i],"path");
						updateFile.Version = xmlConfigUtil.GetNodeAttribute(nodes[i],"version");
						// Convert.ToInt32 turns a missing size or needReg into 0 but throws on
						// non-numeric text.
						updateFile.Size = Convert.ToInt32(xmlConfigUtil.GetNodeAttribute(nodes[i],"size"));
						updateFile.Md5 = xmlConfigUtil.GetNodeAttribute(nodes[i],"md5");
						updateFile.NeedReg = Convert.ToInt32(xmlConfigUtil.GetNodeAttribute(nodes[i],"needReg"));
						this.UpdateFiles.Add(updateFile);
					}
				}
			}
			else
			{
				throw new UpdateException("未找到升级文件列表文件");
			}

		}
	}
}
