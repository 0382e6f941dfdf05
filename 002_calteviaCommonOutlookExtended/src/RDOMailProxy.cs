/*
 * Keeps a message's entry ID and the store ID of its parent folder, so the message can be looked
 * up again later from an RDO session.
 */
using System.Runtime.InteropServices;

using Redemption;

using caltevia.Common.Core;

namespace caltevia.Common.Outlook.Extended
{
    /// <summary>
    /// Represents thread-safe method of retrieving the RDOMail without storing one
    /// And with keeping 'online' operation mode
    /// </summary>
    public class RDOMailProxy : RDOEntryIDItemProxyBase<RDOMail>
    {
        public RDOMailProxy(string entryID, string storeID) : base(entryID, storeID) { }

        public static RDOMailProxy Create(RDOMail item)
        {
            object parent = null;
            try
            {
                // The store ID comes from the parent. If the parent is not an RDOFolder, Create
                // returns null instead of a proxy.
                parent = item.Parent;
                var folder = parent as RDOFolder;
                if (folder != null)
                {
                    return new RDOMailProxy(item.EntryID, folder.StoreID);
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                // The parent is released on every path once the IDs are read, but only if it is a
                // COM object.
                if (parent != null && Marshal.IsComObject(parent))
                {
                    Marshal.ReleaseComObject(parent);
                }
            }
        }

        protected override object GetItemInternal(RDOSession session)
        {
            return session.GetMessageFromID(this.EntryID, this.StoreID);
        }
    }
}
