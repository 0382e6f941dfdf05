// Stands in for Word's COM object model (Microsoft.Office.Interop.Word): opens .docx files and exports their text as PDF.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Packaging;

namespace Microsoft.Office.Interop.Word
{
    public enum WdAlertLevel { wdAlertsNone }
    public enum WdExportFormat { wdExportFormatPDF }
    public enum WdExportOptimizeFor { wdExportOptimizeForOnScreen }
    public enum WdExportRange { wdExportAllDocument }
    public enum WdExportItem { wdExportDocumentContent }
    public enum WdExportCreateBookmarks { wdExportCreateWordBookmarks }

    public class ApplicationClass
    {
        private readonly Documents _documents = new Documents();

        public bool Visible { get; set; }
        public WdAlertLevel DisplayAlerts { get; set; }
        public Documents Documents { get { return _documents; } }

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
        }
    }

    public class Documents
    {
        /// <summary>Reads the paragraphs of a .docx; other files throw as Word fails to open them.</summary>
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert,
            ref object WritePasswordDocument, ref object WritePasswordTemplate,
            ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            // Only FileName is used and the other arguments are ignored, whereas Word honours
            // them.
            using (var document = WordprocessingDocument.Open((string)FileName, false))
            {
                var paragraphs = document.MainDocumentPart.Document.Body
                    .Descendants<DocumentFormat.OpenXml.Wordprocessing.Paragraph>();
                return new Document(paragraphs.Select(p => p.InnerText).ToList());
            }
        }
    }

    public class Document
    {
        private readonly List<string> _lines;

        internal Document(List<string> lines)
        {
            _lines = lines;
        }

        /// <summary>Writes one A4 page with the document's lines in Helvetica.</summary>
        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport,
            WdExportOptimizeFor OptimizeFor, WdExportRange Range, int From, int To, WdExportItem Item,
            bool IncludeDocProps, bool KeepIRM, WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags,
            bool BitmapMissingFonts, bool UseISO19005_1, ref object FixedFormatExtClassPtr)
        {
            // Each paragraph becomes one unwrapped line on a single page, so long paragraphs run
            // off the right edge and many lines run off the bottom, whereas Word wraps the text
            // and paginates.
            var content = new StringBuilder("BT /F1 11 Tf 14 TL 50 790 Td\n");
            foreach (var line in _lines)
            {
                content.AppendFormat("({0}) Tj T*\n", line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)"));
            }
            content.Append("ET");
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                String.Format("<< /Length {0} >>\nstream\n{1}\nendstream", content.Length, content)
            };
            // Latin-1 writes one byte per character, so string lengths are byte offsets.
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.AppendFormat("{0} 0 obj\n{1}\nendobj\n", i + 1, objects[i]);
            }
            int xrefOffset = pdf.Length;
            pdf.AppendFormat("xref\n0 {0}\n0000000000 65535 f \n", objects.Length + 1);
            foreach (var offset in offsets)
            {
                pdf.AppendFormat("{0:D10} 00000 n \n", offset);
            }
            pdf.AppendFormat("trailer\n<< /Size {0} /Root 1 0 R >>\nstartxref\n{1}\n%%EOF\n", objects.Length + 1, xrefOffset);
            // Characters outside Latin-1 are written as question marks, whereas Word's PDF keeps
            // them.
            File.WriteAllBytes(OutputFileName, System.Text.Encoding.GetEncoding(28591).GetBytes(pdf.ToString()));
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
        }
    }
}
