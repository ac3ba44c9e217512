/*
 * Turns a category row into fields and back into parameter sets. The row constructor fills every
 * field. GetUpdateWorkParameter sends all seven fields, and GetDeleteWorkParameter sends only Idx.
 */
using System;
using System.Data;

using RennoFen.GMTool.TransferData;

namespace RennoFen.GMTool.CommonUtil {
    public class CashItemCategory {
        public int Idx;
        public byte Step;
        public byte Rank;
        public string Name;
        public int RootIdx;
        public int ParentIdx;
        public bool IsUsed;

        public CashItemCategory()
        {
            
        }

        /// <summary>
        /// Step, Rank, RootIdx, ParentIdx and IsUsed read as 0 when their column is DBNull, which
        /// makes IsUsed false. Idx has no such guard, so Convert.ToInt32 throws if it is null.
        /// </summary>
        public CashItemCategory(DataRow dr) {
            

            this.Idx = Convert.ToInt32(dr["Idx"]);
            this.Step =Convert.ToByte(dr["Step"] == DBNull.Value ? 0:dr["Step"]);
            this.Rank = Convert.ToByte(dr["Rank"] == DBNull.Value ? 0 : dr["Rank"]);
            this.Name = dr["Name"].ToString();
            this.RootIdx = Convert.ToInt32(dr["RootIdx"] == DBNull.Value ? 0 : dr["RootIdx"]);
            this.ParentIdx = Convert.ToInt32(dr["ParentIdx"] == DBNull.Value ? 0 : dr["ParentIdx"]);
            this.IsUsed = Convert.ToBoolean(dr["IsUsed"] == DBNull.Value ? 0 : dr["IsUsed"]);
		}

        public WorkParameters GetUpdateWorkParameter()
        {
            WorkParameters pr = new WorkParameters();
            pr.add("Idx", this.Idx, SqlType.Int);
            pr.add("Step", this.Step, SqlType.TinyInt);
            pr.add("Rank", this.Rank, SqlType.TinyInt);
            // Name goes as Char with size 100, the only parameter here given a size.
            pr.add("Name", this.Name, SqlType.Char,100);
            pr.add("RootIdx", this.RootIdx, SqlType.Int);
            pr.add("ParentIdx", this.ParentIdx, SqlType.Int);
            pr.add("IsUsed", this.IsUsed, SqlType.Bit);
            return pr;
        }

        public WorkParameters GetDeleteWorkParameter()
        {
            WorkParameters pr = new WorkParameters();
            pr.add("Idx", this.Idx, SqlType.Int);
            return pr;
        }

	}
}
