using System;
using System.Diagnostics;
using System.Xml;
using System.Web;
using System.Configuration;
using System.Xml.XPath;
namespace CommonUtil
{
	/// <summary>
	/// 常用类方法：DbView解析，配置文件解析，xml缓存等。
	/// </summary>
	public class Config
	{
		public Config()
		{

		}
		/// <summary>
		/// 读取模块配置节点
		/// </summary>
		/// <param name="controlname"></param>
		/// <param name="module"></param>
		/// <param name="encode"></param>
		/// <returns></returns>
		public static XmlNode GetNodeByModule(string controlname,string module,string encode)
		{
			try
			{
				// Loads the file fresh on every call, with no cache. Any error, including a
				// missing file, yields null.
				XmlDataDocument xml = new XmlDataDocument();
				
				string fname = controlname + ".xml";
			
				string fn =GetModuleFileName(fname,"xml",encode);
				xml.Load(fn);
				string xp = "";
				// An empty module gives an empty XPath, which makes SelectSingleNode throw, so the
				// method returns null.
				if (module!=null && module!="")
					xp = "DataConfiger/" + module;
				XmlNode node =  xml.SelectSingleNode(xp);
				if (node!=null)
					return node;
			}
			catch
			{}
			return null;
		}
		/// <summary>
		/// 增加对Cache的支持，10000次操作可能只需10ms
		/// 
		/// 运行环境：Http
		/// </summary>
		/// <param name="type">类型：</param>
		/// <param name="dbcode">代码</param>
		/// <param name="xpath">XPath检索式</param>
		/// <param name="encode">编码</param>
		/// <returns>返回节点</returns>
		/// <remarks>
		/// 调用:
		///	
		/// <result name="Fields" xpath="/DataConfiger/DbView[@name='1030']">
		///		<tpl><![CDATA[<field type="{@datatype}" isconvert="{@isconvert}" ismulit="{@ismulit}" def="{@fieldcode}" code="{@fieldcode}">{@fieldname}</field>]]></tpl>
		///		<tpl for="."> <field>{@fieldname}</field></tpl>
		///	</result>
		///
		/// Config.GetNodeByType("Result","1030","/DataConfiger/DbView");
		/// Config.GetNodeByType(type,dbcode,xpath);
		/// type:配置类型
		/// </remarks>
		public static XmlNodeList GetNodeByType(string type,string dbcode,string xpath,string encode)
		{
			XmlNodeList nl=null;

			// The cache key covers encode, type and dbcode but not xpath. This works because the
			// cached object is the whole document, and xpath is applied afterwards.
			string key="type_"+ encode + "_" + type + "_" + dbcode;
			string dz = "";
			// An empty dbcode gives an empty path, the load fails, and null is returned.
			if (dbcode.Length!=0)
				dz = GetConfigFileName(dbcode + ".xml",type,encode);

			XmlDataDocument cxd = GetDoc(key,dz);
			if(cxd!=null)
				nl = cxd.SelectNodes(xpath);

			return nl; 
		}

		/// <summary>
		///		WebConfig专用函数
		/// </summary>
		/// <param name="filepath"></param>
		/// <param name="filename"></param>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public static XmlNodeList GetNodeByFile(string filepath,string filename,string xpath)
		{
			XmlNodeList nl=null;

			string key="file_" + filepath + "/" + filename;
			string fname = "";
			if (filename.Length!=0)
				fname = filepath + "/" + filename;

			XmlDataDocument cxd = GetDoc(key,fname);
			if(cxd!=null)
				nl = cxd.SelectNodes(xpath);

			return nl; 
		}

		/// <summary>
		///		使用文件全路径
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public static XmlNodeList GetNodeByFile(string filename,string xpath)
		{
			XmlNodeList nl=null;

			string key="file_" + filename;

			XmlDataDocument cxd = GetDoc(key,filename);
			if(cxd!=null)
				nl = cxd.SelectNodes(xpath);

			return nl; 
		}
		/// <summary>
		/// 对象化配置文件，Cache支持
		/// </summary>
		/// <param name="key"></param>
		/// <param name="dz"></param>
		/// <returns></returns>
		public static XmlDataDocument GetDoc(string key,string dz)
		{
			XmlDataDocument cxd = null ;
			try
			{
				// Documents are cached with no dependency or expiry, so edits to the file are not
				// seen until the entry is evicted. Callers share one mutable instance.
				if(HttpContext.Current.Cache[key]==null)
				{	
					cxd=new XmlDataDocument();
					cxd.Load(dz);
					HttpContext.Current.Cache.Insert(key,cxd);					
					return cxd;
				}			
				else	
				{	
					cxd=(XmlDataDocument)HttpContext.Current.Cache[key];
					return cxd;
				}
			}
			catch
			{ return null; }
		}

