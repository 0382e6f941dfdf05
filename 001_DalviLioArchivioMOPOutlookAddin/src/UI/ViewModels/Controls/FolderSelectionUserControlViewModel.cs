/*
 * Wizard page where the user ticks Outlook folders. Mailboxes are shown sorted by display name.
 * The page keeps its own Subfolders list in step with each folder that is checked or unchecked,
 * through the mailboxes' OnIsCheckedChanged events. It can advance only while that list has at
 * least one entry, and the next page is a FirstArchivingSettingsUserControlViewModel sharing the
 * same UploadInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DalviLio.Archivio.MOP.Common;
using DalviLio.Archivio.MOP.Common.UI.Windows;
using DalviLio.Archivio.MOP.OutlookAddin.Helper.Legacy;
using DalviLio.Archivio.MOP.OutlookAddin.Model;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Base;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Data;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Tree;
using caltevia.Common.Core;
using caltevia.Common.WPF.MVVM.ViewModels.Base;

namespace DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Controls
{
    public class FolderSelectionUserControlViewModel : ViewModelBase, IWizardViewModelBase
    {
        private readonly UploadInfo _uploadInfo;

        private IWizardViewModelBase _nextViewModel;
        private ObservableCollection<OutlookFolderTreeViewModelBase> _mailboxes;
        private SubfolderViewModel _selectedSubfolder;
        /// <summary>
        /// Initialized here so that check events have a list to fill before any assignment to
        /// Subfolders.
        /// </summary>
        private ObservableCollection<SubfolderViewModel> _subfolders = new ObservableCollection<SubfolderViewModel>();

        public FolderSelectionUserControlViewModel(ObservableCollection<MailboxViewModel> mailboxes, UploadInfo uploadInfo)
        {
            this.IsLastPage = false;

            // A sorted copy for display; the handlers are attached to the same mailbox instances
            // that the copy holds.
            _mailboxes = new ObservableCollection<OutlookFolderTreeViewModelBase>(mailboxes.OrderBy(m => m.DisplayName));
            foreach (var mailbox in mailboxes)
                mailbox.OnIsCheckedChanged += OnIsCheckedChanged;

            _uploadInfo = uploadInfo;
        }

        /// <summary>
        /// Events without a subfolder are ignored. The Contains checks keep duplicates out when the
        /// same folder reports checked twice, and ignore an uncheck for a folder that was never
        /// added.
        /// </summary>
        private void OnIsCheckedChanged(object sender, OutlookFolderTreeViewModelBase.OnIsCheckedChangedEventArgs e)
        {
            if (e.SubfolderViewModel == null)
                return;
            
                if (e.IsChecked)
                {
                    if (!_subfolders.Contains(e.SubfolderViewModel))
                        _subfolders.Add(e.SubfolderViewModel);
                }
                else if (_subfolders.Contains(e.SubfolderViewModel))
                    _subfolders.Remove(e.SubfolderViewModel);
        }

        #region IWizardViewModelBase

        public bool IsLastPage { get; set; }

        public String ForwardButtonCaption
        {
            get { return UploadWizardWindowResources.Button_Caption_Next; }
        }

        #endregion

        /// <summary>
        /// Replacing this collection does not attach OnIsCheckedChanged to the new items; only the
        /// mailboxes given to the constructor feed Subfolders.
        /// </summary>
        public ObservableCollection<OutlookFolderTreeViewModelBase> Mailboxes
        {
            set
            {
                _mailboxes = value;
                base.OnPropertyChanged("Mailboxes");
            }
            get { return _mailboxes; }
        }

        public ObservableCollection<SubfolderViewModel> Subfolders
        {
            get { return _subfolders; }
            set
            {
                _subfolders = value;
                base.OnPropertyChanged("Subfolders");
            }
        }

        public SubfolderViewModel SelectedSubfolder
        {
            set
            {
                _selectedSubfolder = value;
                base.OnPropertyChanged("SelectedSubfolder");
            }
            get { return _selectedSubfolder; }
        }
        #region Methods

        /// <summary>
        /// Counts only the current _subfolders list, so assigning Subfolders from outside also
        /// changes the result.
        /// </summary>
        public bool CanMoveNext(bool showMessage = false)
        {
            var canNext = this._subfolders.Any();

            if (!canNext && showMessage)
            {
                MessageBoxHelper.ShowWarning(Stringresources.WarningMessage_NoFolderSelected);
            }
            return canNext;
        }

        /// <summary>
        /// Later calls return the same instance, which shares _uploadInfo with this page.
        /// </summary>
        public IWizardViewModelBase CreateNextViewModel()
        {
            // show file and mail configuration Window...
            if (_nextViewModel == null)
                _nextViewModel = new FirstArchivingSettingsUserControlViewModel(_uploadInfo);
            return _nextViewModel;
        }

        #endregion // Methods
    }
}
