// Stands in for Excel's COM object model (Microsoft.Office.Interop.Excel): opens .xlsx files and saves their first sheet as CSV.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat { xlCSV }
    public enum XlSaveAsAccessMode { xlNoChange }

    public class ApplicationClass
    {
        private readonly Workbooks _workbooks = new Workbooks();

        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; }
        public Workbooks Workbooks { get { return _workbooks; } }

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        /// <summary>Reads the first sheet's rows of an .xlsx; other files throw as Excel fails to open them.</summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object AddToMru)
        {
            // UpdateLinks, ReadOnly and AddToMru are ignored here, whereas Excel honours them.
            using (var document = SpreadsheetDocument.Open(Filename, false))
            {
                WorkbookPart workbookPart = document.WorkbookPart;
                // This takes the first sheet in workbook order, whereas Excel's CSV save writes
                // the active sheet, which need not be the first.
                Sheet sheet = workbookPart.Workbook.Sheets.Elements<Sheet>().First();
                var worksheetPart = (WorksheetPart)workbookPart.GetPartById(sheet.Id);
                var sharedStrings = workbookPart.SharedStringTablePart == null
                    ? new List<string>()
                    : workbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Select(s => s.InnerText).ToList();

                var rows = new List<List<string>>();
                foreach (var row in worksheetPart.Worksheet.Descendants<Row>())
                {
                    var fields = new List<string>();
                    foreach (var cell in row.Elements<Cell>())
                    {
                        // Cells left empty are not stored, so the column comes from the reference.
                        int column = cell.CellReference.Value.TakeWhile(Char.IsLetter).Aggregate(0, (n, c) => n * 26 + c - 'A' + 1);
                        while (fields.Count < column - 1)
                        {
                            fields.Add(String.Empty);
                        }
                        // The stored value is used, so a number or date comes out unformatted (a
                        // date as its serial number), whereas Excel's CSV holds the text as
                        // displayed.
                        string value = cell.CellValue != null ? cell.CellValue.Text : cell.InnerText;
                        if (cell.DataType != null && cell.DataType.Value == CellValues.SharedString)
                        {
                            value = sharedStrings[Int32.Parse(value)];
                        }
                        fields.Add(value);
                    }
                    rows.Add(fields);
                }
                return new Workbook(rows);
            }
        }
    }

    public class Workbook
    {
        private readonly List<List<string>> _rows;

        internal Workbook(List<List<string>> rows)
        {
            _rows = rows;
        }

        /// <summary>CSV is written in the system's default ANSI code page, as Excel does.</summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
            object AddToMru, object TextCodepage, object TextVisualLayout)
        {
            var csv = new StringBuilder();
            foreach (var row in _rows)
            {
                csv.Append(String.Join(",", row.Select(f => f.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? f : "\"" + f.Replace("\"", "\"\"") + "\"")));
                csv.Append("\r\n");
            }
            // Excel writes no byte order mark.
            File.WriteAllBytes((string)Filename, Encoding.Default.GetBytes(csv.ToString()));
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
        }
    }
}
