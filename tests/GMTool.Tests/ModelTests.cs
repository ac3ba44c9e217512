/*
 * Tests the job tree in CharacterClass, the conversion of cash item rows into WorkParameters for
 * saving and deleting, gacha group rows, and Util's binding, conversion, order-parameter,
 * error-check, logging and language-loading helpers. Every test starts with GmTool.Start, so the
 * singletons Util.Instance, DataUtil.Instance, CharacterClass.Instance and Language.Instance hold
 * the loaded data the assertions read. The Row helper lets a record constructor read one DataRow
 * without any database, and LogText reads back the dated log file that WriteLog and ErrorCheck
 * append to.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using RennoFen.GMTool.BaseData;
using RennoFen.GMTool.CommonUtil;
using RennoFen.GMTool.Error;
using RennoFen.GMTool.GmClientCommon;
using RennoFen.GMTool.TransferData;
using RennoFen.UI.Controls;
using Xunit;

namespace GMTool.Tests
{
    // The job tree, the cash item records and Util.
    public class ModelTests
    {
        public ModelTests()
        {
            // xUnit runs this constructor before each Fact, so Start is called again for every
            // test and must tolerate being repeated.
            GmTool.Start();
        }

        [Fact]
        public void CharacterClassWalksTheJobTree()
        {
            CharacterClass classes = CharacterClass.Instance;
            // GetCurrentJob returns the entry for a type, and its JobName is the text in the
            // loaded language.
            Assert.Equal("Guardian", classes.GetCurrentJob(JobType.가디언).JobName);
            // Not every type's name is a job title: 아라고뉴 gives "nothing".
            Assert.Equal("nothing", classes.GetCurrentJob(JobType.아라고뉴).JobName);
            // 메이지 has no previous job, so null comes back.
            Assert.Null(classes.GetPreviousJob(JobType.메이지));
            Assert.Equal(JobType.가디언, classes.GetPreviousJob(JobType.다크스토커).Type);
            // Previous-job links cross between lines: 파이터_1 follows 아처, and 아처_2 follows 다크스토커.
            Assert.Equal(JobType.아처, classes.GetPreviousJob(JobType.파이터_1).Type);
            Assert.Equal(JobType.다크스토커, classes.GetPreviousJob(JobType.아처_2).Type);
            // GetJobGroup returns the whole line a type belongs to, in order; for 메이지_2 that is
            // five jobs, starting at 파이터.
            Assert.Equal(new[] { JobType.파이터, JobType.러너, JobType.대장장이, JobType.메이지_2, JobType.마왕 },
                classes.GetJobGroup(JobType.메이지_2).Select(j => j.Type).ToArray());
            // Any member of a line yields the same group as its first member.
            Assert.Equal(classes.GetJobGroup(JobType.파이터).Select(j => j.Type).ToArray(), classes.GetJobGroup(JobType.러너).Select(j => j.Type).ToArray());
            Assert.Equal(JobType.가디언, classes.GetJobGroup(JobType.배찌_2)[0].Type);
            // GetJobList gives a text/value table with 27 rows, where value is the row's index as
            // a string, so row 26 has "26".
            DataTable jobs = classes.GetJobList();
            Assert.Equal(27, jobs.Rows.Count);
            Assert.Equal("로랑시아", jobs.Rows[26]["text"]);
            Assert.Equal("26", jobs.Rows[26]["value"]);
        }

        /// <summary>
        /// Even positions are column names and odd positions are values; every column has type
        /// object, so DBNull and any value fit. For example, Row("Idx", 5, "Name", "Hats") gives
        /// columns Idx and Name with the values 5 and "Hats", and pair i/2 lands in column i/2. The
        /// row is made by NewRow and never added to the table.
        /// </summary>
        private static DataRow Row(params object[] columnsAndValues)
        {
            DataTable table = new DataTable();
            for (int i = 0; i < columnsAndValues.Length; i += 2)
                table.Columns.Add((string)columnsAndValues[i], typeof(object));
            DataRow row = table.NewRow();
            for (int i = 0; i < columnsAndValues.Length; i += 2)
                row[i / 2] = columnsAndValues[i + 1];
            return row;
        }

        [Fact]
        public void CashItemRecordsBecomeSaveAndDeleteParameters()
        {
            // Every column except Idx and Name is DBNull, to check the defaults.
            CashItemCategory empty = new CashItemCategory(Row("Idx", 5, "Step", DBNull.Value, "Rank", DBNull.Value, "Name", "Hats",
                "RootIdx", DBNull.Value, "ParentIdx", DBNull.Value, "IsUsed", DBNull.Value));
            WorkParameters update = empty.GetUpdateWorkParameter();
            // The keys come out in name order, not in the order of the row's columns.
            Assert.Equal(new[] { "Idx", "IsUsed", "Name", "ParentIdx", "Rank", "RootIdx", "Step" }, update.Param.Keys);
            // DBNull becomes false for IsUsed, int 0 for ParentIdx and RootIdx, and byte 0 for
            // Rank and Step, so the value types matter as much as the values.
            Assert.Equal(new object[] { 5, false, "Hats", 0, (byte)0, 0, (byte)0 }, update.Param.Values.Select(p => p.Value));
            Assert.Equal(SqlType.Char, update.Param["Name"].SqlType);
            // Name is sent as Char with size 100.
            Assert.Equal(100, update.Param["Name"].Size);
            CashItemCategory full = new CashItemCategory(Row("Idx", 6, "Step", 2, "Rank", 3, "Name", "Caps",
                "RootIdx", 1, "ParentIdx", 5, "IsUsed", true));
            // The int 3 in the row is sent as a byte.
            Assert.Equal((byte)3, full.GetUpdateWorkParameter().GetValue("Rank"));
            Assert.True(full.IsUsed);
            // Deleting needs only Idx.
            Assert.Equal(new[] { "Idx" }, full.GetDeleteWorkParameter().Param.Keys);

            CashItemRef sword = new CashItemRef(Row("Idx", 1, "CashItemIdx", 2, "ItemNo", 1001, "ItemCount", 3));
            // ItemName is looked up by ItemNo in the default item table, where 1001 is "Sword".
            Assert.Equal("Sword", sword.ItemName);
            Assert.Equal(new[] { "CashItemIdx", "Idx", "ItemCount", "ItemNo" }, sword.GetUpdateWorkParameter().Param.Keys);
            Assert.Equal(1001, sword.GetUpdateWorkParameter().GetValue("ItemNo"));
            Assert.Equal(1, sword.GetDeleteWorkParameter().GetValue("Idx"));
            // An ItemNo missing from the table (77) gives an empty string, not null.
            Assert.Equal("", new CashItemRef(Row("Idx", 1, "CashItemIdx", 2, "ItemNo", 77, "ItemCount", 3)).ItemName);
        }

        [Fact]
        public void GachaGroupsFillRowsWithTheirIcon()
        {
            // The table has the columns GetDataRow fills; every column is a string except Image.
            DataTable table = new DataTable();
            foreach (string column in new[] { "GroupNo", "Description", "U", "V", "UVIndex", "IconPath", "DisplayRank", "Title" })
                table.Columns.Add(column);
            table.Columns.Add("Image", typeof(Image));

            // The arguments 3 and 8 become GroupNo and UVIndex, and U comes out as "7"; the icon
            // path is built from "gacha_box".
            GachaCashItemGroup group = new GachaCashItemGroup(3, 2, 8, "gacha_box", "Box", "A box");
            // IconPath is "../Data/6_UI/icon/cash/" + icon name + ".tga".
            Assert.Equal("../Data/6_UI/icon/cash/gacha_box.tga", group.IconPath);
            DataRow row = group.GetDataRow(table.NewRow());
            Assert.Equal("3", row["GroupNo"]);
            Assert.Equal("7", row["U"]);
            Assert.Equal("8", row["UVIndex"]);
            // The image is stored at 30 by 30.
            Assert.Equal(new Size(30, 30), ((Image)row["Image"]).Size);

            // Update changes the icon and the texts but keeps GroupNo.
            group.Update(9, "gacha_card", "Card", "A card");
            Assert.Equal(3, group.GroupNo);
            Assert.Equal("../Data/6_UI/icon/cash/gacha_card.tga", group.IconPath);
            // The constructor without a group number sets GroupNo to -1, and an icon with no image
            // leaves Image as DBNull.
            Assert.Equal(-1, new GachaCashItemGroup(1, "none", "None", "").GroupNo);
            Assert.Equal(DBNull.Value, new GachaCashItemGroup(1, "none", "None", "").GetDataRow(table.NewRow())["Image"]);
        }

        [Fact]
        public void ControlBindDataFillsEachKindOfControl()
        {
            Util util = Util.Instance;
            TextBox text = new TextBox();
            // A null value clears the text.
            util.ControlBindData(text, null);
            Assert.Equal("", text.Text);
            Label label = new Label();
            // A non-string value is shown through its string form.
            util.ControlBindData(label, 12);
            Assert.Equal("12", label.Text);
            UNumberField number = new UNumberField();
            // UNumberField parses the string, and DBNull sets it to 0.
            util.ControlBindData(number, "42");
            Assert.Equal(42, number.Value);
            util.ControlBindData(number, DBNull.Value);
            Assert.Equal(0, number.Value);
            NumericUpDown upDown = new NumericUpDown();
            util.ControlBindData(upDown, 7);
            Assert.Equal(7, upDown.Value);

            ComboBox byIndex = new ComboBox();
            byIndex.Items.AddRange(new object[] { "a", "b", "c" });
            // With no data source, an int selects by index, so 2 selects "c".
            util.ControlBindData(byIndex, 2);
            Assert.Equal("c", byIndex.SelectedItem);
            ComboBox byValue = new ComboBox();
            // A ComboBox that is not on a form has no BindingContext, and without one the
            // DataSource would not fill its items.
            byValue.BindingContext = new BindingContext();
            byValue.DisplayMember = "text";
            byValue.ValueMember = "value";
            byValue.DataSource = DataUtil.Instance.CommonDatas["COMMON_USED"];
            // With a DataSource, the value is matched against ValueMember, so byte 1 selects the
            // "Used" row of COMMON_USED.
            util.ControlBindData(byValue, (byte)1);
            Assert.Equal("Used", byValue.Text);

            DateTimePicker date = new DateTimePicker();
            util.ControlBindData(date, new DateTime(2008, 1, 5));
            Assert.Equal(new DateTime(2008, 1, 5), date.Value);
            util.ControlBindData(date, null);
            // A null value sets the picker to the current time.
            Assert.True(date.Value > DateTime.Now.AddMinutes(-1));
        }

        [Fact]
        public void UtilConvertsValues()
        {
            Util util = Util.Instance;
            // Only null, 0 and "" give false; any other value gives true, even the string "false".
            Assert.False(util.IntToCheckBoxValue(null));
            Assert.False(util.IntToCheckBoxValue(0));
            Assert.False(util.IntToCheckBoxValue(""));
            Assert.True(util.IntToCheckBoxValue("false"));
            Guid guid = Guid.NewGuid();
            Assert.Equal(guid, util.GuidParse(guid.ToString()));
            // An unparsable string gives Guid.Empty instead of throwing.
            Assert.Equal(Guid.Empty, util.GuidParse("not a guid"));
            // Codes 0 to 4 map to Minute, Hour, Day, Unlimit and Count, and an out-of-range code
            // such as 9 falls back to Unlimit.
            Assert.Equal(new[] { "Minute", "Hour", "Day", "Unlimit", "Count", "Unlimit" },
                new[] { 0, 1, 2, 3, 4, 9 }.Select(util.getTimeTypeString));
            Assert.Equal(12, util.ParseInt32("12"));
            // A non-numeric string gives 0.
            Assert.Equal(0, util.ParseInt32("x"));
            // GetVersionNode finds a version element, FindChildNode reads its title child, and an
            // unknown version gives null.
            Assert.Equal("GM Tool 2.0", util.FindChildNode(util.GetVersionNode("2.0"), "title").InnerText);
            Assert.Null(util.GetVersionNode("9.0"));
        }

        [Fact]
        public void GetOrderParamsSendsTheOperatorAndTheTwoDates()
        {
            Guid guid = Guid.NewGuid();
            DateTime from = new DateTime(2008, 1, 5), to = new DateTime(2008, 2, 5);
            // The arguments are two GUIDs, the value 4, ten numbers from 1 to 10, two messages and
            // two dates. The admin id and name come from Env.Instance, and this overload fixes
            // RealmNo at 0 and ChannelNo at -1. The tenth number becomes biValue5 as a long (10L),
            // and the full set holds 21 parameters.
            WorkParameters wp = Util.Instance.GetOrderParams(guid, Guid.Empty, 4, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, "m1", "m2", from, to);
            Assert.Equal(Env.Instance.MyId, wp.GetValue("f_adminID"));
            Assert.Equal(Env.Instance.MyName, wp.GetValue("f_adminName"));
            Assert.Equal(0, wp.GetValue("RealmNo"));
            Assert.Equal(-1, wp.GetValue("ChannelNo"));
            Assert.Equal(guid, wp.GetValue("GUID1"));
            Assert.Equal(10L, wp.GetValue("biValue5"));
            Assert.Equal("m2", wp.GetValue("Message2"));
            Assert.Equal(from, wp.GetValue("dtTime1"));
            Assert.Equal(to, wp.GetValue("dtTime2"));
            Assert.Equal(21, wp.Param.Count);

            // This overload takes the realm and channel first, so RealmNo is 3.
            WorkParameters realm = Util.Instance.GetOrderParams(3, 1, guid, guid, 4, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, "", "", from, to);
            Assert.Equal(3, realm.GetValue("RealmNo"));
            Assert.Equal(to, realm.GetValue("dtTime2"));
            // Without dates, dtTime1 gets a fixed default date.
            Assert.Equal(new DateTime(1900, 1, 1), Util.Instance.GetOrderParams(3, 1, guid, guid, 4, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, "", "").GetValue("dtTime1"));
        }

        private static string LogText()
        {
            DateTime now = DateTime.Now;
            // The same dated path that WriteLog uses: log/yyyy/MM/yyyyMMdd.txt under AppDir.
            string file = Path.Combine(Util.Instance.AppDir, "log", now.ToString("yyyy"), now.ToString("MM"), now.ToString("yyyyMMdd") + ".txt");
            return File.ReadAllText(file, Encoding.Unicode);
        }

        [Fact]
        public void ErrorCheckPassesACleanResultAndShowsAndLogsErrors()
        {
            // A result without errors returns true and shows no message box.
            Assert.Equal(0, GmTool.CloseMessageBoxes(() => Assert.True(Util.Instance.ErrorCheck(new ResultGroup(), "clean"))));

            ResultGroup group = new ResultGroup();
            group.GroupError = new GroupError { Type = GroupErrorType.Error, JobName = "job", Message = "group failed", StackTrace = "" };
            // A group error returns false, shows one box and writes the message to the log with
            // the "GROUP ERROR MESSAGE : " prefix.
            Assert.Equal(1, GmTool.CloseMessageBoxes(() => Assert.False(Util.Instance.ErrorCheck(group, "Save"))));
            Assert.Contains("GROUP ERROR MESSAGE : group failed", LogText());

            ResultGroup command = new ResultGroup();
            command.GetCommandList().Add(new CommandResult());
            // The error-free first command does not hide the error in the second one.
            command.GetCommandList().Add(new CommandResult { CommandError = new CommandError { Message = "command failed" } });
            Assert.Equal(1, GmTool.CloseMessageBoxes(() => Assert.False(Util.Instance.ErrorCheck(command, "Delete"))));
            Assert.Contains("COMMAND ERROR MESSAGE : command failed", LogText());
        }

        [Fact]
        public void WriteLogAppendsToTheDatedFileAndKeepsTheDirectory()
        {
            string directory = Directory.GetCurrentDirectory();
            Util.Instance.WriteLog("first line");
            Util.Instance.WriteLog("second line");
            // Both calls append to the same file in order; line endings are normalised before the
            // comparison.
            Assert.Contains("first line\r\nsecond line", LogText().Replace(Environment.NewLine, "\r\n"));
            // Writing the log leaves the process's current directory unchanged.
            Assert.Equal(directory, Directory.GetCurrentDirectory());
        }

        /// <summary>
        /// A serializable type that is not language data; its deserialization constructor sets
        /// Made, so Made shows whether the file was ever turned back into an object.
        /// </summary>
        [Serializable]
        private class OtherData : System.Runtime.Serialization.ISerializable
        {
            public static bool Made;
            public OtherData() { }
            protected OtherData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) { Made = true; }
            public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) { }
        }

        [Fact]
        public void LoadLanguageKeepsTheTextsWhenTheFileIsMissingOrHoldsAnotherType()
        {
            Language language = Language.Instance;
            string dataDir = Util.Instance.DataDir;
            // The trailing "/" matters because DataDir is used as a plain prefix, as in other +
            // "language.lib".
            string other = Path.Combine(Path.GetTempPath(), "other") + "/";
            Directory.CreateDirectory(other);
            using (FileStream file = File.Create(other + "language.lib"))
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(file, new OtherData());
            try
            {
                // The first load points at a folder with no file, and the second at a file holding
                // OtherData.
                Util.Instance.DataDir = Path.Combine(Path.GetTempPath(), "none") + "/";
                Util.Instance.LoadLanguage();
                Util.Instance.DataDir = other;
                Util.Instance.LoadLanguage();
            }
            finally
            {
                // DataDir is shared, so it is restored even when a load throws.
                Util.Instance.DataDir = dataDir;
            }
            // The deserialization constructor of OtherData never ran.
            Assert.False(OtherData.Made);
            // Both failed loads keep the same Language object and its texts, so text 1440 is still
            // "Guardian".
            Assert.Same(language, Language.Instance);
            Assert.Equal("Guardian", Language.Instance.GetLang(1440));
        }
    }
}
