// Stands in for Redemption's message stores: every store of a profile is an Exchange mailbox store.
namespace Redemption
{
    using System;
    using System.Linq;

    public enum TxStoreKind
    {
        skPrimaryExchangeMailbox,
        skDelegateExchangeMailbox,
        skPublicFolders
    }

    public class RDOStore
    {
        internal RDOStore(RDOSession session, string name)
        {
            Session = session;
            Name = name;
        }

        internal RDOSession Session { get; private set; }

        internal string Name { get; private set; }

        internal string StoreID
        {
            get { return MAPIUtils.Encode(Name); }
        }

        internal RDOFolder RootFolder
        {
            get { return Session.OpenFolder(Name, false); }
        }

        public TxStoreKind StoreKind
        {
            get { return TxStoreKind.skPrimaryExchangeMailbox; }
        }
    }

    public class RDOExchangeStore : RDOStore
    {
        internal RDOExchangeStore(RDOSession session, string name) : base(session, name) { }

        /// <summary>
        /// Looks among the folder's items and hidden items; null when none has the source key.
        /// The message comes back cached, as a lookup in the local store gives it.
        /// </summary>
        public RDOMail GetMessageFromSourceKey(string folderSourceKey, string sourceKey)
        {
            RDOFolder folder = Session.OpenFolder(MAPIUtils.Decode(folderSourceKey), false);
            return folder.Messages(false).Concat(folder.Messages(true)).FirstOrDefault(m =>
                String.Equals(MAPIUtils.Hex(m.Raw(_MAPIProp.SourceKey)), sourceKey, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class RDOExchangeMailboxStore : RDOExchangeStore
    {
        internal RDOExchangeMailboxStore(RDOSession session, string name) : base(session, name) { }
    }

    public class RDOExchangePublicFoldersStore : RDOExchangeStore
    {
        internal RDOExchangePublicFoldersStore(RDOSession session, string name) : base(session, name) { }
    }
}
