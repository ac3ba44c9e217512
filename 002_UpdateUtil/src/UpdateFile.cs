/*
 * Holds the data for one entry of the update file list, matching the item attributes in the list
 * XML. Name and Path give the install location, and UuidName names the downloaded copy in the temp
 * folder. Size and Md5 are the byte count and hash checked after download; Version and NeedReg
 * decide what registration writes.
 */
using System;

namespace UpdateUtil
{
	/// <summary>
	/// UpdateFile 的描述。
	/// </summary>
	public class UpdateFile
	{
		#region private variable
		private int iD = 0;
		private string name;
		private string uuidName;
		private string path;
		private string version;
		/// <summary>
		/// DownloadFile allocates a buffer of exactly this many bytes, so the value must be the
		/// real file length.
		/// </summary>
		private int size;
		private string md5;
		private int needReg;
		#endregion

		#region attribute
		public int ID
		{
			get
			{
				return iD;
			}
			set
			{
				iD = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public string UuidName
		{
			get
			{
				return uuidName;
			}
			set
			{
				uuidName = value;
			}
		}

		public string Path
		{
			get
			{
				return path;
			}
			set
			{
				path = value;
			}
		}

		/// <summary>
		/// 格式：XX.XX.XXXX.X
		/// </summary>
		public string Version
		{
			get
			{
				return version;
			}
			set
			{
				version = value;
			}
		}

		public int Size
		{
			get
			{
				return size;
			}
			set
			{
				size = value;
			}
		}

		public string Md5
		{
			get
			{
				return md5;
			}
			set
			{
				md5 = value;
			}
		}

		/// <summary>
		/// 1为需要，0为不需要
		/// </summary>
		public int NeedReg
		{
			get
			{
				return needReg;
			}
			set
			{
				needReg = value;
			}
		}
		#endregion

	}
}
