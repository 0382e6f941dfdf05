using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using caltevia.Common.Core;
using caltevia.Common.Core.Helper;
using NLog;
using Redemption;

namespace DalviLio.Archivio.MOP.OutlookAddin.Model {
	/// <summary>
	/// Turns a mail or an attachment into the file sets that are uploaded: each a data file and
	/// the metadata file that tells the server how to file it.
	/// </summary>
	public static class MailUploadPreprocessor {
		#region Private Fields

		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		#endregion

		/// <summary>
		/// The mail as .msg first, then a set per attachment that the options ask for. Returns
		/// null for items that are not e-mails (message class IPM.Note or below it).
		/// </summary>
		public static List<UploadFileSet> PrepareFiles(RDOMail mail, UploadInfo uploadInfo) {
			string messageClass = mail.MessageClass ?? String.Empty;
			if (!messageClass.Equals("IPM.Note", StringComparison.OrdinalIgnoreCase) && !messageClass.StartsWith("IPM.Note.", StringComparison.OrdinalIgnoreCase)) {
				_logger.Info(String.Format("Item of message class '{0}' is not an e-mail and is skipped.", messageClass));
				return null;
			}

			return Prepare(fileSets => {
				UploadFileSet mailFileSet = CreateFileSet(uploadInfo, ".msg", fileSets);
				mail.SaveAs(mailFileSet.DataFile.Filename, rdoSaveAsType.olMSG);
				WriteMetadataFile(mailFileSet, uploadInfo, ReadMailMetadata(mail), null);

				using (var comHelper = new COMHelper()) {
					RDOAttachments attachments = mail.Attachments;
					comHelper.Add(attachments);
					// Redemption collections are 1-based.
					for (int i = 1; i <= attachments.Count; i++) {
						RDOAttachment attachment = attachments[i];
						comHelper.Add(attachment);
						string extension = Path.GetExtension(attachment.FileName);
						if ((uploadInfo.ArchivePdfsSeperately && HasExtension(extension, ".pdf"))
							|| (uploadInfo.ArchiveWordFilesSeperatelyAsPdf && HasExtension(extension, ".doc", ".docx"))
							|| (uploadInfo.ArchiveExcelFilesSeperately && HasExtension(extension, ".xls", ".xlsx"))) {
							PrepareAttachmentFileSet(attachment, uploadInfo, fileSets);
						}
					}
				}
			});
		}

		/// <summary>
		/// One set: the attachment, or its PDF when it is a Word file and Word files go as PDF.
		/// </summary>
		public static List<UploadFileSet> PrepareFiles(RDOAttachment attachment, UploadInfo uploadInfo) {
			return Prepare(fileSets => PrepareAttachmentFileSet(attachment, uploadInfo, fileSets));
		}

		/// <summary>
		/// The caller gets no list to dispose when preparing fails, so the temporary files are
		/// removed here.
		/// </summary>
		private static List<UploadFileSet> Prepare(Action<List<UploadFileSet>> prepare) {
			var fileSets = new List<UploadFileSet>();
			try {
				prepare(fileSets);
				return fileSets;
			}
			catch {
				foreach (var fileSet in fileSets) {
					fileSet.Dispose();
				}
				throw;
			}
		}

		/// <summary>
		/// "sender; subject; sent date": the search terms of a mail when none are given.
		/// </summary>
		public static string ReadMailMetadata(RDOMail mail) {
			return String.Format("{0}; {1}; {2}", mail.SenderEmailAddress, mail.Subject, mail.SentOn);
		}

		private static void PrepareAttachmentFileSet(RDOAttachment attachment, UploadInfo uploadInfo, List<UploadFileSet> fileSets) {
			string extension = Path.GetExtension(attachment.FileName);
			string csvData = null;
			UploadFileSet fileSet;
			if (uploadInfo.ArchiveWordFilesSeperatelyAsPdf && HasExtension(extension, ".doc", ".docx")) {
				fileSet = CreateFileSet(uploadInfo, ".pdf", fileSets);
				// Word opens the attachment from a file of its own extension.
				using (var wordFile = new TemporaryFile(extension)) {
					attachment.SaveAsFile(wordFile.Filename);
					WordToPdfConverter.ConvertWordDocumentToPdf(wordFile.Filename, fileSet.DataFile.Filename);
				}
			}
			else {
				fileSet = CreateFileSet(uploadInfo, extension, fileSets);
				attachment.SaveAsFile(fileSet.DataFile.Filename);
				if (uploadInfo.ArchiveExcelFilesSeperately && HasExtension(extension, ".xls", ".xlsx")) {
					csvData = ExcelToCsvConverter.GetCsvData(fileSet.DataFile.Filename);
				}
			}
			WriteMetadataFile(fileSet, uploadInfo, attachment.FileName, csvData);
		}

		/// <summary>
		/// The server pairs a data file with its metadata by the remote base name, which holds the
		/// time to the millisecond; a set that would share it with an earlier set of the same item
		/// is made again a millisecond later.
		/// </summary>
		private static UploadFileSet CreateFileSet(UploadInfo uploadInfo, string dataFileExtension, List<UploadFileSet> fileSets) {
			var fileSet = new UploadFileSet(uploadInfo.FilenamePrefix, dataFileExtension);
			while (fileSets.Exists(s => s.RemoteBaseFilename == fileSet.RemoteBaseFilename)) {
				fileSet.Dispose();
				Thread.Sleep(1);
				fileSet = new UploadFileSet(uploadInfo.FilenamePrefix, dataFileExtension);
			}
			fileSets.Add(fileSet);
			return fileSet;
		}

		/// <summary>
		/// One Key=Value a line. The search terms are the default terms (else those of the item),
		/// the user's terms and an Excel file's CSV text, each when present, on one line.
		/// </summary>
		private static void WriteMetadataFile(UploadFileSet fileSet, UploadInfo uploadInfo, string itemSearchTerms, string csvData) {
			var searchTerms = new List<string>();
			foreach (var terms in new[] { String.IsNullOrEmpty(uploadInfo.DefaultSearchTerms) ? itemSearchTerms : uploadInfo.DefaultSearchTerms, uploadInfo.SearchTerms, csvData }) {
				if (!String.IsNullOrEmpty(terms)) {
					searchTerms.Add(terms);
				}
			}
			string searchTermsLine = String.Join("; ", searchTerms).Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');

			File.WriteAllLines(fileSet.MetadataFile.Filename, new[] {
				String.Format("Room={0}", uploadInfo.ServerRoomIndex),
				String.Format("SearchTerms={0}", searchTermsLine),
				String.Format("SaveContentOfFirstPageAsSearchTerms={0}", uploadInfo.SaveContentOfFirstPageAsSearchTerms),
				String.Format("SaveContentOfAllPagesAsSearchTerms={0}", uploadInfo.SaveContentOfAllPagesAsSearchTerms),
				String.Format("KeepOriginalPdfFormat={0}", uploadInfo.KeepOriginalPdfFormat)
			}, Encoding.UTF8);
		}

		private static bool HasExtension(string extension, params string[] candidates) {
			foreach (var candidate in candidates) {
				if (String.Equals(extension, candidate, StringComparison.OrdinalIgnoreCase)) {
					return true;
				}
			}
			return false;
		}
	}
}
