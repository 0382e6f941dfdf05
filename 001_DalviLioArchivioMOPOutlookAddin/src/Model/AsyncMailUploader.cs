/*
 * Uploads selected Outlook mails, whole folders of mails and single attachments to an FTP server
 * through Redemption. GetUploadTasks turns the selection into a flat list of UploadTaskInfo
 * entries. It expands each folder into those of its mails that are not yet flagged as uploaded,
 * and stores the count for progress reports. ProcessUploadTask opens one message, retrying with an
 * uncached open and decrypting when needed, then sends either the whole mail or one attachment
 * through UploadInternal, which puts all data files up before any metadata file. Once a mail's
 * files are up, the mail is flagged and given the archived category so later folder runs skip it.
 * COM objects are tracked in COMHelper scopes and released when each block ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DalviLio.Archivio.MOP.OutlookAddin.Helper;
using caltevia.Common.Core;
using caltevia.Common.MAPI;
using caltevia.Common.Outlook.Extended.MAPI;
using NLog;
using DalviLio.Archivio.MOP.OutlookAddin.Model.Upload;
 

namespace DalviLio.Archivio.MOP.OutlookAddin.Model {
	/// <summary>
	/// Specialises the generic upload controller: UploadInfo is the job, UploadTaskInfo the unit of
	/// work and UploadStatusCallback the progress report.
	/// </summary>
	public class AsyncMailUploader : UploadControllerBase<UploadInfo, UploadTaskInfo, UploadStatusCallback> {
		#region Private Fields

		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Access flags for GetMessageFromID and GetFolderFromID, combined with |. Adding
		/// MAPI_NO_CACHE is how this class asks for the online copy instead of the cached one.
		/// </summary>
		private const int MAPI_BEST_ACCESS = 0x10;
		private const int MAPI_NO_CACHE = 0x200;
		/// <summary>
		/// Largest batch requested from GetRows; a folder with 1200 rows is read as 500, 500 and
		/// 200.
		/// </summary>
		private const int RDO_MAPI_ROWS_TO_GET = 500;

		/// <summary>
		/// Progress counters. _itemsTotal is set once from the task list, and _itemsCompleted rises
		/// by one for each task that reaches the end of ProcessUploadTask.
		/// </summary>
		private int _itemsCompleted;
		private int _itemsTotal;

		#endregion

		public AsyncMailUploader(string outlookProfileName, UploadInfo uploadInfo, Action<UploadStatusCallback> onStatusCallback, Action<Exception> onErrorCallback, Action<CompletionState, UploadInfo> onCompletedCallback)
			: base(outlookProfileName, uploadInfo, onStatusCallback, onErrorCallback, onCompletedCallback) {
		}

		/// <summary>
		/// Builds the whole task list up front so the total is known before the first status
		/// report; an empty selection gives a total of zero.
		/// </summary>
		protected override IEnumerable<UploadTaskInfo> GetUploadTasks(UploadInfo uploadInfo, Redemption.RDOSession rdoSession) {
			var itemsToUpload = GetItemsToUpload(uploadInfo, rdoSession);
			_itemsTotal = itemsToUpload.Count;
			return itemsToUpload;
		}

		protected override void ProcessUploadTask(UploadInfo uploadInfo, UploadTaskInfo uploadTaskInfo, Redemption.RDOSession rdoSession, CancellationToken cancellationToken) {
			// A cancelled run returns before opening anything, so _itemsCompleted is not raised
			// for this task.
			if (cancellationToken.IsCancellationRequested) { return; }

			using (var comHelper = new COMHelper()) {
				Redemption.RDOMail rdoMail = rdoSession.GetMessageFromID(uploadTaskInfo.MessageEntryId, uploadTaskInfo.MessageStoreId, MAPI_BEST_ACCESS);
				comHelper.Add(rdoMail);
				
				// If we got a null object, try online mode
				if (rdoMail == null) {
				    _logger.Trace("Did not get any RDOMail object in cached mode. Now using online mode.");
                    rdoMail = rdoSession.GetMessageFromID(uploadTaskInfo.MessageEntryId, uploadTaskInfo.MessageStoreId, MAPI_BEST_ACCESS | MAPI_NO_CACHE);
                    comHelper.Add(rdoMail);
				}
				
				if (cancellationToken.IsCancellationRequested) { return; }

				// check for encrypted message --> if encrypted, decrypt it before continue
				var encryptedMessage = rdoMail as Redemption.IRDOEncryptedMessage;
				if (encryptedMessage != null) {
					_logger.Trace("Message is decrypted. Starting decrypting...");
					// The decrypted message replaces rdoMail, so everything below reads the plain
					// content; the encrypted object stays tracked by comHelper.
					rdoMail = encryptedMessage.GetDecryptedMessage();
					comHelper.Add(rdoMail);
					_logger.Trace("Message successfully decrypted!");
				}

				// AttachmentId 0 is the default left by the two-argument UploadTaskInfo
				// constructor and means the whole message; any other value indexes
				// rdoMail.Attachments directly.
				if (uploadTaskInfo.AttachmentId == 0) {
					UploadMail(rdoMail, uploadInfo, cancellationToken);
				}
				else {
					Redemption.RDOAttachments rdoAttachments = rdoMail.Attachments;
					comHelper.Add(rdoAttachments);
					Redemption.RDOAttachment rdoAttachment = rdoAttachments[uploadTaskInfo.AttachmentId];
					comHelper.Add(rdoAttachment);
					UploadAttachment(rdoAttachment, uploadInfo, cancellationToken);
				}
			}
			
			// Reached whenever the block above ends without an exception, even when the upload
			// inside stopped or prepared no files. For example, after 3 of 10 tasks the report
			// gives Progress 0.3.
			_itemsCompleted++;
			RaiseStatusCallback(new UploadStatusCallback("Uploading...", _itemsCompleted, _itemsTotal));
		}

		/// <summary>
		/// Folders become one task per mail not yet uploaded, items and attachments become one task
		/// each, and entries of any other type are dropped.
		/// </summary>
		private static List<UploadTaskInfo> GetItemsToUpload(UploadInfo uploadInfo, Redemption.RDOSession rdoSession) {
			var uploadTasks = new List<UploadTaskInfo>();
			foreach (var mapiItem in uploadInfo.ItemsToUpload) {
				if (mapiItem.Type == MapiItemType.Folder) {
					using (var comHelper = new COMHelper()) {
						Redemption.RDOFolder rdoSubfolder = rdoSession.GetFolderFromID(mapiItem.EntryID, mapiItem.StoreID, MAPI_BEST_ACCESS | MAPI_NO_CACHE);
						comHelper.Add(rdoSubfolder);

						uploadTasks.AddRange(GetMailsToUpload(rdoSubfolder));
					}
				}
				else if (mapiItem.Type == MapiItemType.Item) {
					uploadTasks.Add(new UploadTaskInfo(mapiItem.EntryID, mapiItem.StoreID));
				}
				else if (mapiItem.Type == MapiItemType.Attachment) {
					uploadTasks.Add(new UploadTaskInfo(mapiItem.EntryID, mapiItem.StoreID, mapiItem.AttachmentNumber));
				}
			}
			return uploadTasks;
		}

		/// <summary>
		/// Reads the folder's contents table instead of opening each item, pulling three columns
		/// per row, and returns a task for each row whose uploaded flag is not set.
		/// </summary>
		private static List<UploadTaskInfo> GetMailsToUpload(Redemption.RDOFolder folder) {
			var uploadTasks = new List<UploadTaskInfo>();

			using (var comHelper = new COMHelper()) {
				Redemption.RDOSession session = folder.Session;
				comHelper.Add(session);
				// The folder is reopened by ID with MAPI_NO_CACHE through its own session,
				// whatever flags the caller used to open it.
				Redemption.RDOFolder onlineFolder = session.GetFolderFromID(folder.EntryID, folder.StoreID, MAPI_BEST_ACCESS | MAPI_NO_CACHE);
				comHelper.Add(onlineFolder);
				Redemption.RDOItems items = onlineFolder.Items;
				comHelper.Add(items);
				Redemption.MAPITable table = items.MAPITable;
				comHelper.Add(table);

				// Used only to turn the binary ID columns into strings inside ItemInfoRow.
				Redemption.MAPIUtils mapiUtils = Redemption.RedemptionLoader.CreateMAPIUtils();
				comHelper.Add(mapiUtils);

			    // Define columns that we are interessted in
                table.Columns = string.Format("EntryID,http://schemas.microsoft.com/mapi/proptag/0x66700102,{0}",
                    MAPIPropertyDescriptions.UploadedToDalvilioPropertyDescription.Namespace
                    ); // ref. : https://msdn.microsoft.com/en-us/library/office/cc842378.aspx
                
				// rowCount is read once; each GetRows call asks for at most 500 rows or the
				// remainder, so 1200 rows take three calls.
				table.GoToFirst();
				_logger.Trace("Processing MAPI table of folder items...");
				int rowCount = table.RowCount;
				int rowsProcessed = 0;
				while (rowsProcessed < rowCount) {
					var tableRows = (object[])table.GetRows(Math.Min(RDO_MAPI_ROWS_TO_GET, rowCount - rowsProcessed));
					// Items deleted while the table is read leave fewer rows than counted; null or
					// no rows end the table.
					if (tableRows != null && tableRows.Length > 0) {
						rowsProcessed += tableRows.Length;
						foreach (var rowData in tableRows) {
							var rowObject = new ItemInfoRow(rowData, mapiUtils);

							if (!rowObject.UploadedToDalvilio) {
								// Tasks carry the StoreID of the folder passed in, since a table
								// row supplies only the entry ID.
								uploadTasks.Add(new UploadTaskInfo(rowObject.EntryId, folder.StoreID));
							}
						}
					}
					else {
						break;
					}
				}
			}

			return uploadTasks;
		}
		
		/// <summary>
		/// Marks the mail only after UploadInternal reports that every file went up. Any exception
		/// propagates after the finally block disposes the prepared file sets.
		/// </summary>
		private static void UploadMail(Redemption.RDOMail mail, UploadInfo uploadInfo, CancellationToken cancellationToken) {
			_logger.Trace(String.Format("Uploading mail: '{0}' (sent on {1} by {2})", mail.Subject, mail.SentOn, mail.SenderEmailAddress));

			List<UploadFileSet> uploadFileSets = null;
			try {
				// Building the Uri checks the address and port: an unparsable value throws
				// UriFormatException before any file is prepared.
				var targetUri = new Uri(string.Format("ftp://{0}:{1}/", uploadInfo.CurrentServerAddress, uploadInfo.Port));
				if (targetUri.Scheme != Uri.UriSchemeFtp) {
					throw new UriFormatException();
				}

				_logger.Trace("Mail Upload processor is preparing files.");
				uploadFileSets = MailUploadPreprocessor.PrepareFiles(mail, uploadInfo);
				// A null result from the preprocessor means there is nothing to send; the mail is
				// then neither flagged nor recategorised.
				if (uploadFileSets == null) { return; }

				// A stopped upload leaves the mail as it was, so a later upload takes it again.
				if (!UploadInternal(uploadInfo, uploadFileSets, cancellationToken)) { return; }

				// The flag is set only after the upload is complete; this is the flag that
				// GetMailsToUpload reads to skip mails in later folder uploads.
				using (var myPropAccessor = new RedemptionMAPIPropertyAccessor(mail, false)) {
					MAPIPropertyDescriptions.UploadedToDalvilioPropertyDescription.SetValue(myPropAccessor, true);
				}
				
				// Change category of mail
				if (mail.Categories == null) {
					mail.Categories = Common.Stringresources.Category_Name_Archived;
				}
				else if (!mail.Categories.Contains(Common.Stringresources.Category_Name_Archived)) {
					mail.Categories = String.Format("{0}; {1}", mail.Categories, Common.Stringresources.Category_Name_Archived);
				}
				
				// Save writes both the flag and the category change back to the store.
				mail.Save();

			}
			finally {
				if (uploadFileSets != null) {
					foreach (var uploadFileSet in uploadFileSets) {
						uploadFileSet.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Sends one attachment the same way as UploadMail but marks nothing afterwards, so the
		/// parent message keeps its flag and categories.
		/// </summary>
		private static void UploadAttachment(Redemption.RDOAttachment attachment, UploadInfo uploadInfo, CancellationToken cancellationToken) {
			List<UploadFileSet> uploadFileSets = null;
			try {
				var targetUri = new Uri(string.Format("ftp://{0}:{1}/", uploadInfo.CurrentServerAddress, uploadInfo.Port));
				if (targetUri.Scheme != Uri.UriSchemeFtp) {
					throw new UriFormatException();
				}

				uploadFileSets = MailUploadPreprocessor.PrepareFiles(attachment, uploadInfo);
				if (uploadFileSets == null) { return; }

				UploadInternal(uploadInfo, uploadFileSets, cancellationToken);
			}
			finally {
				if (uploadFileSets != null) {
					foreach (var uploadFileSet in uploadFileSets) {
						uploadFileSet.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// All data files go up before any metadata file; the server reacts to metadata, so each
		/// metadata file must arrive after its data. Returns false when stopped before the
		/// metadata files.
		/// </summary>
		private static bool UploadInternal(UploadInfo uploadInfo, List<UploadFileSet> uploadFileSets, CancellationToken cancellationToken) {
			// Preparation
			_logger.Trace("Creating file uploader.");
			// One uploader instance serves every file of every set.
			var uploader = new FtpFileUploader();
		
			// Step 1: Process all data files in the order they are present
			// in the list. This is to ensure that metadata files receive the
			// correct date stamps.
			_logger.Trace("Processing data files in order.");
			for (var i = 0; i < uploadFileSets.Count; i++) {
				// Cancellation is checked only between data files; a stop here sends no metadata
				// at all.
				if (cancellationToken.IsCancellationRequested) { return false; }

				UploadFileSet uploadFileSet = uploadFileSets[i];
				// The existence check only logs; a missing file makes the FileStream below throw.
				if (File.Exists(Path.GetFullPath(uploadFileSet.DataFile.Filename))) {
					_logger.Trace("File " + uploadFileSet.DataFile.Filename + " exists.");
				} else {
					_logger.Trace("File " + uploadFileSet.DataFile.Filename + " does not exist.");
				}
				_logger.Trace("Trying to open file " + uploadFileSet.DataFile.Filename + " in file stream.");
				using (var stream = new FileStream(uploadFileSet.DataFile.Filename, FileMode.Open)) {
					var fileUploadDetails = new FileUploadDetails(uploadInfo);
					// The remote name is the whole base name of the set followed by the extension
					// of the local data file.
					fileUploadDetails.RemoteFilename = uploadFileSet.RemoteBaseFilename + Path.GetExtension(uploadFileSet.DataFile.Filename);
					uploader.Upload(stream, fileUploadDetails);
				}
			}
		
			// Step 2: Process all metadata files in the REVERSE order they
			// are present in the list. This is to ensure that the FTP server
			// actually detects metadata changes, which will concurrently trigger
			// processing of the associated data files.
			_logger.Trace("Processing metadata files in reverse order.");
			// This loop has no cancellation check, so once the data files are up every metadata
			// file is sent. Sets without a MetadataFile are skipped.
			for (var i = uploadFileSets.Count - 1; i >= 0; i--) {
				var uploadFileSet = uploadFileSets[i];
				if (uploadFileSet.MetadataFile != null) {
					if (File.Exists(Path.GetFullPath(uploadFileSet.MetadataFile.Filename))) {
						_logger.Trace("File " + uploadFileSet.MetadataFile.Filename + " exists.");
					} else {
						_logger.Trace("File " + uploadFileSet.MetadataFile.Filename + " does not exist.");
					}
					_logger.Trace("Trying to open file " + uploadFileSet.MetadataFile.Filename + " in file stream.");
					using (var stream = new FileStream(uploadFileSet.MetadataFile.Filename, FileMode.Open)) {
						var fileUploadDetails = new FileUploadDetails(uploadInfo);
						// Metadata always goes up as the set's base name plus ".txt". For example,
						// base "A" with data file "x.pdf" gives remote files "A.pdf" and "A.txt".
						fileUploadDetails.RemoteFilename = uploadFileSet.RemoteBaseFilename + ".txt";
						uploader.Upload(stream, fileUploadDetails);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Wraps one row of the three-column table read in GetMailsToUpload: columns 0 and 1 hold
		/// IDs, and column 2 holds the uploaded flag.
		/// </summary>
		private class ItemInfoRow {
			/// <summary>
			/// Columns with no value come back as this int instead of data.
			/// </summary>
			private const int MAPI_NOT_FOUND = -2147221233;
			
			internal ItemInfoRow(object rowData, Redemption.MAPIUtils mapiUtils) {
				var rowArray = (object[])rowData;
				
				// The length check runs only when enabled in XmlConfiguration. It logs each
				// column, decoding the two ID columns, then rejects the row; the exception
				// propagates out of GetMailsToUpload.
				if (XmlConfiguration.Instance.IsCheckForValidColumnRowLengthEnabled && rowArray.Length != 3) {
					_logger.Trace(String.Format("Row Length: {0}", rowArray.Length));
					for (var i = 0; i < rowArray.Length; i++) {
						if (!IsEmpty(rowArray[i])) {
							if ((i == 0 || i == 1)) {
								_logger.Trace(string.Format("Value in row {0}: {1}", i, mapiUtils.HrArrayToString(rowArray[i])));
							} else {
								_logger.Trace(string.Format("Value in row {0}: {1}", i, rowArray[i]));
							}
						}
						else {
							_logger.Trace(String.Format("Data at position {0} is empty!", i));
						}
					}
					throw new ArgumentException("Invalid row data length.");
				}

				// The ID in column 1 is preferred; column 0 is used only when column 1 is empty.
				if (IsEmpty(rowArray[1])) {
					_logger.Trace(string.Format("Value in Row 1 is Empty. Take value in Row 0. Value is: {0}", mapiUtils.HrArrayToString(rowArray[0])));
					EntryId = mapiUtils.HrArrayToString(rowArray[0]);
				} else {
					_logger.Trace(string.Format("Value in Row 1: {0}", mapiUtils.HrArrayToString(rowArray[1])));
					EntryId = mapiUtils.HrArrayToString(rowArray[1]);
				}

				// With no value for the flag, UploadedToDalvilio stays false and the mail is
				// queued for upload.
				if (!IsEmpty(rowArray[2])) {
					_logger.Trace(string.Format("Value in Row 2: {0}", (bool)rowArray[2]));
					UploadedToDalvilio = (bool)rowArray[2];
				}
				else { 
					_logger.Trace("Value in Row 2 is Empty!");
				}
			}

			internal string EntryId { get; set; }
			internal bool UploadedToDalvilio { get; set; }

			/// <summary>
			/// Only the int sentinel counts as empty; any other value, including null or false,
			/// does not.
			/// </summary>
			private bool IsEmpty(object data) {
				return data is int && ((int)data) == MAPI_NOT_FOUND;
			}
		}
	}
}
