/*
 * Identifies one unit of upload work: a message by entry and store ID, and optionally one
 * attachment of it. The two-argument constructor leaves AttachmentId at 0, which the uploader
 * reads as the whole message.
 */
namespace DalviLio.Archivio.MOP.OutlookAddin.Model {
	public class UploadTaskInfo {
		public UploadTaskInfo(string messageEntryId, string messageStoreId) {
			MessageEntryId = messageEntryId;
			MessageStoreId = messageStoreId;
		}

		public UploadTaskInfo(string messageEntryId, string messageStoreId, int attachmentId) {
			MessageEntryId = messageEntryId;
			MessageStoreId = messageStoreId;
			AttachmentId = attachmentId;
		}

		public string MessageEntryId { get; private set; }
		public string MessageStoreId { get; private set; }
		public int AttachmentId { get; set; }
	}
}
