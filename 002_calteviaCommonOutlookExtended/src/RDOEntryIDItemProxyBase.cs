/*
 * Fixes the session type of the entry-ID proxy base to RDOSession, so derived proxies resolve
 * items through Redemption.
 */
using Redemption;

using caltevia.Common.Outlook.Extended.Extensions;

namespace caltevia.Common.Outlook.Extended
{
    public abstract class RDOEntryIDItemProxyBase<TItem> : EntryIDItemProxyBase<TItem, RDOSession>
    {
        protected RDOEntryIDItemProxyBase(string entryID, string storeID) : base(entryID, storeID) { }
    }
}
