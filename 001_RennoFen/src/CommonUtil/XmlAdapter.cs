/*
 * Static helpers that either load an XML file or take an already loaded node, and pull out child
 * text, attributes or matching nodes by XPath. The file-based overloads check File.Exists and load
 * the file again on every call, with no caching. When the file or node is missing, they return a
 * marker: a one-slot array, an empty string or null, depending on the method. Config reads its
 * DbPrefix entries through GetRootList.
 */
using System;
using System.IO;
using System.Xml;
using System.Diagnostics;

namespace CommonUtil
{
	public class XmlAdapter
    {
		public XmlAdapter()
		{
		}
		/// <summary>
		/// 返回此路径下节点中的子节点数组
		/// </summary>
		/// <param name="filepath"></param>
		/// <param name="itempath"></param>
		/// <returns></returns>
		public static String[] ReadItems(string filepath, string itempath)
		{
			if(!File.Exists(filepath))
				return new String[1];

			XmlDocument doc = new XmlDocument();
			doc.Load(filepath);
			XmlNode node = doc.SelectSingleNode(itempath);
			if( node == null )
				return new String[1];
			// There is one entry per direct child, including text or comment nodes, each holding
			// that child's InnerText.
			String[] retValue = new string[node.ChildNodes.Count];
			for (int i = 0; i < retValue.Length; i++)
				retValue[i] = node.ChildNodes[i].InnerText;
			node = null;
			return retValue;
		}

		/// <summary>
		/// 读取第一个节点的文本, 若出错则返回空字符串
		/// </summary>
		/// <param name="filepath"></param>
		/// <param name="itempath"></param>
		/// <returns></returns>
		public static string ReadItem(string filepath, string itempath)
		{
			if( !File.Exists(filepath) )
				return "";

			XmlDocument doc = new XmlDocument();
			doc.Load(filepath);
			XmlNode node = doc.SelectSingleNode(itempath);

			if( node == null )
				return "";

			string retValue = "";

			// Child texts are joined with no separator. For example, <a><b>x</b><c>y</c></a> gives
			// "xy".
			for( int i = 0; i < node.ChildNodes.Count; i ++)
				retValue += node.ChildNodes[i].InnerText;

			node = null;

			return retValue;
		}

		/// <summary>
		/// 返回指定节点
		/// </summary>
		/// <param name="filepath"></param>
		/// <param name="itempath"></param>
		/// <param name="item"></param>
		/// <param name="values"></param>
		/// <returns></returns>
		public static string ReadItem(string filepath, string itempath, string item, string values)
		{
			if(!File.Exists(filepath))
				return "";

			XmlDocument doc = new XmlDocument();
			doc.Load(filepath);
			XmlNode node = doc.SelectSingleNode(itempath);

			if( node == null )
				return "";

			string retValue = "";
			for( int i = 0; i < node.ChildNodes.Count; i ++)
			{
				// The indexer picks each child's first element named item. A match returns that
				// text, so the result is either values itself or "". A child lacking that element
				// throws.
				if( node.ChildNodes[i][item].InnerText == values )
				{
					retValue = node.ChildNodes[i][item].InnerText;
					break;
				}
			}

			node = null;
			return retValue;
		}

		/// <summary>
		/// 指定节点中的指定元素文本数组
		/// </summary>
		/// <param name="root"></param>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public static String[] ReadItems(XmlNode root, string xpath)
		{
			XmlNodeList nlList = root.SelectNodes(xpath);
			if(nlList==null) return null;
			String[] retValue = new string[nlList.Count];
			for (int i = 0; i < retValue.Length; i++)
				retValue[i] = nlList[i].InnerText;
			nlList = null;
			return retValue;
		}
		
		/// <summary>
		/// 返回指定节点
		/// </summary>
		/// <param name="root"></param>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public static string ReadItem(XmlNode root, string xpath)
		{
			if(root==null)return null;
				if ( root.SelectNodes(xpath)!=null)
	            {
					if (root.SelectNodes(xpath).Count>0)
					{
						// root[xpath] finds the first child element with that name, so text comes
						// back only when xpath is a plain child element name. The text is trimmed.
						return root[xpath].InnerText.Trim();
					}
					else
						return null;
				}
				else
					return null;
		}

		/// <summary>
		/// 读取节点属性
		/// </summary>
		/// <param name="node"></param>
		/// <param name="attriname"></param>
		/// <returns></returns>
		public static string ReadNodeAttribute(XmlNode node, string attriname)
		{
			try
			{
				// A missing attribute makes Attributes[attriname] null. The resulting exception is
				// traced and the method returns null.
				string retValue = node.Attributes[attriname].InnerText;
				return retValue;
			}
			catch(Exception e)
			{
                Trace.Write(e.Message);
				return null;
			}

		}

