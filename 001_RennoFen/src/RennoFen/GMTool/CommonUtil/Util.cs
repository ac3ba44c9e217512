/*
 * A lazily created Util gathers shared helpers. It locates files under AppDir and DataDir, reads
 * config and XML files, loads binary-serialized Language and CommonData into their singletons,
 * writes daily log files, binds values into controls, reports ResultGroup errors and builds
 * WorkParameters for commands. The config and data loaders catch exceptions and pass stack traces
 * to WriteLog, which swallows its own failures. A failed load therefore only leaves a log line,
 * and the target keeps its previous value. All GetOrderParams overloads end in the
 * seventeen-argument version that adds the fixed parameter set; the DateTime overloads then
 * overwrite the two date entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.IO.IsolatedStorage;
using System.Resources;
using System.Drawing;
using System.Runtime.Serialization;
using RennoFen.GMTool.TransferData;
using RennoFen.GMTool.BaseData;
using RennoFen.GMTool.Error;
using RennoFen.UI.Controls;
using RennoFen.GMTool.GmClientCommon;

namespace RennoFen.GMTool.CommonUtil
{
    public class Util
    {
        public bool IsRun = false;

        /// <summary>
        /// These paths are relative to the working directory. For example, AppDir + ConfigXMLURL
        /// gives ./GMTool/config.xml, and DataDir + "language.lib" gives
        /// ../CommonData/language.lib.
        /// </summary>
        public string AppDir = "./GMTool";
        public string DataDir = "../CommonData/";
        public string ConfigXMLURL = "/config.xml";

        private static Util instance;
        public static Util Instance
        {
            get
            {
                if (instance == null)
                    instance = new Util();
                return instance;
            }
        }

        private XmlDocument configXML;
        /// <summary>
        /// If loading fails, the error is logged and the new XmlDocument stays cached, so later
        /// calls return it without retrying the load.
        /// </summary>
        public XmlDocument ConfigXML
        {
            get
            {
                if (configXML == null)
                {
                    try
                    {
                        configXML = new XmlDocument();
                        configXML.Load(AppDir + ConfigXMLURL);
                    }
                    catch (Exception e1)
                    {
                        WriteLog("Config File Loading Error : " + e1.StackTrace);
                    }
                }

                return configXML;
            }
        }

        public Dictionary<string, Image> CashItemImages = new Dictionary<string, Image>();
        /// <summary>
        /// Scans the children of the second top-level node, which is the root after an XML
        /// declaration. It returns the first node whose version attribute matches, or null. A child
        /// without that attribute throws.
        /// </summary>
        public XmlNode GetVersionNode(string version)
        {
            foreach (XmlNode node in ConfigXML.ChildNodes[1].ChildNodes)
            {
                if (node.Attributes["version"].Value == version)
                    return node;
            }

            return null;
        }

        /// <summary>
        /// Searches only the direct children and returns the first match or null. Unlike GetChild,
        /// a null node throws.
        /// </summary>
        public XmlNode FindChildNode(XmlNode node, string nodename)
        {
            XmlNode ret = null;
            foreach (XmlNode chNode in node.ChildNodes)
            {
                if (chNode.Name == nodename)
                {
                    ret = chNode;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Null, "0" and "" give false, and every other value gives true. DBNull.Value prints as
        /// "", so it gives false, while "2" gives true.
        /// </summary>
        public Boolean IntToCheckBoxValue(object obj)
        {
            if (obj == null)
                return false;

            if ((obj.ToString() == "0") || (obj.ToString() == ""))
                return false;

            return true;
        }

        /// <summary>
        /// Only entries whose value is an Image are kept. A duplicate key makes Dictionary.Add
        /// throw, which ends the read; images added before it stay, and the error is logged.
        /// </summary>
        public void MakeCashItemImage()
        {
            try
            {
                using (System.Resources.ResourceReader reader = new System.Resources.ResourceReader(AppDir + @"/CashItemImage.resources"))
                {
                    foreach (DictionaryEntry ent in reader)
                    {
                        if (ent.Value is System.Drawing.Image)
                            CashItemImages.Add(ent.Key.ToString(), ent.Value as System.Drawing.Image);
                    }
                }
            }
            catch (Exception e1)
            {
                WriteLog("MakeCashItemImage Error : " + e1.StackTrace);
            }
        }

        /// <summary>
        /// Writes to
        /// AppDir/log/&lt;year&gt;/&lt;month&gt;/&lt;year&gt;&lt;month&gt;&lt;day&gt;.txt, creating
        /// folders as needed. It moves the process working directory into each folder in turn.
        /// Every failure is swallowed, so logging never throws to callers.
        /// </summary>
        public void WriteLog(String str)
        {
            // The finally block puts back the working directory saved here, so relative paths used
            // elsewhere keep resolving from the original directory.
            string prevDir = Directory.GetCurrentDirectory();
            try
            {
                Directory.SetCurrentDirectory(AppDir);

                if (!Directory.Exists(@"./log"))
                    Directory.CreateDirectory(@"./log");

                Directory.SetCurrentDirectory(@"./log");

                // The formats pad numbers: {0:00} turns month 3 into "03", and {0:0000} gives a
                // four-digit year.
                if (!Directory.Exists(string.Format("{0:0000}", DateTime.Now.Year)))
                    Directory.CreateDirectory(string.Format("{0:0000}", DateTime.Now.Year));

                Directory.SetCurrentDirectory(string.Format("{0:0000}", DateTime.Now.Year));

                if (!Directory.Exists(string.Format("{0:00}", DateTime.Now.Month)))
                    Directory.CreateDirectory(string.Format("{0:00}", DateTime.Now.Month));

                Directory.SetCurrentDirectory(string.Format("{0:00}", DateTime.Now.Month));

                string strFileBase =
                    string.Format("{0:0000}", DateTime.Now.Year)
                    + string.Format("{0:00}", DateTime.Now.Month)
                    + string.Format("{0:00}", DateTime.Now.Day);

                string strFileName = strFileBase + ".txt";
                // CreateNew starts a new daily file and Append adds to an existing one.
                FileMode fm = FileMode.CreateNew;

                if (File.Exists(strFileName))
                    fm = FileMode.Append;

                FileStream fs = new FileStream(strFileName, fm);
                // UTF-16 text. StreamWriter writes the byte-order mark only at stream position 0,
                // so appended lines do not repeat it.
                StreamWriter sw = new StreamWriter(fs, Encoding.Unicode);

                sw.WriteLine(str);
                sw.Close();
                fs.Close();
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    Directory.SetCurrentDirectory(prevDir);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Deserializes DataDir/language.lib with BinaryFormatter, using BaseDataBinder to resolve
        /// types. The "as" cast stores null in Language.Instance if the object has another type. If
        /// opening the file fails, the error is logged and Language.Instance is left unchanged.
        /// </summary>
        public void LoadLanguage()
        {
            try
            {
                FileStream fs = null;
                IFormatter fm = null;

                fs = new FileStream(DataDir + "language.lib", FileMode.Open, FileAccess.Read);
                fm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                fm.Binder = new BaseDataBinder();


                using (fs)
                    Language.Instance = fm.Deserialize(fs) as Language;
            }
            catch (Exception e1)
            {
                WriteLog("Language Loading Error : " + e1.StackTrace);
            }
        }

        /// <summary>
        /// Same steps as LoadLanguage, applied to commondata.lib and the CommonData singleton.
        /// </summary>
        public void LoadDefDB()
        {
            try
            {
                FileStream fs = null;
                IFormatter fm = null;

                fs = new FileStream(DataDir + "commondata.lib", FileMode.Open, FileAccess.Read);
                fm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                fm.Binder = new BaseDataBinder();

                using (fs)
                    CommonData.Instance = fm.Deserialize(fs) as CommonData;

            }
            catch (Exception e1)
            {
                WriteLog("DefaultData Loading Error : " + e1.StackTrace);
            }
        }

        /// <summary>
        /// Reads AppDir/filename and returns its second top-level node. Nothing is caught here, so
        /// load errors reach the caller.
        /// </summary>
        public XmlNode LoadXml(string filename)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(AppDir + "/" + filename);

            return doc.ChildNodes[1];
        }

        public XmlNode GetChild(XmlNode node, string name)
        {
            if (node != null)
            {
                foreach (XmlNode n in node.ChildNodes)
                {
                    if (n.Name == name)
                        return n;
                }
            }

            return null;
        }

        /// <summary>
        /// Any string the Guid constructor rejects, including null, yields Guid.Empty.
        /// </summary>
        public Guid GuidParse(string strGuid)
        {
            try
            {
                return new Guid(strGuid);
            }
            catch
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Codes not listed keep the default text: 2 gives "Day", while 7 gives "Unlimit", the same
        /// as 3.
        /// </summary>
        public string getTimeTypeString(int n)
        {
            string strTimeTypeString = "Unlimit";

            switch (n)
            {
                case 3:
                    strTimeTypeString = "Unlimit";
                    break;
                case 0:
                    strTimeTypeString = "Minute";
                    break;
                case 1:
                    strTimeTypeString = "Hour";
                    break;
                case 2:
                    strTimeTypeString = "Day";
                    break;
                case 4:
                    strTimeTypeString = "Count";
                    break;
            }

            return strTimeTypeString;
        }

        /// <summary>
        /// TryParse leaves v at 0 on failure, so "12" gives 12 while "1.5" gives 0. A null argument
        /// throws on ToString.
        /// </summary>
        public int ParseInt32(object o)
        {
            int v = 0;
            Int32.TryParse(o.ToString(), out v);

            return v;
        }

        /// <summary>
        /// Null is treated as DBNull, and each control type gets its own empty value: "" for text,
        /// 0 for numbers, DateTime.Now for dates. A ComboBox without a DataSource takes the data as
        /// an item index; with one, it selects by value. Other control types are left untouched.
        /// </summary>
        public void ControlBindData(Control c, object data)
        {
            if (data == null)
                data = DBNull.Value;

            if (c is TextBox)
                (c as TextBox).Text = data == DBNull.Value ? "" : data.ToString();
            else if (c is Label)
                (c as Label).Text = data == DBNull.Value ? "" : data.ToString();
            else if (c is UNumberField)
                (c as UNumberField).Value = Convert.ToInt32(data == DBNull.Value ? 0 : data);
            else if (c is NumericUpDown)
                (c as NumericUpDown).Value = Convert.ToInt32(data == DBNull.Value ? 0 : data);
            else if (c is ComboBox)
            {
                if ((c as ComboBox).DataSource == null)
                    (c as ComboBox).SelectedIndex = Convert.ToInt32(data == DBNull.Value ? 0 : data);
                else
                    (c as ComboBox).SelectedValue = data;
            }
            else if (c is DateTimePicker)
                (c as DateTimePicker).Value = Convert.ToDateTime(data == DBNull.Value ? DateTime.Now : data);
        }

        /// <summary>
        /// Returns true when there is neither a group error nor any command error. Otherwise it
        /// logs the details, shows them in a message box headed by errorMsg, and returns false.
        /// </summary>
        public Boolean ErrorCheck(ResultGroup ir, string errorMsg)
        {
            StringBuilder sb = new StringBuilder();

            if (ir.GroupError.Type != GroupErrorType.None)
            {
                sb.Append(ir.GroupError.JobName);
                sb.Append("\r\n");
                sb.Append(ir.GroupError.Message);
                sb.Append("\r\n");
                sb.Append(ir.GroupError.StackTrace);
                sb.Append("\r\n");
            }

            foreach (CommandResult cr in ir.GetCommandList())
            {
                if (cr.CommandError != null)
                {
                    sb.Append(cr.CommandError.Message);
                    sb.Append("\r\n");
                    sb.Append(cr.CommandError.StackTrace);
                    sb.Append("\r\n");
                }
            }

            if (sb.Length > 0)
            {
                ErrorLog(ir, errorMsg);
                // Inserting at 0 in reverse order puts errorMsg first, followed by a line break.
                sb.Insert(0, "\r\n");
                sb.Insert(0, errorMsg);
                MessageBox.Show(sb.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes one log entry framed by start and end marker lines. It holds the group error, if
        /// any, and every command error.
        /// </summary>
        private void ErrorLog(ResultGroup ir, string errorMsg)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("// " + System.DateTime.Now + " - " + errorMsg + " Start //===============================================================\r\n");

            if (ir.GroupError.Type != GroupErrorType.None)
            {
                sb.Append("GROUP ERROR MESSAGE : " + ir.GroupError.Message + "\r\n");
                sb.Append(ir.GroupError.StackTrace + "\r\n");
            }

            foreach (CommandResult cr in ir.GetCommandList())
            {
                if (cr.CommandError != null)
                {
                    sb.Append("COMMAND ERROR MESSAGE : " + cr.CommandError.Message + "\r\n");
                    sb.Append(cr.CommandError.StackTrace + "\r\n");
                }
            }

            sb.Append("// " + errorMsg + " End //===========================================================================================");

            WriteLog(sb.ToString());
        }

        /// <summary>
        /// Fixes the realm at 0 and the channel at -1. The two date parameters then replace the
        /// defaults added by the base overload, under the same keys.
        /// </summary>
        public WorkParameters GetOrderParams(Guid guid1, Guid guid2, int cmdType,
            int iv1, int iv2, int iv3, int iv4, int iv5,
            Int64 bv1, Int64 bv2, Int64 bv3, Int64 bv4, Int64 bv5,
            string msg1, string msg2, DateTime dt1, DateTime dt2)
        {
            int realmNo = 0;
            int channelNo = -1;

            WorkParameters wp = GetOrderParams(realmNo, channelNo, guid1, guid2, cmdType,
                    iv1, iv2, iv3, iv4, iv5,
                    bv1, bv2, bv3, bv4, bv5, msg1, msg2);

            Parameter pdt1 = new Parameter("dtTime1", dt1, SqlType.DateTime, 0, false);
            Parameter pdt2 = new Parameter("dtTime2", dt2, SqlType.DateTime, 0, false);

            wp.Param["dtTime1"] = pdt1;
            wp.Param["dtTime2"] = pdt2;

            return wp;
        }

        public WorkParameters GetOrderParams(int realmNo, int channelNo, Guid guid1, Guid guid2, int cmdType,
            int iv1, int iv2, int iv3, int iv4, int iv5,
            Int64 bv1, Int64 bv2, Int64 bv3, Int64 bv4, Int64 bv5,
            string msg1, string msg2, DateTime dt1, DateTime dt2)
        {
            WorkParameters wp = GetOrderParams(realmNo, channelNo, guid1, guid2, cmdType,
                    iv1, iv2, iv3, iv4, iv5,
                    bv1, bv2, bv3, bv4, bv5, msg1, msg2);

            Parameter pdt1 = new Parameter("dtTime1", dt1, SqlType.DateTime, 0, false);
            Parameter pdt2 = new Parameter("dtTime2", dt2, SqlType.DateTime, 0, false);

            wp.Param["dtTime1"] = pdt1;
            wp.Param["dtTime2"] = pdt2;

            return wp;
        }

        /// <summary>
        /// Adds the same fixed set of keys every time, with the admin id and name taken from Env.
        /// Because WorkParameters stores them in a SortedList, they are kept in key order, not in
        /// the order added here. The two dates get the constant shown until a DateTime overload
        /// replaces them.
        /// </summary>
        public WorkParameters GetOrderParams(int realmNo, int channelNo, Guid guid1, Guid guid2, int cmdType,
            int iv1, int iv2, int iv3, int iv4, int iv5,
            Int64 bv1, Int64 bv2, Int64 bv3, Int64 bv4, Int64 bv5,
            string msg1, string msg2)
        {
            WorkParameters wp = new WorkParameters();
            wp.add("f_adminID", Env.Instance.MyId, SqlType.Char, 15);


            wp.add("f_adminName", Env.Instance.MyName, SqlType.NVarChar, 50);
            wp.add("CmdType", cmdType, SqlType.Int);
            wp.add("RealmNo", realmNo, SqlType.Int);
            wp.add("ChannelNo", channelNo, SqlType.Int);
            wp.add("GUID1", guid1, SqlType.UniqueIdentifier);
            wp.add("GUID2", guid2, SqlType.UniqueIdentifier);
            wp.add("iValue1", iv1, SqlType.Int);
            wp.add("iValue2", iv2, SqlType.Int);
            wp.add("iValue3", iv3, SqlType.Int);
            wp.add("iValue4", iv4, SqlType.Int);
            wp.add("iValue5", iv5, SqlType.Int);
            wp.add("biValue1", bv1, SqlType.BigInt);
            wp.add("biValue2", bv2, SqlType.BigInt);
            wp.add("biValue3", bv3, SqlType.BigInt);
            wp.add("biValue4", bv4, SqlType.BigInt);
            wp.add("biValue5", bv5, SqlType.BigInt);
            wp.add("Message1", msg1, SqlType.NVarChar, 1000);
            wp.add("Message2", msg2, SqlType.NVarChar, 1000);
            wp.add("dtTime1", new DateTime(1900, 1, 1), SqlType.DateTime);
            wp.add("dtTime2", new DateTime(1900, 1, 1), SqlType.DateTime);

            return wp;
        }
    }
}