		/// <summary>
		/// 读取节点的一种方法：
		/// 支持查询：主要用于获取配置文件中，类型、库标识条件、节点的路径的查询
		/// 
		/// 问题：
		///		01 配置文件错误
		///		02 xpath错误，或者，节点不存在
		///		
		/// </summary>
		/// <param name="encode">GB/EN</param>
		/// <param name="type">配置类型</param>
		/// <param name="filename">下位类型 ：如库标识(1030)</param>
		/// <param name="xpath">节点路径：/DataConfiger/db</param>
		/// <returns>返回查询到的节点，如果出错，返回null。</returns>
		/// <remarks>
		/// 调用：
		///		Config.GetSingleNode("GB","db","","/DataConfiger/db[@name='1030']");
		///		dsDb.Locale("db.options[value = '{0}']");
		///		DataConfiger/db/options
		/// </remarks>
		public static XmlNode GetSingleNode(string encode,string type,string filename,string xpath)
		{
			XmlNode SingleNode=null;

			//缓存键值
			string key="node_" + encode + "_" + type + "_" + filename;
			string dz = GetConfigFileName(filename,type,encode);
			
			//获取Xml文档
			XmlDataDocument cxd = GetDoc(key,dz);
			
			if(cxd!=null)
				SingleNode = cxd.SelectSingleNode(xpath);

			return SingleNode; 
		}


		/// <summary>
		///		WebConfig数据获取函数
		/// </summary>
		/// <param name="type"></param>
		/// <param name="dbprefix"></param>
		/// <param name="dbcatalog"></param>
		/// <param name="filename"></param>
		/// <param name="encode"></param>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public static XmlNodeList GetNodeByConfig(string type,string dbprefix,string dbcatalog,string filename,string encode,string xpath)
		{
			XmlNodeList nl=null;
			if (filename!="")
			{
				string path=Config.GetConfigFileName("",type,encode);

				nl = Config.GetNodeByFile(path,filename,xpath);

			}
			else 
			{
				// Only a prefix containing "SCDB", together with a catalog, chooses the catalog
				// file. The check is case-sensitive.
				if (dbprefix.IndexOf("SCDB")==-1 || dbcatalog=="")
					nl = Config.GetNodeByType(type,dbprefix,xpath,encode);
				else
					nl = Config.GetNodeByType(type,dbcatalog,xpath,encode);
			}
		
			return nl;

		}



		/// <summary>
		/// 获取配置文件路径函数：
		///	在系统的application中搜索，找到路径的计算函数：						
		/// </summary>
		/// <param name="FileName">文件名称</param>
		/// <param name="type">改造后的路径形式：KSEDIT_ROOTPATH/Config/Type</param>
		/// <param name="encode">编码</param>
		/// <returns>物理完整路径 c:\program\</returns>
		/// Config.GetSingleNode(GetConfigFileName("DbView.xml","DbView"),"//db[@name=1030]");
		/// object GetSingleNode(path,config)
		/// path格式：
		///  1.编码：GB|ENG
		///  2.类型：Search
		///  3.文件名称：文件类型|库标识 1030.xml(带后缀名)
		///  4.XPath  ：/DataConfiger/DbView[@name='1030']
		public static string GetConfigFileName(string FileName,string type,string encode)
		{
			string dz;
			try
			{
				string ApplicationRootPath = System.Web.HttpRuntime.AppDomainAppVirtualPath;

				//默认配置文件
				string ConfigPath = "/config/" + encode + "/" + type;
				// For example, encode "GB" and type "Search" map to
				// <app>/config/GB/Search/FileName. Any failure yields "".
				dz = HttpContext.Current.Server.MapPath(ApplicationRootPath + ConfigPath);
				dz = dz + "/" + FileName;

				return dz;
			}
			catch
			{
				dz="";
			}

			return dz;
		}
		/// <summary>
		/// 对象缓存能力检测GetCacheFileName
		///	在系统的application中搜索，找到路径的计算函数：						
		/// </summary>
		public static string GetCacheFileName(string FileName,string type,string encode)
		{
			string dz;
			try
			{
				string ApplicationRootPath = System.Web.HttpRuntime.AppDomainAppVirtualPath;

				//对象缓存配置
				dz = HttpContext.Current.Server.MapPath(ApplicationRootPath + "/")
					+ GetConfigValue("CachePath") + "/"
					+ encode + "/" + type;
				dz = dz + "/" + FileName;

				return dz;
			}
			catch
			{
				dz="";
			}

			return dz;
		}


		/// <summary>
		/// 读取某节点属性
		/// </summary>
		/// <param name="node"></param>
		/// <param name="attriname"></param>
		/// <returns>返回此节点的属性</returns>
		public static string ReadNodeAttribute(XmlNode node, string attriname)
		{
			try
			{
				string retValue = node.Attributes[attriname].InnerText;
				return retValue;
			}
			catch(Exception e)
			{
				Trace.Write(e.Message);
				return null;
			}

		}

