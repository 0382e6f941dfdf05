using System;

namespace DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Tree
{
    /// <summary>
    /// An Outlook folder, kept by its IDs only, so no COM object outlives the tree's creation.
    /// </summary>
    public class SubfolderViewModel : OutlookFolderTreeViewModelBase
    {
        public SubfolderViewModel(String displayName, String entryID, String storeID, OutlookFolderTreeViewModelBase mailbox)
            : base(displayName, mailbox)
        {
            EntryID = entryID;
            StoreID = storeID;
        }

        public String EntryID { get; private set; }

        public String StoreID { get; private set; }
    }
}
