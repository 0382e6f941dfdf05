/*
 * Converts a workbook file to CSV text by driving a hidden Excel instance over COM. The workbook
 * is opened read-only, saved as CSV into a temporary file and closed without saving, Excel is
 * quit, and the file is read back as a string. Each COM object obtained is added to a COMHelper,
 * whose disposal comes after Quit. The temporary file's block encloses the whole Excel session, so
 * the file can still be read after Excel has exited. Excel's CSV format holds one worksheet, so
 * only the sheet active when the workbook opens ends up in the result.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.Office.Interop.Excel;
using caltevia.Common.Core;
using caltevia.Common.Core.Helper;
using XlSaveAsAccessMode = Microsoft.Office.Interop.Excel.XlSaveAsAccessMode;

namespace DalviLio.Archivio.MOP.OutlookAddin.Model
{
    /// <summary>
    /// helper class for converting excel workbooks to a csv temporary file
    /// </summary>
    internal static class ExcelToCsvConverter
    {
        public static string GetCsvData(string sourceFile)
        {
            using (var temporaryFile = new TemporaryFile("csv"))
            {
                using (var comHelper = new COMHelper())
                {
                    var excel = new ApplicationClass();
                    comHelper.Add(excel);
                    try
                    {
                        excel.Visible = false;
                        // Alerts are off so that no prompt can block the hidden instance during
                        // SaveAs or Close.
                        excel.DisplayAlerts = false;

                        Workbooks workbooks = excel.Workbooks;
                        comHelper.Add(workbooks);

                        // The third argument opens the file read-only, and AddToMru keeps it off
                        // Excel's recent-files list.
                        Workbook workbook = workbooks.Open(sourceFile, Type.Missing, true, AddToMru: false);
                        comHelper.Add(workbook);

                        try
                        {
                            if (workbook != null)
                                workbook.SaveAs(temporaryFile.Filename,
                                                XlFileFormat.xlCSV,
                                                Type.Missing,
                                                Type.Missing,
                                                Type.Missing,
                                                Type.Missing,
                                                XlSaveAsAccessMode.xlNoChange,
                                                Type.Missing,
                                                false,
                                                Type.Missing,
                                                Type.Missing);
                        }
                        finally
                        {
                            if (workbook != null)
                                workbook.Close(false, Type.Missing, Type.Missing);
                        }
                    }
                    finally
                    {
                        excel.Quit();
                    }
                }

                // The read happens inside the temporary-file block, before that file is disposed,
                // and decodes with Encoding.Default.
                return File.ReadAllText(temporaryFile.Filename, Encoding.Default);
            }
        }
    }
}
