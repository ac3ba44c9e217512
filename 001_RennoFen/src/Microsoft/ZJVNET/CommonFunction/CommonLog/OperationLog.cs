/*
 * Writes one row to the OperationLog table for each call, recording the time, the operator taken
 * from the request cookie, and the caller's action code, description and result. It needs a
 * current HTTP request and the DBConnectionStr app setting. Failures go to
 * AdmExceptionHandling.ExceptionHandling and do not stop the method.
 */
using System;
using System.Web;
using Microsoft.ZJVNET.CommonFunction.ErrorHandling;
using Microsoft.ZJVNET.CommonFunction.SSOLIB;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Configuration;


namespace Microsoft.ZJVNET.CommonFunction.CommonLog
{
	/// <summary>
	///  操作日志
	/// 功能：插入操作日志。
	/// </summary>
	///       
	public class OperationLog
	{
		//定义连接字符串

		private static string connStr=ConfigurationSettings.AppSettings["DBConnectionStr"];

		public OperationLog()
		{

		}
		/// <summary>
		/// Opens a fresh connection per call and closes it before returning, so callers share
		/// nothing but the static connection string.
		/// </summary>
		public static void InsertLog(string actionCode,string actionDescription,string actionResult)
		{
			// DateTime.Now.ToString() follows the current culture, so the stored text format
			// depends on the server's culture settings.
			string logDate=DateTime.Now.ToString();
			// "0" is what gets written for the operator whenever the cookie cannot be read.
			string operID="0";
			string operName="0";

			//从Cookie中获取用户信息
			try
			{
					// Both values come from one cookie and pass through Cryptogram.CommonDecrypt.
					// A missing cookie or key throws here and skips the rest of the try block.
					operID=Cryptogram.CommonDecrypt(HttpContext.Current.Request.Cookies["VNET_ADMINPORTAL"].Values["OPERATORID"].ToString()).Trim();
					operName=Cryptogram.CommonDecrypt(HttpContext.Current.Request.Cookies["VNET_ADMINPORTAL"].Values["OPERATORNAME"].ToString()).Trim();
			}
			catch(Exception e)
			{
				// If this handler returns, logging continues with whatever operator values were
				// set before the failure.
				AdmExceptionHandling.ExceptionHandling("系统出现异常，建议您重新登录，或与系统管理员联系！",e.ToString());
			}
	
			SqlConnection conn=new SqlConnection(connStr);
			SqlCommand cmd=new SqlCommand();
			cmd.Connection=conn;
			cmd.CommandText="Insert into OperationLog(LogDate,OperatorID,OperatorName,ActionCode,ActionDescription,ActionResult) Values(@logDate,@operID,@operName,@actionCode,@actionDescription,@actionResult)";

			cmd.Parameters.Add("@logDate",SqlDbType.VarChar).Value=logDate;
			cmd.Parameters.Add("@operID",SqlDbType.VarChar).Value=operID;
			cmd.Parameters.Add("@operName",SqlDbType.VarChar).Value=operName;
			// A null argument becomes DBNull so the column receives SQL NULL rather than failing
			// parameter binding.
			cmd.Parameters.Add("@actionCode",SqlDbType.VarChar).Value=(object)actionCode ?? DBNull.Value;
			cmd.Parameters.Add("@actionDescription",SqlDbType.VarChar,200).Value=(object)actionDescription ?? DBNull.Value;
			cmd.Parameters.Add("@actionResult",SqlDbType.VarChar).Value=(object)actionResult ?? DBNull.Value;

			try
			{
				conn.Open();
				cmd.ExecuteNonQuery();

			}
			catch(Exception e)
			{
                AdmExceptionHandling.ExceptionHandling("数据库操作失败！", e.ToString());

			}
			finally
			{
				// Close only when Open succeeded; a failed Open leaves the state closed.
				if(ConnectionState.Open==conn.State)
					conn.Close();
			}
		}
	}
}
