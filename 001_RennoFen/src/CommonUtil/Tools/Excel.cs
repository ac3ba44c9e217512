/*
 * Moves table data between Excel workbooks, HTML files and memory. ReadExcel loads the sheet named
 * Sheet1 through the Jet OLE DB provider into a DataSet. Exports drives an Excel instance through
 * COM automation to write a DataTable into a saved workbook. Export writes the same table as a
 * plain HTML table in a text file. The class holds no state, and each call stands on its own.
 */
using System;
using System.Data;
using System.Reflection;
using System.Data.OleDb;
using System.IO;
using System.Text;
namespace CommonUtil.Tools
{
	/// <summary>
	/// Excel 数据导入导出
	/// </summary>
	public class Excel
	{
		/// <summary>
		/// {0} takes the workbook path. HDR=Yes makes the first sheet row the column names, and
		/// IMEX=1 has Jet read mixed-type columns as text.
		/// </summary>
		private const string EXCEL_CONN = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties='Excel 8.0;HDR=Yes;IMEX=1'";
		public Excel()
		{
		}
		/// <summary>
		/// 导入 excel 表中的数据
		/// </summary>
		/// <param name="fileName">文件名包括路径</param>
		/// <returns>导入的数据集</returns>
		public DataSet ReadExcel(string fileName)
		{
			if (fileName == "")
				return null;

			OleDbDataAdapter adapter = new OleDbDataAdapter("SELECT *  FROM [Sheet1$]", new StringBuilder().AppendFormat(EXCEL_CONN, fileName).ToString());
			DataSet d = new System.Data.DataSet();
			// Fill returns the number of rows added, so a sheet with only a header row gives 0 and
			// the method returns null rather than an empty DataSet.
			int i = adapter.Fill(d);
			if (i > 0)
				return d;
			return null;
		}

		/// <summary>
		/// 导出为 excel 文件
		/// </summary>
		/// <param name="dt"></param>
		/// <param name="path"></param>
		/// <returns></returns>
		public bool Exports(DataTable dt, string path)
		{
			if (dt == null || dt.Rows.Count <= 0)
				return false;
			object obj = System.Reflection.Missing.Value;
			global::Excel.Application excel;
			try
			{
				// If no Excel instance can be created, nothing is written and false is returned
				// before any workbook work starts.
				excel = new global::Excel.ApplicationClass();
			}
			catch (Exception ex)
			{
				return false;
			}
			try
			{
				excel.Workbooks.Add(obj);
				global::Excel.Worksheet ws =(global::Excel.Worksheet)excel.Worksheets[1];
				int rn, cn;
				rn = dt.Rows.Count;
				cn = dt.Columns.Count;
				// All cells are gathered into one array so a single Value2 assignment fills the
				// range. For example, 3 rows and 2 columns fill A1:B3. Only data rows are written,
				// starting at row 1.
				object[,] ot = new object[rn,cn];

				for (int i = 0; i < rn; i++)
				{
					for (int j = 0; j < cn; j++)
					{
						try
						{
							ot[i,j] =  dt.Rows[i][j].ToString();
						}
						catch (Exception ex)
						{
							ot[i,j] = "";
						}
					}
				}
				ws.get_Range(ws.Cells[1, 1],
					ws.Cells[rn, cn]).Value2 = ot;
				ws = null;
				global::Excel.Workbook book = (global::Excel.Workbook)excel.Workbooks[1];
				book.RefreshAll();

				// Missing.Value leaves every other SaveAs option at Excel's default.
				book.SaveAs(path, obj, obj, obj, obj, obj,
					global::Excel.XlSaveAsAccessMode.xlNoChange, obj, obj, obj, obj, obj);
				book.Close(false, obj, obj);
				book = null;
			}
			finally
			{
				// Quit, dropping the references, and GC.Collect release the COM objects, also when
				// a step above throws.
				excel.Quit();
				excel = null;
				GC.Collect();
			}
			return true;
		}

		/// <summary>
		/// 仅做成静态html
		/// </summary>
		/// <param name="dt"></param>
		/// <param name="path"></param>
		/// <returns></returns>
		public bool Export(DataTable dt, string path)
		{
			if (dt == null || dt.Rows.Count <= 0)
				return false;
			string s = "<table width=\"200\" border=\"1\">";

			int rn, cn;
			rn = dt.Rows.Count;
			cn = dt.Columns.Count;
			for (int i = 0; i < rn; i++)
			{
				s += "<tr>";
				for (int j = 0; j < cn; j++)
				{
					s += "<td>";
					try
					{
						s += dt.Rows[i][j].ToString();
					}
					catch (Exception ex)
					{
						s = s ?? "";
					}
					s += "</td>";
				}
				s += "</tr>";
			}
			s += "</table>";
			// File.CreateText replaces any existing file at this path.
			StreamWriter sw = File.CreateText(path);
			sw.WriteLine(s);
			sw.Close();
			return true;
		}
	}
}
