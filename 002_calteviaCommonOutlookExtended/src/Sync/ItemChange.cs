/*
 * Records one changed item: its entry ID, source and change keys, last modification time and
 * change type, plus the source key of its folder and the ID of its store. GetItem turns the record
 * back into an RDOMail. It tries the entry ID first and falls back to the source keys, so the item
 * can still be found when the entry ID does not resolve.
 */
using System;
using caltevia.Common.Core;
using caltevia.Common.Outlook.Extended.Extensions;

namespace caltevia.Common.Outlook.Extended.Sync
{
    using Redemption;

    public class ItemChange
    {
        /// <summary>
        /// The parent folder source key and store ID have no public getters. GetItem uses them for
        /// the fallback lookup by source key.
        /// </summary>
        private readonly string _parentFolderSourceKey;
        private readonly string _parentStoreId;        
        
        private readonly string _entryId;
        private readonly string _sourceKey;
        private readonly string _changeKey;
        private readonly DateTime _lastModificationTime;
        private readonly ChangeType _changeType;

        public string EntryId { get { return this._entryId; } }

        public string SourceKey { get { return this._sourceKey; } }

        public string ChangeKey { get { return this._changeKey; } }
        
        public DateTime LastModificationTime { get { return this._lastModificationTime; } }

        public ChangeType ChangeType { get { return this._changeType; } }

        internal ItemChange(
            string parentFolderSourceKey, string parentStoreId, 
            string sourceKey, string changeKey, string entryId,
            DateTime lastModificationTime, ChangeType changeType)
        {
            this._parentFolderSourceKey = parentFolderSourceKey;
            this._parentStoreId = parentStoreId;
            this._sourceKey = sourceKey;
            this._changeType = changeType;

            this._entryId = entryId;
            this._lastModificationTime = lastModificationTime;
            this._changeKey = changeKey;
        }

        public RDOMail GetItem(RDOSession session)
        {
            using (var disposables = new COMHelper())
            {
                try
                {
                    // The first attempt opens the message by entry ID and store ID with NoCache
                    // combined with BestAccess, the same flags the online-mode helpers use.
                    return session.GetMessageFromID(this._entryId, this._parentStoreId, MapiFlags.NoCache | MapiFlags.BestAccess);
                }
                catch (Exception)
                {
                    RDOMail mailItem = null;

                    // Any exception from the entry-ID lookup leads here. If the store is not an
                    // RDOExchangeStore, this cast throws, and that exception is not caught.
                    var store = (RDOExchangeStore)(session.GetStoreFromID(this._parentStoreId));
                    disposables.Add(store);
                    var mailbox = store as RDOExchangeMailboxStore;
                    if (mailbox != null)
                    {
                        // This works like RdoStoreExtensions.GetMessageFromSourceKeyInOnlineMode
                        // but without its store-kind check. Null is returned when neither store
                        // type matches.
                        mailItem = mailbox.GetMessageFromSourceKey(this._parentFolderSourceKey, this._sourceKey);
                    }
                    var publicStore = store as RDOExchangePublicFoldersStore;
                    if (publicStore != null)
                    {
                        mailItem = publicStore.GetMessageFromSourceKey(this._parentFolderSourceKey, this._sourceKey);
                    }
                    if (mailItem != null && !mailItem.IsInOnlineMode())
                    {
                        disposables.Add(mailItem);
                        mailItem = mailItem.ReopenInOnlineMode();
                    }
                    return mailItem;
                }
            }
        }
    }
}