		public static string GetElementContent(XmlNode node,string XmlPathNode)
		{
			// A path matching nothing makes SelectSingleNode return null, so this line throws.
			return node.SelectSingleNode(XmlPathNode).InnerText;  
		}

		/// <summary>
		/// 获得根结点
		/// </summary>
		/// <param name="filepath">XML文档文件名</param>
		/// <param name="xpath">XPath表达式</param>
		/// <param name="itemname"></param>
		/// <param name="itemvalue"></param>
		/// <returns></returns>
		public static XmlNode GetRoot(string filepath, string xpath, string itemname, string itemvalue)
		{
			if(!File.Exists(filepath))
				return null;

			XmlDocument doc = new XmlDocument();
			doc.Load(filepath);

			if(doc==null) return null;

			XmlNodeList nodelist = doc.SelectNodes(xpath);

			if(nodelist==null) return null;

			// When both filters are empty, the first match is returned, or null when nothing
			// matches.
			if(itemname=="" && itemvalue=="")
			{
				return nodelist[0];
			}

			foreach(XmlNode nd in nodelist)
			{
				// itemname is an XPath relative to each node. Its text must equal itemvalue
				// exactly.
				if( nd.SelectSingleNode(itemname).InnerText == itemvalue)
				{
					return nd;
				}
			}

			return null;
		}
		/// <summary>
		/// 获得根结点
		/// </summary>
		/// <param name="root"></param>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public static XmlNode GetRoot(XmlNode root,string xpath)
		{
			// The indexer takes a child element name, not an XPath expression.
			if(root!=null) return root[xpath];
			return null;
		}
		/// <summary>
		/// 获得根结点
		/// </summary>
		/// <param name="filepath"></param>
		/// <param name="xpath"></param>
		/// <param name="itemname"></param>
		/// <param name="itemvalue"></param>
		/// <returns></returns>
		public static XmlNode[] GetRoot(string filepath, string xpath, string itemname, string[] itemvalue)
		{
			if(!File.Exists(filepath))
				return null;

			XmlDocument doc = new XmlDocument();
			doc.Load(filepath);

			if(doc==null) return null;

			XmlNodeList nlist = doc.SelectNodes(xpath);

			if(nlist==null) return null;

			// Slots fill in document order, one per match. A node matching two entries in
			// itemvalue takes two slots.
			XmlNode[] retnodes = new XmlNode[itemvalue.Length];

			int iFlag=0;
			foreach(XmlNode lnode in nlist)
			{
				for(int i=0;i<itemvalue.Length;i++)
					if(lnode.SelectSingleNode(itemname).InnerText == itemvalue[i])
					{
						retnodes[iFlag] = lnode;
						iFlag ++;
						// The array is returned only once every slot is filled. For example,
						// values {"a","b"} with nodes a, c, b give [a, b], while a single match
						// gives null.
						if(iFlag>=retnodes.Length)
							return retnodes;
					}
			}

			return null;
		}

		public static XmlNode GetRoot(string filepath,string xpath)
		{
			if(!File.Exists(filepath))
				return null;

			XmlDocument doc = new XmlDocument();
			doc.Load(filepath);

			if(doc==null) return null;

			XmlNode node = doc.SelectSingleNode(xpath);
			if(node==null)
				return null;

			return node;
		}

		public static XmlNodeList GetRootList(string filepath,string xpath)
		{
			if(!File.Exists(filepath))
				return null;

			XmlDocument doc = new XmlDocument();
			doc.Load(filepath);

			if(doc==null) return null;

			// The document is loaded fresh each time, so edits to the file show up on the next
			// call.
			XmlNodeList nodelist = doc.SelectNodes(xpath);
			if(nodelist==null)
				return null;

			return nodelist;
		}

		public static XmlNodeList GetRootList(XmlNode root,string xpath)
		{
			if(root==null) return null;

			XmlNodeList nodelist = root.SelectNodes(xpath);

			if(nodelist==null) return null;

			return nodelist;
		}

		public static XmlNode GetRoot(XmlNodeList nodelist,string attriname,string attrivalue)
		{
			
			
			try
		    {
					foreach (XmlNode node in nodelist)
					{
						// The comparison trims and ignores case. A node lacking the attribute
						// throws, which ends the whole search with null even if a later node would
						// match.
						if ( node.Attributes[attriname].InnerText.ToUpper().Trim() == attrivalue.ToUpper().Trim())
						{
							return node;						
						}
					}
			}
			catch(Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message);
			}
				
			return null;
			
      	}
	}
}
