using System.Xml;

namespace RennoFen.UI.Controls
{
    /// <summary>
    /// The UI settings file (FileName): under its root each form has a node of its name, whose
    /// backColor, borderColor, borderSize and roundSize attributes give its look. Refresh rereads it;
    /// while the file can't be read, Root is null.
    /// </summary>
    public class UIConfig
    {
        public static string FileName = "UIConfig.xml";

        private static UIConfig instance;
        public static UIConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UIConfig();
                    instance.Refresh();
                }
                return instance;
            }
        }

        private XmlNode root;
        public XmlNode Root
        {
            get { return root; }
        }

        public void Refresh()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(FileName);
                root = doc.DocumentElement;
            }
            catch (System.Exception)
            {
                root = null;
            }
        }
    }
}
