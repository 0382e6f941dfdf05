// Stands in for Redemption's folder synchroniser: its SyncData is a snapshot of the folder's source and change keys.
namespace Redemption
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public enum rdoSyncItemKind
    {
        olSyncAddChange,
        olSyncDelete,
        olSyncDontCare
    }

    public class RDOFolderSynchronizer
    {
        private readonly RDOFolder _folder;

        internal RDOFolderSynchronizer(RDOFolder folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// The folder's messages added, changed or deleted since the snapshot given; with none,
        /// every message is new.
        /// </summary>
        public RDOSyncMessagesCollection SyncItems(string syncData)
        {
            // The sync data here is readable text, pairs of hex source key and change key joined
            // by '=' and ';', which this stub parses itself; in Redemption it is an opaque state
            // blob from Exchange that only the synchroniser reads.
            Dictionary<string, string> previous = String.IsNullOrEmpty(syncData) ? new Dictionary<string, string>()
                : syncData.Split(';').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);
            var current = new Dictionary<string, string>();
            var items = new List<RDOSyncMessageItem>();
            foreach (RDOMail mail in _folder.Messages(false))
            {
                string sourceKey = MAPIUtils.Hex(mail.Raw(_MAPIProp.SourceKey));
                string changeKey = MAPIUtils.Hex(mail.Raw(_MAPIProp.ChangeKey));
                current[sourceKey] = changeKey;
                string previousChangeKey;
                bool known = previous.TryGetValue(sourceKey, out previousChangeKey);
                if (previousChangeKey != changeKey)
                    items.Add(new RDOSyncMessageItem(rdoSyncItemKind.olSyncAddChange, sourceKey, changeKey, mail.EntryID, mail.LastModificationTime, !known));
            }
            items.AddRange(previous.Keys.Where(k => !current.ContainsKey(k)).Select(k =>
                new RDOSyncMessageItem(rdoSyncItemKind.olSyncDelete, k, null, null, default(DateTime), false)));
            return new RDOSyncMessagesCollection(items, String.Join(";", current.Select(p => p.Key + "=" + p.Value)));
        }
    }

    /// <summary>
    /// Counted from 1.
    /// </summary>
    public class RDOSyncMessagesCollection
    {
        private readonly List<RDOSyncMessageItem> _items;

        internal RDOSyncMessagesCollection(List<RDOSyncMessageItem> items, string syncData)
        {
            _items = items;
            SyncData = syncData;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public RDOSyncMessageItem this[int index]
        {
            get { return _items[index - 1]; }
        }

        public string SyncData { get; private set; }
    }

    public class RDOSyncMessageItem
    {
        internal RDOSyncMessageItem(rdoSyncItemKind kind, string sourceKey, string changeKey, string entryID,
            DateTime lastModificationTime, bool isNewMessage)
        {
            Kind = kind;
            SourceKey = sourceKey;
            ChangeKey = changeKey;
            EntryID = entryID;
            LastModificationTime = lastModificationTime;
            IsNewMessage = isNewMessage;
        }

        public rdoSyncItemKind Kind { get; private set; }

        public string SourceKey { get; private set; }

        public string ChangeKey { get; private set; }

        public string EntryID { get; private set; }

        public DateTime LastModificationTime { get; private set; }

        public bool IsNewMessage { get; private set; }
    }
}
