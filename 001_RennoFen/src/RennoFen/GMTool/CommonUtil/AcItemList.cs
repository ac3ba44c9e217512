/*
 * A singleton accordion control that shows a copy of the default item table, grouped by item type.
 * The first read of Instance copies the table, adds a computed text column and builds every page.
 * The first page is a search page whose grid is stored under key -1. After it comes one page per
 * ItemInfo group, with a tab per type when a group holds several types. Each grid is bound to its
 * own DataView over the one shared copy, filtered by type. Grids are kept in itemGroups by type
 * number, and the search box refilters the -1 view through that map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using RennoFen.GMTool.Window;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using RennoFen.GMTool.BaseData;
using RennoFen.UI.Controls;
using RennoFen.GMTool.TransferData;

namespace RennoFen.GMTool.CommonUtil
{
    /// <summary>
    /// 아이템 리스트에서 타입별로 아이템을 쉽게 볼수 있게 하기 위한 컨트롤
    /// 상세 타입별로 DataGridView Control가 생성됨
    /// Accordion에 page를 생성하고 DataGridView를 Add한다
    /// DataGridView 에는 DataSource로 필터링 된 DataView를 사용한다
    /// </summary>
    
    public class AcItemList:AccordionControl
    {
        /// <summary>
        /// Created on the first read of Instance and never replaced; all pages and grids are built
        /// during that first read.
        /// </summary>
        private static AcItemList instance = null;


        /// <summary>
        /// Copy of the default item table with an added text column; every DataView made by
        /// setItemDataGridView is built over this one table.
        /// </summary>
        private DataTable dt = null;
        /// <summary>
        /// Grids by type number, with -1 for the search grid; Dictionary.Add throws if the same
        /// type number is given to setItemDataGridView twice.
        /// </summary>
        private Dictionary<int, DataGridView> itemGroups = new Dictionary<int, DataGridView>();
        public static AcItemList Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AcItemList();
                    instance.Dock = DockStyle.Fill;
                    // instance was assigned just above, so this read of Instance returns it rather
                    // than building a second control.
                    AcItemList.Instance.BorderStyle = BorderStyle.FixedSingle;
                    // ItemInfo adds the namestring column to the shared item table when first used, and
                    // the copy below needs that column.
                    ItemInfo itemInfo = ItemInfo.Instance;
                    instance.dt = RennoFen.GMTool.BaseData.CommonData.Instance.DtDefaultItemInfo.Copy();
                    // Display text from a DataTable expression, e.g. namestring Sword and itemno
                    // 100 give Sword(100).
                    DataUtil.Instance.addColumn(instance.dt, "text",typeof(string),"namestring+'('+itemno+')'");

                    // Must run after dt is set, because every grid's view is built over dt.
                    instance.setItemGroup();
                }
                return instance;
            }
        }

        private AcItemList()
        {
        }

        public DataTable Dt
        {
            get
            {
                return dt;
            }
        }
        public Dictionary<int, DataGridView> ItemGroups { get { return itemGroups; } }

        private void setItemGroup()
        {
            /// Search
            RennoFen.GMTool.Window.AccordionPage page = new AccordionPage(null);
            Panel plContainer = new Panel();
            plContainer.Dock = DockStyle.Fill;

            page.Title = "Search";


            Panel plSearch = new Panel();
            plSearch.Dock = DockStyle.Top;
            plSearch.Height = 22;
            plSearch.BorderStyle = BorderStyle.FixedSingle;

            Label lbl = new Label();
            lbl.Text = "Search:";
            lbl.Dock = DockStyle.Left;
            lbl.AutoSize = true;
            lbl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            TextBox txt = new TextBox();
            txt.Dock = DockStyle.Fill;
            txt.BorderStyle = BorderStyle.FixedSingle;
            txt.KeyDown += new KeyEventHandler(txtSearch_KeyDown);

            plSearch.Controls.Add(txt);
            plSearch.Controls.Add(lbl);

            // The fill grid is added before the top panel; docking works through later-added
            // controls first, so the panel keeps its 22 pixels and the grid takes the rest. The
            // label and text box above use the same order.
            plContainer.Controls.Add(setItemDataGridView(-1));
            plContainer.Controls.Add(plSearch);
            

            page.Add(plContainer);
            // Returns this same control, because instance was set before setItemGroup ran.
            AcItemList.Instance.Add(page);
            /// Search

            foreach (ItemGroup ig in ItemInfo.Instance.listItemGroup)
            {
                AccordionPage p = new AccordionPage(null);
                // A group with several types gets a tab per type, each titled with its name and
                // row count; a single-type group gets one grid, and the count goes into the page
                // title.
                if (ig.Count > 1)
                {
                    UTabControl tsub = new UTabControl();
                    tsub.UnSelectedBackColor = SystemColors.ControlLightLight;
                    tsub.SelectedBackColor = Color.Gold;
                    tsub.Dock = DockStyle.Fill;
                    foreach (string key in ig.ItemTypes.Keys)
                    {
                        TabPage tpage = new TabPage();
                        tsub.Controls.Add(tpage);
                        tpage.Controls.Add(setItemDataGridView(ig.ItemTypes[key].itemType));
                        // The count comes from the view built on the line above, so the grid must
                        // be created first or the itemGroups lookup throws.
                        tpage.Text = String.Format("{0}({1})", Language.Instance.GetLang(ig.ItemTypes[key].NameNo), ((DataView)itemGroups[ig.ItemTypes[key].itemType].DataSource).Count);
                        
                    }
                    p.Title = Language.Instance.GetLang(ig.getNameNo());
                    p.Add(tsub);
                    
                }
                else
                {
                    p.Add(setItemDataGridView(ig.getItemType()));
                    p.Title = String.Format("{0}({1})", Language.Instance.GetLang(ig.getNameNo()), ((DataView)itemGroups[ig.getItemType()].DataSource).Count);
                }
                AcItemList.Instance.Add(p);
                p.Tag = ig.getItemType();
            }
        }

        void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            string keyword = (sender as TextBox).Text.Trim();
            // Only Enter applies the search; other keys just edit the text.
            if(e.KeyCode == Keys.Return)
            {
                searchItem(keyword);
            }
        }

        /// <summary>
        /// Builds a read-only, single-row-select grid with three columns bound to itemno, name and
        /// text, of which only text is visible. It binds a filtered, itemno-sorted view over dt and
        /// registers the grid under typeNo.
        /// </summary>
        private DataGridView setItemDataGridView(int typeNo)
        {
            DataGridView dgv = new DataGridView();
            dgv.Name = "dgv" + typeNo.ToString();
            
            dgv.ReadOnly = true;
            dgv.AutoGenerateColumns = false;
            dgv.AllowUserToAddRows = false;
            dgv.AllowUserToDeleteRows = false;
            dgv.AllowUserToResizeRows = false;
            dgv.AllowUserToResizeColumns = false;
            dgv.BackgroundColor = Color.White;
            dgv.MultiSelect = false;
            dgv.CellBorderStyle = DataGridViewCellBorderStyle.None;
            dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgv.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            dgv.ColumnHeadersVisible = false;
            dgv.RowHeadersVisible = false;
            dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgv.RowEnter +=new DataGridViewCellEventHandler(dgv_RowEnter);

            DataGridViewColumn cno = new DataGridViewColumn();
            cno.CellTemplate = new DataGridViewTextBoxCell();
            cno.DataPropertyName = "itemno";
            cno.Name = "cItemNo";
            cno.Visible = false;
            dgv.Columns.Add(cno);

            DataGridViewColumn cname = new DataGridViewColumn();
            cname.DataPropertyName = "name";
            cname.Visible = false;
            cname.CellTemplate = new DataGridViewTextBoxCell();
            dgv.Columns.Add(cname);

            DataGridViewColumn cnamestring = new DataGridViewColumn();
            cnamestring.DataPropertyName = "text";
            cnamestring.CellTemplate = new DataGridViewTextBoxCell();
            cnamestring.DefaultCellStyle.Font =new Font("Tahoma",8);
            cnamestring.DefaultCellStyle.Padding = new Padding(0);
            dgv.Columns.Add(cnamestring);

            dgv.Dock = DockStyle.Fill;

            DataView dv = null;
            string filter = "";
            // The search grid starts with a filter matching only rows whose namestring is empty,
            // so it shows little until searchItem replaces the filter.
            if (typeNo == -1)
            {
                dv = new DataView(dt);
                filter = string.Format("namestring='{0}'","");
            }
            else
            {
                dv = new DataView(dt);
                // Builds e.g. type='32' OR type='33' OR . The list always contains typeNo itself,
                // so the string is never empty and cutting the last four characters, the trailing
                // " OR ", is safe.
                foreach (int t in GetItemTypeList(typeNo))
                {
                    filter += String.Format("type='{0}' OR ", t);
                }
                filter = filter.Substring(0, filter.Length - 4);
            }
            // Final filter, e.g. (type='64' OR type='65') and namestring <> 'nothing'.
            dv.RowFilter = "(" + filter + ") and namestring <> 'nothing'";
            dv.Sort = "itemno asc";
            dgv.DataSource = dv;
            
            itemGroups.Add(typeNo, dgv);
            return dgv;

        }

        private void searchItem(string keyword)
        {
            DataView dv = (DataView)itemGroups[-1].DataSource;
            // Replaces the search view's whole filter with a substring match; an empty keyword
            // gives '%%', which matches every non-null namestring.
            dv.RowFilter = string.Format("namestring like '%{0}%'", escapeLikeValue(keyword));
        }

        /// <summary>
        /// Makes the keyword literal inside a DataView LIKE pattern: wildcards and brackets become
        /// one-character bracket sets and quotes are doubled, so 50%'s becomes 50[%]''s.
        /// </summary>
        private static string escapeLikeValue(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in value)
            {
                if (ch == '*' || ch == '%' || ch == '[' || ch == ']') sb.Append('[').Append(ch).Append(']');
                else if (ch == '\'') sb.Append("''");
                else sb.Append(ch);
            }
            return sb.ToString();
        }

        private void dgv_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
        }
        /// <summary>
        /// Returns type followed by sums of type with entries of arrItemType. With arrItemType {1,
        /// 2, 32}, type 32 gives [32, 33, 34, 64] and type 64 gives [64, 65, 66], because 32 is
        /// skipped for every type other than 1024.
        /// </summary>
        private ArrayList GetItemTypeList(int type)
        {
            ArrayList result = new ArrayList();
            result.Add(type);
            foreach (int t in ItemInfo.Instance.arrItemType)
            {
                // For type 32 every entry except 1024 is added, including entries larger than 32;
                // for other types only smaller entries are added.
                if (type == 32 && t != 1024)
                {
                    result.Add(t + type);
                }
                else if (t < type)
                {
                    if (t == 32 && type != 1024)
                    { }
                    else
                    {
                        result.Add(t + type);
                    }
                }
            }
            return result;
        }

    }
}
