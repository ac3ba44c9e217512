using System;
using System.Data;

namespace RennoFen.GMTool.BaseData
{
    /// <summary>
    /// The texts of the game by number: DtMapLang (MAP_LANGUAGE) holds the program's texts, and a
    /// second table the items' names by their name number. Util.LoadLanguage reads it from
    /// language.lib; Instance is never null, and keeps the current texts when a load gives none.
    /// </summary>
    [Serializable]
    public class Language
    {
        private static Language instance = new Language();
        public static Language Instance
        {
            get { return instance; }
            set
            {
                if (value != null)
                    instance = value;
            }
        }

        private DataTable dtMapLang = NewTable("MAP_LANGUAGE");
        private DataTable dtItemLang = NewTable("ITEM_LANGUAGE");

        public DataTable DtMapLang
        {
            get { return dtMapLang; }
        }

        /// <summary>The text of that number, or "" when there is none.</summary>
        public string GetLang(int no)
        {
            return Find(dtMapLang, no);
        }

        /// <summary>The item name of that name number, or "" when there is none.</summary>
        public string GetItemLang(int nameNo)
        {
            return Find(dtItemLang, nameNo);
        }

        private static DataTable NewTable(string name)
        {
            DataTable table = new DataTable(name);
            table.Columns.Add("no", typeof(int));
            table.Columns.Add("text", typeof(string));
            table.PrimaryKey = new DataColumn[] { table.Columns["no"] };
            return table;
        }

        private static string Find(DataTable table, int no)
        {
            DataRow row = table.Rows.Find(no);
            return row == null ? "" : row["text"].ToString();
        }
    }
}
