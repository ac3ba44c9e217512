using System.Xml;

namespace CommonUtil
{
	/// <summary>
	/// 读写XML配置文件中的节点：名称用“.”隔开各级节点（download.updatefileListUrl 即
	/// &lt;download&gt;&lt;updatefileListUrl&gt;），从根节点下开始，也可以是根节点本身
	/// </summary>
	public class XmlConfigUtil
	{
		private string path;
		private XmlDocument doc = new XmlDocument();

		public XmlConfigUtil(string path)
		{
			this.path = path;
			doc.Load(path);
		}

		private XmlNode GetNode(string name)
		{
			string xpath = name.Replace('.', '/');
			return doc.SelectSingleNode("/" + xpath + " | /*/" + xpath);
		}

		/// <summary>
		/// 节点的文本，节点不存在时为null
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public string GetXmlConfig(string name)
		{
			XmlNode node = GetNode(name);
			return node == null ? null : node.InnerText;
		}

		/// <summary>
		/// 设置节点的文本并保存文件
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public void SaveXmlConfig(string name, string value)
		{
			GetNode(name).InnerText = value;
			doc.Save(path);
		}

		/// <summary>
		/// 节点的子节点，节点不存在时为null
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public XmlNode[] GetSelectedNodes(string name)
		{
			XmlNode node = GetNode(name);
			if (node == null)
				return null;
			XmlNode[] nodes = new XmlNode[node.ChildNodes.Count];
			for (int i = 0; i < nodes.Length; i++)
				nodes[i] = node.ChildNodes[i];
			return nodes;
		}

		/// <summary>
		/// 节点属性的文本，属性不存在时为null
		/// </summary>
		/// <param name="node"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public string GetNodeAttribute(XmlNode node, string name)
		{
			return XmlAdapter.ReadNodeAttribute(node, name);
		}
	}
}
