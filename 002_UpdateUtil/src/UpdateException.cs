using System;

namespace UpdateUtil
{
    #region public class UpdateException : Exception
    /// <summary>
    /// 升级过程中的异常
    /// </summary>
    public class UpdateException : Exception
	{
		#region constructor
		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="message"></param>
		public UpdateException(string message) : base(message)
		{
		}		
		#endregion
	}
    #endregion

    #region public class DownloadException : UpdateException
    /// <summary>
    /// 下载过程中所产生的异常
    /// </summary>
    public class DownloadException : UpdateException
	{
		#region constructor
		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="message"></param>
		public DownloadException(string message) : base(message)
		{
		}		
		#endregion
	}
    #endregion

}
