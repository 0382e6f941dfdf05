namespace DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Data
{
    using caltevia.Common.Core;
    using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Tree;
    // Inside the namespace, so Outlook's MAPIFolder wins over the Redemption loader's global one.
    using Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// A mailbox (message store) with its whole folder tree, read when it is made; the store and
    /// every folder opened here are released right away.
    /// </summary>
    public class MailboxViewModel : OutlookFolderTreeViewModelBase
    {
        public MailboxViewModel(Store store)
            : base(store.DisplayName, null)
        {
            using (COMHelper comHelper = new COMHelper())
            {
                MAPIFolder rootFolder = store.GetRootFolder();
                comHelper.Add(rootFolder);
                AddSubfolders(this, rootFolder);
            }
        }

        private void AddSubfolders(OutlookFolderTreeViewModelBase parent, MAPIFolder folder)
        {
            using (COMHelper comHelper = new COMHelper())
            {
                Folders folders = folder.Folders;
                comHelper.Add(folders);

                // Outlook collections are 1-based.
                for (int i = 1; i <= folders.Count; i++)
                {
                    MAPIFolder subfolder = folders[i];
                    comHelper.Add(subfolder);

                    var subfolderViewModel = new SubfolderViewModel(subfolder.Name, subfolder.EntryID, subfolder.StoreID, this);
                    parent.Children.Add(subfolderViewModel);
                    AddSubfolders(subfolderViewModel, subfolder);
                }
            }
        }
    }
}
