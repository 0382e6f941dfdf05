using System.Collections.ObjectModel;
using System.Linq;
using DalviLio.Archivio.MOP.OutlookAddin.Model;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Controls;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Data;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Tree;
using DalviLioArchivio.Tests.Support;
using Redemption;
using Xunit;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace DalviLioArchivio.Tests.UI
{
    public class FolderSelectionUserControlViewModelTests
    {
        [Fact]
        public void CheckedSubfoldersAreCollectedOnceAndUncheckedOnesLeave()
        {
            string profile = StandInProfile.Create();
            // The folder is added through a Redemption session before Outlook opens the profile,
            // so the tree built next already contains it.
            RDOFolder projectsFolder = StandInProfile.Logon(profile).GetDefaultFolder(rdoDefaultFolders.olFolderInbox).Folders.Add("Projects");
            // Outlook collections are 1-based, so Stores[1] is the profile's first store.
            var mailbox = new MailboxViewModel(new Application(profile).Session.Stores[1]);
            var viewModel = new FolderSelectionUserControlViewModel(new ObservableCollection<MailboxViewModel> { mailbox }, new UploadInfo());
            var inbox = (SubfolderViewModel)mailbox.Children.Single(c => c.DisplayName == "Inbox");
            var projects = (SubfolderViewModel)inbox.Children.Single();
            // Matching EntryIDs ties the tree node to the folder created through Redemption.
            Assert.Equal(projectsFolder.EntryID, projects.EntryID);

            // The mailbox itself is no folder to upload.
            mailbox.IsChecked = true;
            Assert.False(viewModel.CanMoveNext());

            projects.IsChecked = true;
            // Checking the same node twice must still list it once; the list keeps check order,
            // Projects before Inbox.
            projects.IsChecked = true;
            inbox.IsChecked = true;
            Assert.Equal(new[] { projects, inbox }, viewModel.Subfolders);
            Assert.True(viewModel.CanMoveNext());

            // Unchecking removes only that folder and leaves Inbox in place.
            projects.IsChecked = false;
            Assert.Equal(new[] { inbox }, viewModel.Subfolders);
        }
    }
}
