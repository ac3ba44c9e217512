/*
 * Holds one cash item group's display data and writes it into a DataRow along with a rendered
 * icon. The four-argument constructor starts GroupNo at -1 and DisplayRank at 0. The six-argument
 * one chains to it and then sets both. Update rewrites only the display fields.
 */
using System.Data;
using System.Drawing;

using RennoFen.GMTool.BaseData;
using RennoFen.GMTool.CommonUtil;

namespace RennoFen.GMTool.CommonUtil {
    public class GachaCashItemGroup {
        public int GroupNo;
        public string Description;
        public byte U;
        public byte V;
        public short UVIndex;
        public string IconPath;
        public int DisplayRank;
        public string Title;

        public GachaCashItemGroup(short uvindex, string IconPath, string title, string description)
        {
            this.GroupNo = -1;
            this.Description = description;
            // 7 by 7 matches the grid of the icon sheet that UIUtil cuts icons from.
            this.U =7;
            this.V = 7;
            this.UVIndex = uvindex;
            // A bare name such as gem becomes ../Data/6_UI/icon/cash/gem.tga.
            this.IconPath = "../Data/6_UI/icon/cash/" + IconPath + ".tga";
            this.Title = title;
          
        }

        public GachaCashItemGroup(int groupNo,int displayRank,short uvindex, string IconPath, string title, string description)
            :this(uvindex,IconPath,title,description)
        {
            this.GroupNo = groupNo;
            this.DisplayRank = displayRank;
        }        
            
        public void Update(short uvindex, string IconPath, string title, string description)
        {            
            this.Description = description;
            this.U = 7;
            this.V = 7;
            this.UVIndex = uvindex;
            this.IconPath = "../Data/6_UI/icon/cash/" + IconPath + ".tga";
            this.Title = title;
        }

        public DataRow GetDataRow(DataRow dr)
        {
            dr["GroupNo"]=this.GroupNo;
            dr["Description"] =this.Description;
            dr["U"]= this.U;
            dr["V"]=this.V;
            dr["UVIndex"] = this.UVIndex;
            dr["IconPath"] = this.IconPath;
            dr["DisplayRank"]= this.DisplayRank;
            dr["Title"] = this.Title;
            
            // Uses the field's full path. GetCashItemImage strips it back to gem to find the
            // sheet, and it returns null when no sheet is loaded under that name.
            dr["Image"] = UIUtil.Instance.GetCashItemImage(this.UVIndex, IconPath, 30, 30);
            return dr;
        }
    }
}
