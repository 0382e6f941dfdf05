namespace DalviLio.Archivio.MOP.OutlookAddin.Helper
{
    /// <summary>
    /// Names a folder, mail or attachment by its IDs, so that it can be stored with the upload
    /// session and opened again later.
    /// </summary>
    public class MapiItemProxy
    {
        public MapiItemType Type { get; set; }

        public string EntryID { get; set; }

        public string StoreID { get; set; }

        /// <summary>
        /// The 1-based position in the mail's attachments; used only for MapiItemType.Attachment.
        /// </summary>
        public int AttachmentNumber { get; set; }
    }
}
