/*
 * Builds error text for the user and, by default, writes the full exception to the log through
 * CommonUtil.Log.WriteLog. ErrorHandler uses GetChildTypes to collect the types in this assembly
 * whose direct base type's full name contains Exception. A thrown exception of one of those types
 * has its message shown; any other exception gets a fixed pointer to the log file. The shorter
 * overloads pass defaults: a null assembly, and logging turned on.
 */
using System;
using System.Collections;
using System.Reflection;

namespace UpdateUtil
{
	/// <summary>
	/// 更新异常消息类
	/// </summary>
	public class UpdateLog:CommonUtil.Log
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		public UpdateLog()
		{

		}

        /// <summary>
        /// 获取指定基类型的所有子类
        /// </summary>
        /// <param name="baseTypeName">基类名称</param>
        /// <returns></returns>
        private static IList GetChildTypes(string baseTypeName)
        {
            return GetChildTypes(baseTypeName, null);
        }

        /// <summary>
        /// 获取实现baseTypeName的类型
        /// </summary>
        /// <param name="baseTypeName">接口名称</param>
        /// <param name="assembly">要查找的组件</param>
        /// <returns></returns>
        private static IList GetChildTypes(string baseTypeName, Assembly assembly)
        {

            ArrayList childTypes = new ArrayList();

            if (assembly == null)
            {
                assembly = Type.GetType(baseTypeName).Assembly;
            }

            Type[] types = assembly.GetTypes();
            for (int i = 0; i < types.Length; i++)
            {
                // The test is a substring match on the direct base type only, so a type deriving
                // from System.ApplicationException counts, and so does a type whose parent's full
                // name contains Exception.
                if (types[i].BaseType.FullName.IndexOf(baseTypeName) >= 0)
                {
                    childTypes.Add(types[i]);
                }
            }

            return childTypes;
        }

        /// <summary>
        /// 异常统一处理方法
        /// </summary>
        /// <param name="errorHead">错误头</param>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static string ErrorHandler(string errorHead, Exception ex)
        {
            return ErrorHandler(errorHead, ex, true);
        }

        /// <summary>
        /// 异常统一处理方法
        /// </summary>
        /// <param name="errorHead">错误头</param>
        /// <param name="ex"></param>
        /// <param name="isWrite">是否记入日志</param>
        /// <returns></returns>
        public static string ErrorHandler(string errorHead, Exception ex,bool isWrite)
        {
            //找到所有集成Exception的子类
            Assembly updateUtilAssembly = Type.GetType("UpdateUtil.UpdateLog").Assembly;
            IList expTypes = GetChildTypes("Exception", updateUtilAssembly);

            //判断是否为自定义的异常对象
            bool isUserException = false;
            string exName = ex.GetType().FullName;
            for (int i = 0; i < expTypes.Count; i++)
            {
                if (exName == ((Type)expTypes[i]).FullName)
                {
                    isUserException = true;
                    break;
                }
            }

            string handString = "";
            // A null head adds nothing; otherwise it is trimmed and followed by a comma, so a head
            // of " Copy failed " gives "Copy failed,".
            if (errorHead != null)
                handString = errorHead.Trim() + ",";
            if (isWrite)
            {
                // The log gets the real message and stack trace whatever text the user is shown.
                CommonUtil.Log.WriteLog(handString + ex.Message + "\r\n" + ex.StackTrace + "\r\n");
            }
            // Only exceptions of the matched types from this assembly pass their message to the
            // caller; framework exceptions are replaced by the fixed text.
            if (isUserException)
                handString += ex.Message;
            else
                handString += "错误原因请查看系统日志文件"; 
            
            return handString;
        }
	}
}
