/*
 * Base view model for single-upload dialogs. It builds one UploadInfo that carries the current
 * profile name and hands that same instance to both settings view models, so values set on either
 * page land in one shared object. The attachment settings page is created with search terms
 * optional, and the attachment flags are passed through to it.
 */
using System;
using DalviLio.Archivio.MOP.OutlookAddin.Model;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Controls;
using caltevia.Common.WPF.MVVM.ViewModels.Base;
using NLog;

namespace DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Base
{
    public abstract class SingleUploadWindowViewModelBase : DialogViewModelBase
    {
        protected static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Protected so that derived dialogs can reach the settings gathered by both child view
        /// models.
        /// </summary>
        protected readonly UploadInfo _uploadInfo;
        private FirstArchivingSettingsUserControlViewModel _settingsViewModel;
        private SecondArchivingSettingsUserControlViewModel _attachmentSettingsViewModel;
        private string _defaultSearchParameter;

        protected SingleUploadWindowViewModelBase(String currentProfileName, bool isAttachmentUpload, bool isAttachmentPdf = false)
        {
            _uploadInfo = new UploadInfo
            {
                CurrentProfileName = currentProfileName
            };

            this.SettingsViewModel = new FirstArchivingSettingsUserControlViewModel(_uploadInfo);
            // The true argument makes search terms optional, so this page's CanMoveNext passes
            // even when no terms are entered.
            this.AttachmentSettingsViewModel = new SecondArchivingSettingsUserControlViewModel(_uploadInfo, true, isAttachmentUpload, isAttachmentPdf);
        }

        public FirstArchivingSettingsUserControlViewModel SettingsViewModel
        {
            get
            {
                return _settingsViewModel;
            }
            set
            {
                _settingsViewModel = value;
                base.OnPropertyChanged("SettingsViewModel");
            }
        }

        public SecondArchivingSettingsUserControlViewModel AttachmentSettingsViewModel
        {
            get
            {
                return _attachmentSettingsViewModel;
            }
            set
            {
                _attachmentSettingsViewModel = value;
                base.OnPropertyChanged("AttachmentSettingsViewModel");
            }
        }

        /// <summary>
        /// This only stores the value and raises change notification; nothing in this class reads
        /// it.
        /// </summary>
        public string DefaultSearchParameter
        {
            get { return _defaultSearchParameter; }
            set
            {
                _defaultSearchParameter = value;
                base.OnPropertyChanged("DefaultSearchParameter");
            }
        }
    }
}
