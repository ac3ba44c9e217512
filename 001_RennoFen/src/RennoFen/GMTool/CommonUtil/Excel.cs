/*
 * Exports a DataTable to a new Excel workbook through late-bound COM calls made with reflection on
 * the Excel.Application ProgID. Export runs on the caller's thread; ExportBG runs the same DoWork
 * on a BackgroundWorker and advances the main form's progress bar once per row. Both entry points
 * store the table, the captions flag and the caller's control in fields that DoWork reads. DoWork
 * sets cells one at a time from row 2, moves to another sheet every 30000 rows and finally shows
 * Excel to the user. The control is enabled again when the export ends, whether it succeeded or
 * failed.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace RennoFen.GMTool.CommonUtil
{
	/// <summary>
	/// DataTable의 데이타를 Excel로 내보내는 클래스 
	/// </summary>
	public class Excel
	{
        /// <summary>
        /// Set by ExportBG; it decides whether DoWork advances the progress bar, rethrows errors
        /// and leaves re-enabling c to the completed handler.
        /// </summary>
        private bool isBG = false;
        private bool isCaptions = false;
        private DataTable dt;
        private System.Windows.Forms.Control c = null;

        public Excel() {

        }

        /// <summary>
        /// Converts a zero-based column index to Excel letters in bijective base 26: 0 gives A and
        /// 25 gives Z, while 26 becomes n=27, giving A then A, so AA, and 27 gives AB.
        /// </summary>
        private static string getColumnName(int ordinal)
        {
            string name = "";
            int n = ordinal + 1;
            while (n > 0)
            {
                name = Convert.ToString((char)(65 + (n - 1) % 26)) + name;
                n = (n - 1) / 26;
            }
            return name;
        }

        /// <summary>
        /// Writes each column name into row 1 of the sheet through Cells(1, column+1).
        /// </summary>
        private void setHeader(object objSheet_Late, List<string> headers,List<string> columns)
        {
            for (int colIndex = 0; colIndex < dt.Columns.Count; colIndex++)
            {
                object[] Param2 = new object[2];
                Param2[0] = 1;
                Param2[1] = colIndex + 1;

                object objRange = objSheet_Late.GetType().InvokeMember("Cells", System.Reflection.BindingFlags.GetProperty, null, objSheet_Late, Param2);

                Param2 = new object[1];
                Param2[0] = headers[colIndex];

                objRange.GetType().InvokeMember("Value", System.Reflection.BindingFlags.SetProperty, null, objRange, Param2);
            }
        }

        private void DoWork()
        {
            List<string> headers = new List<string>();
            List<string> columns = new List<string>();
            foreach (DataColumn col in dt.Columns)
            {
                headers.Add(col.ColumnName);
                columns.Add(getColumnName(col.Ordinal));
            }

            object Excel;
            object objBook_Late;
            object objBooks_Late;
            object objSheets_Late;
            object objSheet_Late;
            object objRange;
            object[] Param;

            try
            {
                // Throws if the ProgID is not registered; the catch below reports any failure as
                // Excel not being installed.
                Type objClassType = Type.GetTypeFromProgID("Excel.Application");
                
                //Create the Excel Application object
                Excel = Activator.CreateInstance(objClassType,true);

                //Get the reference of WorkBooks
                objBooks_Late = Excel.GetType().InvokeMember("Workbooks", System.Reflection.BindingFlags.GetProperty, null, Excel, null);

				//Use the reference of WorkBooks to add a new workBook.
                objBook_Late = objBooks_Late.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, objBooks_Late, null);
                    
                //Get the WorkSheets collection
                objSheets_Late = objBook_Late.GetType().InvokeMember("Worksheets", System.Reflection.BindingFlags.GetProperty, null, objBook_Late, null);

                objSheet_Late = null;

                // i counts rows across the whole table, while sheet_cnt counts rows on the current
                // sheet and decides the target row.
                int sheet_cnt = 0;
                int i = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    // Every 30000 rows a new sheet is used. The sheets the new workbook already has
                    // are fetched with Item, and later sheets are added.
                    if (i % 30000 == 0)
                    {

                        Param = new object[1];
                        Param[0] = i / 30000 + 1;

						// At i = 30000, sheet 2 is wanted; if the workbook holds fewer sheets it
						// is added, otherwise the existing one is fetched with Item.
						if (i / 30000 + 1 > (int)objSheets_Late.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, objSheets_Late, null))
							objSheet_Late = objSheets_Late.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, objSheets_Late, null);
						else
							objSheet_Late = objSheets_Late.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, objSheets_Late, Param);
						// Headers are written on every sheet; without captions row 1 stays empty,
						// because data always starts at row 2.
						if (isCaptions)
						{
							setHeader(objSheet_Late, headers, columns);
						}
						
						sheet_cnt = 0;
                    }
                    foreach (DataColumn dc in dt.Columns)
                    {
                        //셀의 위치를 지정해 준다. 
                        Param = new object[2];
                        // A1-style address, e.g. column B and sheet_cnt 0 give B2.
                        Param[0] = columns[dc.Ordinal] + Convert.ToString((sheet_cnt + 2));
                        Param[1] = System.Reflection.Missing.Value;

                        objRange = objSheet_Late.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null, objSheet_Late, Param);


                        //지정된 셀에 값을 넣는다. 
                        Param = new object[1];
                        // Every value is written as text from ToString, so DBNull becomes an empty
                        // string.
                        Param[0] = dr[dc].ToString();

                        objRange.GetType().InvokeMember("Value", System.Reflection.BindingFlags.SetProperty, null, objRange, Param);
                    }
                    i++;
					sheet_cnt = sheet_cnt + 1;
                    if (isBG) {
                        UIUtil.Instance.mainForm.performBar();
                    }

                }

                Param = new object[1];
                Param[0] = true;

                // Makes the workbook visible and hands Excel to the user instead of saving or
                // closing it.
                Excel.GetType().InvokeMember("Visible", System.Reflection.BindingFlags.SetProperty, null, Excel, Param);
                Excel.GetType().InvokeMember("UserControl", System.Reflection.BindingFlags.SetProperty, null, Excel, Param);
            }
            catch (Exception ex)
            {
                // Logs the exception message and source. Every failure, including ones from Excel
                // itself, is shown to the user as Excel not being installed.
                String errorMessage;
                errorMessage = "Excel Export Error: ";
                errorMessage = string.Concat(errorMessage, ex.Message);
                errorMessage = string.Concat(errorMessage, "Line: ");
                errorMessage = string.Concat(errorMessage, ex.Source);

                Util.Instance.WriteLog(errorMessage);

                UIUtil.Instance.Alert("Excel is not installed.");
                // A background export hands the failure on to its completed handler.
                if (isBG) throw;
            }
            finally
            {
                Excel = null;
                // Drops the Excel reference and forces a collection so the runtime wrapper for the
                // COM object can be released.
                GC.Collect();

                // Runs whether the export succeeds or fails, so the control is always enabled
                // again; a background export does it on the UI thread when it completes.
                if (!isBG) c.Enabled = true;
            }
        }
        /// <summary>
        /// Runs the whole export on the calling thread, which stays blocked until Excel is shown.
        /// </summary>
        public void Export(DataTable dt, bool isCaptions, System.Windows.Forms.Control c) {
            this.isCaptions = isCaptions;
            this.dt = dt;
            this.c = c;
            DoWork();
        }

        public void ExportBG(DataTable dt,bool isCaptions,System.Windows.Forms.Control c)
        {
            this.isBG = true;
            this.isCaptions = isCaptions;
            this.dt = dt;
            this.c = c;
            System.ComponentModel.BackgroundWorker bgWorker = new System.ComponentModel.BackgroundWorker();
            bgWorker.WorkerReportsProgress = true;
            bgWorker.WorkerSupportsCancellation = true;

            bgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(bgWorker_DoWork);
            bgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);
            // The progress bar's maximum is the row count, matching the one performBar call per
            // row in DoWork.
            UIUtil.Instance.mainForm.StartProgressBar(0, dt.Rows.Count);
            bgWorker.RunWorkerAsync();

        }
        /// <summary>
        /// Runs after the worker ends; e.Error holds the exception rethrown by DoWork.
        /// </summary>
        private void bgWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            c.Enabled = true;
            if (e.Cancelled)
            {
                UIUtil.Instance.SetMessage("Cancelled!", System.Drawing.Color.Red);
            }
            else if (e.Error != null)
            {
                UIUtil.Instance.SetMessage(e.Error.Message, System.Drawing.Color.Red);
            }
            else
            {
                UIUtil.Instance.SetMessage("Excel export complete", System.Drawing.Color.Blue);
            }
        }
        private void bgWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            DoWork();
            (sender as System.ComponentModel.BackgroundWorker).ReportProgress(100);
        }
	}
}
