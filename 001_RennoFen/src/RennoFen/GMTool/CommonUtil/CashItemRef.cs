/*
 * Wraps one item reference row and keeps the row itself in Data. It turns the row into update or
 * delete parameter sets keyed by Idx.
 */
using System;
using System.Data;

using RennoFen.GMTool.TransferData;

namespace RennoFen.GMTool.CommonUtil {
    public class CashItemRef {

        public int Idx;
        public int CashItemIdx;

		public int ItemNo;
		public int ItemCount;
        public string ItemName;
        private DataRow data;
        public DataRow Data
        {
            get { return this.data; }            
        }

        public CashItemRef()
        {
            
        }

		/// <summary>
		/// Idx, CashItemIdx, ItemNo and ItemCount have no DBNull guard, so a null in any of them
		/// makes Convert.ToInt32 throw.
		/// </summary>
		public CashItemRef(DataRow dr) {
            this.data = dr;
			this.Idx = Convert.ToInt32(dr["Idx"]);
			this.CashItemIdx = Convert.ToInt32(dr["CashItemIdx"]);

			this.ItemNo = Convert.ToInt32(dr["ItemNo"]);
			this.ItemCount = Convert.ToInt32(dr["ItemCount"]);
            // ItemName comes from the shared item table through a filter such as itemno = 1001.
            // MAX picks one name if several rows match.
            this.ItemName = BaseData.CommonData.Instance.DtDefaultItemInfo.Compute("MAX(namestring)", String.Format("itemno = {0}",dr["ItemNo"])).ToString();
		}

        /// <summary>
        /// ItemName is left out of the update parameters.
        /// </summary>
        public WorkParameters GetUpdateWorkParameter()
        {
            WorkParameters pr = new WorkParameters();
            pr.add("Idx", this.Idx, SqlType.Int);
            pr.add("CashItemIdx", this.CashItemIdx, SqlType.Int);
            pr.add("ItemNo", this.ItemNo, SqlType.Int);
            pr.add("ItemCount", this.ItemCount, SqlType.Int);            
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
