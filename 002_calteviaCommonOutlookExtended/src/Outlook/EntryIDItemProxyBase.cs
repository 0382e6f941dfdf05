namespace caltevia.Common.Outlook
{
    /// <summary>
    /// Keeps an item's entry and store IDs instead of the item, so it can be opened again in any
    /// session and on any thread.
    /// </summary>
    public abstract class EntryIDItemProxyBase<TItem, TSession>
    {
        protected EntryIDItemProxyBase(string entryID, string storeID)
        {
            EntryID = entryID;
            StoreID = storeID;
        }

        public string EntryID { get; private set; }

        public string StoreID { get; private set; }

        protected abstract object GetItemInternal(TSession session);

        public TItem GetItem(TSession session)
        {
            return (TItem)GetItemInternal(session);
        }
    }
}
