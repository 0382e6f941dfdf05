/*
 * Runs a multi-page upload wizard that starts on a folder selection page. Each page creates its
 * successor through CreateNextViewModel, and pages left by Next are kept on a stack so Back shows
 * those same instances again. The UploadInfo created here carries the profile name and goes to the
 * first page. On accepting, it gets the selected subfolders and is then handed to a new upload
 * window. Next on the last page calls ExecuteAccept, and a true result from OnAccept closes the
 * wizard.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DalviLio.Archivio.MOP.Common.UI.Windows;
using DalviLio.Archivio.MOP.OutlookAddin.Helper;
using DalviLio.Archivio.MOP.OutlookAddin.Model;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Base;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Controls;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Data;
using DalviLio.Archivio.MOP.OutlookAddin.UI.Views.Windows;
using caltevia.Common.Core;
using caltevia.Common.WPF.MVVM.Dialogs;
using caltevia.Common.WPF.MVVM.MVVMFoundation;
using caltevia.Common.WPF.MVVM.ViewModels.Base;
using NLog;

namespace DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Windows
{
    /// <summary>
    /// The multi-upload wizard: folder selection, then the pages each page makes. Start on the
    /// last page opens the upload window for the checked folders and closes the wizard.
    /// </summary>
    public class UploadWizardWindowViewModel : DialogViewModelBase
    {
        #region Fields

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// One per wizard; OnAccept fills its ItemsToUpload just before the upload window takes it.
        /// </summary>
        private readonly UploadInfo _uploadInfo;
        private readonly FolderSelectionUserControlViewModel _folderSelectionViewModel;
        // The pages before the current one, so Back returns to them with their values.
        private readonly Stack<IWizardViewModelBase> _previousPages = new Stack<IWizardViewModelBase>();
        private IWizardViewModelBase _currentPage;
        private ICommand _backCommand;
        private ICommand _nextCommand;

        #endregion

        #region Constructor

        public UploadWizardWindowViewModel(ObservableCollection<MailboxViewModel> mailboxes, string profileName)
        {
            _uploadInfo = new UploadInfo
            {
                CurrentProfileName = profileName
            };
            _folderSelectionViewModel = new FolderSelectionUserControlViewModel(mailboxes, _uploadInfo);
            CurrentPage = _folderSelectionViewModel;
        }

        #endregion

        #region Properties and Commands

        public IWizardViewModelBase CurrentPage
        {
            get { return _currentPage; }
            private set
            {
                _currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }

        public ICommand BackCommand
        {
            // Pop returns the page that ExecuteNext pushed; on the first page the stack is empty,
            // so the command is disabled.
            get { return _backCommand ?? (_backCommand = new RelayCommand(o => CurrentPage = _previousPages.Pop(), o => _previousPages.Count > 0)); }
        }

        /// <summary>
        /// Next, or Start on the last page; either needs the page's CanMoveNext.
        /// </summary>
        public ICommand NextCommand
        {
            // No canExecute, so the button stays enabled; ExecuteNext asks the page itself and
            // does nothing when the page declines.
            get { return _nextCommand ?? (_nextCommand = new RelayCommand(o => ExecuteNext(), null)); }
        }

        #endregion

        #region Methods

        private void ExecuteNext()
        {
            if (!CurrentPage.CanMoveNext(true))
                return;

            // The last page accepts rather than advancing, and pushes nothing on the stack.
            if (CurrentPage.IsLastPage)
            {
                ExecuteAccept();
                return;
            }

            // Pushed before CurrentPage is replaced; in the other order the new page would be
            // pushed instead.
            _previousPages.Push(CurrentPage);
            CurrentPage = CurrentPage.CreateNextViewModel();
        }

        protected override bool OnAccept()
        {
            try
            {
                // ToList takes the subfolders as they are now, each as a folder proxy by entry and
                // store ID.
                _uploadInfo.ItemsToUpload = _folderSelectionViewModel.Subfolders
                    .Select(s => new MapiItemProxy { Type = MapiItemType.Folder, EntryID = s.EntryID, StoreID = s.StoreID })
                    .ToList();

                // The upload window is modeless, so this call returns once the window is shown.
                WindowInstanceService.Current.ShowWindow<UploadWindow>(WindowTypeDefinitions.UploadWindowDefinition,
                    () => new UploadWindowViewModel(_uploadInfo));

                return true;
            }
            catch (Exception ex)
            {
                // The wizard stays open, so the user may try again.
                _logger.ErrorException("An unexpected error occured on starting the upload!", ex);
                MessageBoxHelper.ShowError(UploadWizardWindowResources.ErrorMessage_ErrorOnStartUpload);
            }

            return false;
        }

        #endregion
    }
}
