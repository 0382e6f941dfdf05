/*
 * Finds a message in an Exchange store by its folder and message source keys and returns it opened
 * in online mode.
 */
using System;
using caltevia.Common.Core;
using Redemption;

namespace caltevia.Common.Outlook.Extended.Extensions
{
    public static class RdoStoreExtensions
    {
        public static RDOMail GetMessageFromSourceKeyInOnlineMode
            (this RDOStore store, string sourceKey, string folderSourceKey)
        {
            using (var disposables = new COMHelper())
            {
                RDOMail message = null;
                // Only primary mailbox, delegate mailbox and public folder stores pass this check.
                // Any other store kind throws ArgumentException before any lookup.
                if (store.StoreKind != TxStoreKind.skPrimaryExchangeMailbox
                    && store.StoreKind != TxStoreKind.skDelegateExchangeMailbox
                    && store.StoreKind != TxStoreKind.skPublicFolders)
                    throw new ArgumentException("Store is not an exchange store.", "store");
                var mailbox = store as RDOExchangeMailboxStore;
                if (mailbox != null)
                {
                    // The folder source key comes first, then the message key. If the store casts
                    // to neither Redemption type, message stays null and null is returned.
                    message = mailbox.GetMessageFromSourceKey(folderSourceKey, sourceKey);
                }
                var publicStore = store as RDOExchangePublicFoldersStore;
                if (publicStore != null)
                {
                    message = publicStore.GetMessageFromSourceKey(folderSourceKey, sourceKey);
                }

                if (message != null && !message.IsInOnlineMode())
                {
                    // The cached copy is released when the method returns, and the copy reopened
                    // through the message's own session takes its place.
                    disposables.Add(message);
                    message = message.ReopenInOnlineMode();
                }
                return message;
            }
        }
    }
}
