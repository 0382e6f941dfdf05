/*
 * Converts a Word document to PDF by driving a hidden Word instance through COM interop. The
 * source is opened read-only, exported as PDF to the target path and closed without saving, and
 * then Word is quit. Nested finally blocks make the close and the quit run even when opening or
 * exporting throws. Every COM object is handed to COMHelper, which releases them when the using
 * block ends, after Quit.
 */
using System;
using Microsoft.Office.Interop.Word;
using caltevia.Common.Core;

namespace DalviLio.Archivio.MOP.OutlookAddin.Model {
	internal static class WordToPdfConverter {
		internal static void ConvertWordDocumentToPdf(string sourceFile, string targetFile) {
			using (var comHelper = new COMHelper()) {
				var wordApplication = new ApplicationClass();
				comHelper.Add(wordApplication);

				try {
					wordApplication.Visible = false;
					// Alerts are off so no dialog can block the invisible instance.
					wordApplication.DisplayAlerts = WdAlertLevel.wdAlertsNone;

					Documents wordDocuments = wordApplication.Documents;
					comHelper.Add(wordDocuments);

					// Open takes every argument by ref as object, so each one needs its own
					// variable; Type.Missing leaves that option at Word's default.
					object fileName = sourceFile;
					object confirmConversions = false;
					object readOnly = true;
					object addToRecentFiles = false;
					object passwordDocument = Type.Missing;
					object passwordTemplate = Type.Missing;
					object revert = Type.Missing;
					object writePasswordDocument = Type.Missing;
					object writePasswordTemplate = Type.Missing;
					object format = Type.Missing;
					object encoding = Type.Missing;
					object isVisible = Type.Missing;
					object openAndRepair = Type.Missing;
					object documentDirection = Type.Missing;
					object noEncodingDialog = Type.Missing;
					object xmlTransform = Type.Missing;
					Document wordDocument = wordDocuments.Open(ref fileName, ref confirmConversions, ref readOnly, ref addToRecentFiles,
						ref passwordDocument, ref passwordTemplate, ref revert,
						ref writePasswordDocument, ref writePasswordTemplate,
						ref format, ref encoding, ref isVisible, ref openAndRepair,
						ref documentDirection, ref noEncodingDialog, ref xmlTransform);
					comHelper.Add(wordDocument);

					try {
						// If Open yields null, nothing is exported and the call ends with no PDF
						// and no error.
						if (wordDocument != null) {
							object fixedFormatExtClassPtr = Type.Missing;
							// Export the document as a PDF.
							wordDocument.ExportAsFixedFormat(targetFile,
								WdExportFormat.wdExportFormatPDF,
								OpenAfterExport: false,
								OptimizeFor: WdExportOptimizeFor.wdExportOptimizeForOnScreen,
								Range: WdExportRange.wdExportAllDocument,
								From: 0, To: 0,
								Item: WdExportItem.wdExportDocumentContent,
								IncludeDocProps: true,
								KeepIRM: true,
								CreateBookmarks: WdExportCreateBookmarks.wdExportCreateWordBookmarks,
								DocStructureTags: true,
								BitmapMissingFonts: true,
								UseISO19005_1: false,
								FixedFormatExtClassPtr: ref fixedFormatExtClassPtr);
						}
					}
					finally {
						if (wordDocument != null) {
							// The document was opened read-only, so it is closed without saving.
							object saveChanges = false;
							object originalFormat = Type.Missing;
							object routeDocument = Type.Missing;
							wordDocument.Close(ref saveChanges, ref originalFormat, ref routeDocument);
						}
					}
				}
				finally {
					// Quit runs here, inside the using block, so Word has exited before COMHelper
					// releases its references.
					object saveChanges = false;
					object originalFormat = Type.Missing;
					object routeDocument = Type.Missing;
					wordApplication.Quit(ref saveChanges, ref originalFormat, ref routeDocument);
				}
			}
		}
	}
}
