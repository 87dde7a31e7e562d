/*
 * Exports a two-dimensional string array from an IExportable, either as comma-separated text or as
 * an Excel workbook driven through late-bound COM calls. The Excel path starts an Excel instance
 * and adds a workbook. It writes the whole array into a range anchored at A1, indents first-column
 * cells from the indention list, and saves. It then closes and quits Excel, releasing the COM
 * objects it obtained. On the failures they check for, the export methods store a dialog title and
 * message in static fields and then throw, and callers read these through GetExceptionTitle and
 * GetExceptionMessage.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Connectivity.Explorer.Document
{
	public class ExportMgr
	{
		/// <summary>
		/// Assigned to HorizontalAlignment of the exported range; Excel reads it as its
		/// left-alignment constant.
		/// </summary>
		private  const int m_xlLeft = -4131;
		/// <summary>
		/// Top-left cell of the output range, which Resize then stretches to the array's row and
		/// column counts.
		/// </summary>
		private  const string m_strStartCell = "A1";
		private  const string m_strExcelAppName = "Excel.Application";
        /// <summary>
        /// Title and message of the last failure flagged by the export methods; they are static and
        /// never cleared here, so an earlier failure's text stays until another failure overwrites
        /// it.
        /// </summary>
        private static string m_ex_title = String.Empty;
        private static string m_ex_message = String.Empty;

		public ExportMgr()
		{
		}

        /// <summary>
        /// Treats array dimension 0 as rows and dimension 1 as columns, writing each row as one
        /// line with a comma after every cell; for example a row {"a", null, "c"} becomes "a,,c,".
        /// </summary>
        public static void ExportToCSV(string strPath, IExportable exportable)
		{
			System.IO.TextWriter tw;

			string[,] strSource = exportable.DataArray;

			// Create File
			try
			{
                // Passing false overwrites any existing file at the path, and text is written in
                // the platform default encoding.
                tw = new StreamWriter(strPath, false, System.Text.Encoding.Default);
            }
            catch (Exception ) 
			{
                // Only a failure to create the file sets the dialog texts; the bare throw passes
                // the original exception on unchanged.
                m_ex_title = Resource.errorDlgTitle;
                m_ex_message = Resource.IDS_CSV_SAVE_ERROR_MSG;
                throw;
            }

			for (int index0=0; index0 < strSource.GetLength(0); index0++)
			{
				for (int index1=0; index1 < strSource.GetLength(1); index1++)
				{
					// Null cells are written as an empty value followed by a comma, so later cells
					// in that row keep their columns.
					if (strSource[index0, index1] != null)
					{
						tw.Write(strSource[index0, index1].ToString() + ",");
					}
					else
					{
						tw.Write(",");
					}
				}
				tw.WriteLine();
			}

			tw.Close();
		}

		// Check whether Excel is installed
		public static bool IsExcelInstalled()
		{
			bool bReturn = false;
			
			try
			{
				// Only checks that the Excel ProgID is registered, without starting Excel; any
				// exception from the lookup counts as not installed.
				Type excelType = Type.GetTypeFromProgID(m_strExcelAppName);
				bReturn = (excelType != null);
			}
			catch
			{
				bReturn = false;
			}

			return bReturn;
		}

		public static void ExportToExcel(string strPath, IExportable exportable)
		{
			Object missing = System.Reflection.Missing.Value;
			Object objExcel;
			Object objBook;		// Excel.Workbook
			Object objSheets;	// Excel.Sheets
			Object objSheet;	// Excel.Worksheet
			Object objRange;	// Excel.Range
			Object objCells;	// Excel.Range

			string[,] strSource = exportable.DataArray;
			int[] intIndentions = exportable.IndentionList;

			// An empty array returns before Excel is looked up, so no Excel instance is created
			// and no message is set.
			if (strSource.Length == 0)
			{
				return;
			}
			// check on the current system whether Excel is installed or not
            Type excelType = Type.GetTypeFromProgID(m_strExcelAppName);
			if (excelType == null)
            {
                m_ex_title = Resource.errorDlgTitle;
                m_ex_message = Resource.IDS_EXCEL_NOT_INSTALLED_ERROR_MSG;
                // The exception carries no text of its own; callers take the dialog title and
                // message from the static getters.
                throw new Exception();
            }

            Exception exFromExcel = null;

			// Create new Workbooks
			objExcel = Activator.CreateInstance(excelType);
			// Alerts are switched off so Excel shows no prompts during the automated save and
			// close, and switched back on just before Quit.
			objExcel.GetType().InvokeMember("DisplayAlerts", BindingFlags.SetProperty,
				null, objExcel, new Object[]{false});
			// objSheets briefly holds the Workbooks collection; it is released right after Add and
			// the variable is reused for the Worksheets collection.
			objSheets = objExcel.GetType().InvokeMember("Workbooks", BindingFlags.GetProperty,
				null, objExcel, null);
			objBook = objSheets.GetType().InvokeMember("Add", BindingFlags.InvokeMethod,
				null, objSheets, null);
            Marshal.ReleaseComObject(objSheets);
			objSheets = null;

			// Get first sheet
            objSheets = objBook.GetType().InvokeMember("Worksheets", BindingFlags.GetProperty,
				null, objBook, null);
			objSheet = objSheets.GetType().InvokeMember("Item", BindingFlags.GetProperty,
				null, objSheets, new Object[]{1});
			Marshal.ReleaseComObject(objSheets);
			objSheets = null;

			// Set range
            Object objTmp = objSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty,
                null, objSheet, new Object[] {m_strStartCell, missing});
			// Stretches A1 to the array's size, e.g. a 3 x 4 array gives A1:D3, so the following
			// Value assignment writes the whole array in one call.
			objRange = objTmp.GetType().InvokeMember("Resize", BindingFlags.GetProperty,
				null, objTmp, new Object[]{strSource.GetLength(0), strSource.GetLength(1)});
			Marshal.ReleaseComObject(objTmp);
			objTmp = null;

			// Create Excel Sheet Data
			objRange.GetType().InvokeMember("Value", BindingFlags.SetProperty,
				null, objRange, new Object[]{strSource});
			objRange.GetType().InvokeMember("HorizontalAlignment", BindingFlags.SetProperty,
				null, objRange, new Object[]{m_xlLeft});

			Marshal.ReleaseComObject(objRange);
			objRange = null;

			// Indent 
			if(intIndentions != null)
			{
				for (int indent=0; indent < intIndentions.Length; indent++)
				{
					objCells = objSheet.GetType().InvokeMember("Cells", BindingFlags.GetProperty,
						null, objSheet, new Object[]{indent+1, 1});
					int indentLevel = intIndentions[indent];
					// Clamps to 0..15, e.g. 20 becomes 15 and -2 becomes 0; entry i applies to
					// column A of row i+1.
					if(indentLevel > 15)
						indentLevel = 15;
					else if(indentLevel < 0)
						indentLevel = 0;
						
					objCells.GetType().InvokeMember("IndentLevel",BindingFlags.SetProperty,
						null, objCells, new Object[]{indentLevel});
					Marshal.ReleaseComObject(objCells);
					objCells = null;
				}
			}

			// Save File
			Object[] saveParams = new Object[11];
			// SaveAs gets all eleven arguments by position; only the file name is supplied and the
			// rest are Missing, so Excel uses its own defaults.
			saveParams[0] = strPath;
			saveParams[1] = missing;
			saveParams[2] = missing;
			saveParams[3] = missing;
			saveParams[4] = missing;
			saveParams[5] = missing;
			saveParams[6] = missing;
			saveParams[7] = missing;
			saveParams[8] = missing;
			saveParams[9] = missing;
			saveParams[10] = missing;
			
            // A SaveAs failure is held rather than thrown so the workbook is still closed and
            // Excel still quits and is released; it is rethrown at the end.
            try
            {
                objBook.GetType().InvokeMember("SaveAs", BindingFlags.InvokeMethod,
                    null, objBook, saveParams);
            }
            catch (Exception exSaveAs)
            {
                exFromExcel = exSaveAs;
                m_ex_title = Resource.errorDlgTitle;
                m_ex_message = Resource.IDS_EXCEL_SAVE_ERROR_MSG;
            }

			// Close Excel
            object[] Parameters = new Object[3];
	        Parameters[0] = false; //Doesn't save the Workbook.
	        Parameters[1] = missing;
	        Parameters[2] = missing;
            objBook.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, objBook, Parameters);
            Marshal.ReleaseComObject(objBook);
			objBook = null;
            Marshal.ReleaseComObject(objSheet);
			objSheet = null;
			objExcel.GetType().InvokeMember("DisplayAlerts", BindingFlags.SetProperty,
				null, objExcel, new Object[]{true});
			objExcel.GetType().InvokeMember("Quit", BindingFlags.InvokeMethod,
				null, objExcel, null);
			Marshal.ReleaseComObject(objExcel);
			objExcel = null;

			// Forces a collection so COM wrappers not released explicitly are cleaned up too.
			GC.Collect();

            if (exFromExcel != null) 
                throw exFromExcel;
		}

        public static string GetExceptionTitle()
        {
            return m_ex_title;
        }

        public static string GetExceptionMessage()
        {
            return m_ex_message;
        }
	}
}
