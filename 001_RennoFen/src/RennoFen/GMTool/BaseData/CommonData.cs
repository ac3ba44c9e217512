using System;
using System.Data;

namespace RennoFen.GMTool.BaseData
{
    /// <summary>
    /// The game's default data, which Util.LoadDefDB reads from commondata.lib: DtDefaultItemInfo
    /// holds each item's itemno, name (its name number) and type.
    /// </summary>
    [Serializable]
    public class CommonData
    {
        private static CommonData instance = new CommonData();
        public static CommonData Instance
        {
            get { return instance; }
            set { instance = value; }
        }

        private DataTable dtDefaultItemInfo = new DataTable("DEFAULT_ITEMINFO");

        public CommonData()
        {
            dtDefaultItemInfo.Columns.Add("itemno", typeof(int));
            dtDefaultItemInfo.Columns.Add("name", typeof(int));
            dtDefaultItemInfo.Columns.Add("type", typeof(int));
        }

        public DataTable DtDefaultItemInfo
        {
            get { return dtDefaultItemInfo; }
        }
    }
}
