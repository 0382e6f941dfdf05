using Redemption;

namespace caltevia.Common.Outlook.Extended
{
    /// <summary>
    /// Represents thread-safe method of retrieving the RDOFolders without storing one
    /// And with keeping 'online' operation mode
    /// </summary>
	public class RDOFolderProxy : RDOEntryIDItemProxyBase<RDOFolder>
    {
        public RDOFolderProxy(string entryID, string storeID)
            : base(entryID, storeID) { }

        /// <summary>
        /// Copies only the IDs; the folder stays owned by the caller. A null folder throws here.
        /// </summary>
        public RDOFolderProxy(RDOFolder folder)
            : base(folder.EntryID, folder.StoreID) { }

		public static RDOFolderProxy Create(RDOFolder folder)
		{
			return new RDOFolderProxy(folder);
		}

        protected override object GetItemInternal(RDOSession session)
        {
            return session.GetFolderFromID(this.EntryID, this.StoreID);
        }
    }
}
