/*
 * Builds item-type data once, on first access to ItemInfo.Instance. setItemType fills four named
 * groups of ItemType entries. setItemTypeList gathers every type code from enumItemType plus any
 * extra codes found in CommonData's default item table. setDtItemDefault adds a "namestring"
 * column to that table, filled with each row's localized name. The instance getter runs these
 * three steps in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using RennoFen.GMTool.CommonUtil;

namespace RennoFen.GMTool.CommonUtil
{
    /// <summary>
    /// Pairs a display name with a numeric type code and a name number. Every code listed in
    /// setItemType is a distinct power of two.
    /// </summary>
    public class ItemType
    {
        public string TypeName;
        public int itemType;
        public int NameNo;

        public ItemType(string tn, int it,int nn)
        {
            this.TypeName = tn;
            this.itemType = it;
            this.NameNo = nn;
        }
    }

    public class ItemInfo
    {
        private static ItemInfo instance;
        public List<ItemGroup> listItemGroup = new List<ItemGroup>();
        public ArrayList arrItemType;

        public static ItemInfo Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ItemInfo();
                    instance.setItemType();
                    instance.setItemTypeList();
                    instance.setDtItemDefault();
                }
                return instance;
            }
        }

        /// <summary>
        /// Each group holds an ItemType whose name equals the group's own name, so
        /// ItemGroup.getItemType and getNameNo can find it. For example, group "Cash" gives 32.
        /// </summary>
        private void setItemType()
        {
            ItemGroup Group1 = new ItemGroup("Cash");

            Group1.add(new ItemType("Cash", 32, 1327));
            Group1.add(new ItemType("MyHome", 1024, 1723));
            Group1.add(new ItemType("Pet", 512, 1254));
            listItemGroup.Add(Group1);



            ItemGroup Group2 = new ItemGroup("Etc");
            Group2.add(new ItemType("Etc", 8, 1790));
            Group2.add(new ItemType("Quest", 16, 269));
            listItemGroup.Add(Group2);


            ItemGroup Group3 = new ItemGroup("Consumable");
            Group3.add(new ItemType("Consumable", 4, 1901));
            Group3.add(new ItemType("Enchant", 64, 1472));
            Group3.add(new ItemType("Complex", 128, 1402));
            Group3.add(new ItemType("Cook", 256, 1526));
            Group3.add(new ItemType("Event", 2048, 267));
            listItemGroup.Add(Group3);


            ItemGroup Group4 = new ItemGroup("Equipemnt");
            Group4.add(new ItemType("Equipemnt", 2, 1450));
            listItemGroup.Add(Group4);
        }

        private void setItemTypeList()
        {
            arrItemType = new ArrayList();

            // Each boxed enum value is unboxed to int, which requires an int underlying type.
            foreach (int itemType in Enum.GetValues(typeof(enumItemType)))
            {
                arrItemType.Add(itemType);
            }

            // Enum codes come first, followed by new codes in the order of the default item rows.
            // ArrayList.Contains compares boxed ints by value, so each code appears once.
            int iType;
            foreach (DataRow r in RennoFen.GMTool.BaseData.CommonData.Instance.DtDefaultItemInfo.Rows)
            {
                iType = Convert.ToInt32(r["type"]);
                if (!arrItemType.Contains(iType))
                {
                    arrItemType.Add(iType);
                }
            }
        }

        private void setDtItemDefault()
        {
            // Columns.Add throws if "namestring" already exists. That does not happen here because
            // the Instance getter calls this method only when the instance is created.
            RennoFen.GMTool.BaseData.CommonData.Instance.DtDefaultItemInfo.Columns.Add("namestring", typeof(string));
            foreach (DataRow row in RennoFen.GMTool.BaseData.CommonData.Instance.DtDefaultItemInfo.Rows)
            {
                // The row's "name" value is converted to int and passed to Language for the
                // localized text.
                row["namestring"] = RennoFen.GMTool.BaseData.Language.Instance.GetItemLang(Convert.ToInt32(row["name"]));
            }
        }
    }

    /// <summary>
    /// A named set of ItemType entries keyed by their TypeName. add throws ArgumentException on a
    /// duplicate name.
    /// </summary>
    public class ItemGroup
    {
        public string TypeName;
        private Dictionary<string, ItemType> itemTypes;


        public ItemGroup(string tn)
        {
            TypeName = tn;
            itemTypes = new Dictionary<string, ItemType>();
        }

        public void add(ItemType it)
        {
            itemTypes.Add(it.TypeName, it);
        }

        /// <summary>
        /// Looks up the entry whose key equals the group's own TypeName, throwing
        /// KeyNotFoundException if it is absent. For group "Etc" this returns 1790.
        /// </summary>
        public int getNameNo()
        {
            return itemTypes[this.TypeName].NameNo;
        }

        public int getItemType()
        {
            return itemTypes[this.TypeName].itemType;
        }

        public int Count
        {
            get
            {
                return this.itemTypes.Count;
            }
        }

        public Dictionary<string, ItemType> ItemTypes
        {
            get
            {
                return itemTypes;
            }
        }
    }
}