		/// <summary>
		/// 获取模块配置文件
		/// </summary>
		/// <param name="FileName"></param>
		/// <param name="type"></param>
		/// <param name="encode"></param>
		/// <returns></returns>
		public static string GetModuleFileName(string FileName,string type,string encode)
		{
			string dz;
			try
			{
				string ApplicationRootPath = System.Web.HttpRuntime.AppDomainAppVirtualPath;
				//默认配置文件
				dz = HttpContext.Current.Server.MapPath(ApplicationRootPath + "/skin/" + encode + "/xml");
				dz = dz + "/" + FileName;
				return dz;
			}
			catch
			{ return "";			}
		}
		/// <summary>
		/// Xml节点解析函数
		/// </summary>
		/// <param name="node"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static string GetInnerText(XmlNode node,string name)
		{
			XmlNode xn = node.SelectSingleNode(name);
			if(xn==null) return "";
			return xn.InnerText;
		}
		/// <summary>
		/// 读取Web.config配置项
		/// </summary>
		/// <param name="sKey"></param>
		/// <returns>返回配置项</returns>
		public static string GetConfigValue(string sKey)
		{
			string retVal="";
			// A missing key gives "" rather than null.
			retVal=ConfigurationSettings.AppSettings[sKey];
			if (retVal==null) retVal="";
			return retVal;            
		}

		/// <summary>
		/// 数据库名称解析
		/// </summary>
		/// <param name="encode"></param>
		/// <param name="type"></param>
		/// <param name="fileName"></param>
		/// <param name="dbPrefix"></param>
		/// <param name="dbName"></param>
		/// <returns></returns>
		public static XmlNode GetNodeByCatalogName(string encode,Type type,string fileName,string dbPrefix,string dbName)
		{
			// The Type enum's name forms the folder name, so Navi maps to Config/<encode>/Navi/.
			// Only Navi is handled, and every other value returns null.
			string file = System.Web.HttpContext.Current.Request.PhysicalApplicationPath+ "Config/"+ encode + "/" + type + "/" + fileName;
			switch(type.ToString().ToUpper().Trim())
			{
				case "NAVI": // 此方法中传入的编码将和实际配置文件中定义的内容有差异，配置文件中定义的编码为Scdb200600，200601等
					XmlNodeList xnl = XmlAdapter.GetRootList(file,"/root/Config/DbPrefix");
					XmlNode dbPre = null;
					try
					{
						xnl = XmlAdapter.GetRootList(file,"/root/Config/DbPrefix");
						foreach (XmlNode xn in xnl)
						{
							if (xn.Attributes["Name"].InnerText.ToUpper().Trim() == dbPrefix.ToUpper().Trim())
							{
								// A matching prefix with no children is itself the answer.
								// Otherwise its children are searched by CatalogName.
								if (xn.ChildNodes.Count == 0)
								{
									return xn;						
								}
								else
								{
									dbPre = xn;
									break;
								}
							}
						}
					
						// When no prefix matches, dbPre is null, and this throws into the catch,
						// which returns null.
						xnl = dbPre.ChildNodes;
						foreach (XmlNode xn in xnl)
						{
							if (xn.Attributes["CatalogName"].InnerText.ToUpper().Trim() == dbName.ToUpper().Trim())
							{
								return xn;						
							}
						}
					}
					catch(Exception e)
					{
						System.Diagnostics.Trace.WriteLine(e.Message);
					}
					break;
				default:
					break;
			}
			return null;
		}

		public string turnConfig(string path)
		{
			XmlDocument doc = new XmlDocument();
			path = HttpContext.Current.Server.MapPath(path);
			doc.Load(path);
			// The XPath uses a Chinese element name, so the config file must use that same element
			// name.
			XmlNodeList nodes = doc.SelectNodes("DataConfiger/config/检索区域/tab");
			string retStr = "";
			foreach(XmlNode child in nodes)
			{
				XmlElement elt = (XmlElement)child;
				if(elt.GetAttribute("hidden")!="yes")
				{
					// Visible tabs are written as "id;caption;default;" followed by child texts
					// joined with commas, and tabs are separated by "|". For example:
					// "t1;Title;1;a,b|t2;...".
					retStr += elt.GetAttribute("id") + ";"
						   + elt.GetAttribute("caption") + ";"
						   + elt.GetAttribute("default") + ";";
					XmlNodeList xnl = elt.ChildNodes;
					foreach(XmlNode c in xnl)
					{
						if(c.HasChildNodes)
							retStr += c.InnerText + ",";
					}
					// This strips the last comma. When there are no child texts, it strips the ";"
					// after default instead.
					retStr = retStr.Substring(0,retStr.Length-1);
					retStr += "|";
				}
			}
			if(retStr.Length==0)
				return retStr;
			return retStr.Substring(0,retStr.Length-1);
		}
	}
}
