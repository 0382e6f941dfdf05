/*
 * Final wizard page for search terms and attachment options. Each option setter writes its value
 * into the shared UploadInfo and into Configurator, and the constructor seeds the options from
 * Configurator through those same setters. The first-page and all-pages search options exclude
 * each other, and IsSaveAsPdfSelected combines the two PDF-related options. The Word and Excel
 * version checks are computed at most once per instance. CanMoveNext requires search terms unless
 * the page was built with them optional, and there is no next page.
 */
using System;
using DalviLio.Archivio.MOP.Common;
using DalviLio.Archivio.MOP.Common.UI.Windows;
using DalviLio.Archivio.MOP.OutlookAddin.Helper;
using DalviLio.Archivio.MOP.OutlookAddin.Helper.Legacy;
using DalviLio.Archivio.MOP.OutlookAddin.Model;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Base;
using caltevia.Common.Core;
using caltevia.Common.WPF.MVVM.ViewModels.Base;

namespace DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Controls
{
    public class SecondArchivingSettingsUserControlViewModel : ViewModelBase, IWizardViewModelBase
    {
        #region Fields

        private readonly UploadInfo _uploadInfo;
        /// <summary>
        /// Set only by the constructor; when true, CanMoveNext accepts empty search terms.
        /// </summary>
        private readonly bool _areSearchTermsOptional;
        /// <summary>
        /// Null until the matching property is first read, then holds the cached result.
        /// </summary>
        private bool? _isValidWordVersionInstalled;
        private bool? _isValidExcelVersionInstalled;

        /// <summary>
        /// Unlike the options below, this is neither seeded from nor written to Configurator.
        /// </summary>
        private string searchTerms;

        private bool _archivePdfsSeperately;
        private bool _archiveWordFilesSeperatelyAsPdf;
        private bool _archiveExcelFilesSeperately;

        private bool _saveContentOfFirstPageAsSearchTerms;
        private bool _saveContentOfAllPagesAsSearchTerms;
        private bool _keepOriginalPdfFormat;


        #endregion // Fields

        #region Constructor

        public SecondArchivingSettingsUserControlViewModel(UploadInfo uploadInfo, bool areSearchTermsOptional = false, bool isAttachmentUpload = false, bool isAttachmentPdf = false)
        {
            this.IsLastPage = true;
            _uploadInfo = uploadInfo;

            _areSearchTermsOptional = areSearchTermsOptional;
            // Because the setters run here, constructing the page writes the stored values back to
            // Configurator and copies them into UploadInfo.
            this.ArchivePdfsSeperately = Configurator.SavePdfAttachmentsSeperately;
            this.ArchiveWordFilesSeperatelyAsPdf = Configurator.SaveWordAttachmentsSeperately;
            this.ArchiveExcelFilesSeperately = Configurator.SaveExcelAttachmentsSeperately;
            this.SaveContentOfFirstPageAsSearchTerms = Configurator.SaveFirstPageAsSearchTerms;
            // If both stored values are true, this assignment clears the first-page option through
            // the exclusion in the setters, so all-pages wins.
            this.SaveContentOfAllPagesAsSearchTerms = Configurator.SaveAllPagesAsSearchTerms;
            this.KeepOriginalPdfFormat = Configurator.KeepPdfFormat;
            // Flags for the view only; they are not copied into UploadInfo or Configurator.
            IsAttachmentUpload = isAttachmentUpload;
            IsAttachmentPdf = isAttachmentPdf;
        }

        #endregion // Constructor

        #region Properties and Commands

        #region Version detection

        public bool IsValidWordVersionInstalled
        {
            // Computed once and cached in the nullable field. A major version of 12 or higher
            // counts as valid.
            get { return _isValidWordVersionInstalled ?? (_isValidWordVersionInstalled = InstalledOfficeVersionHelper.GetInstalledOfficeVersion(OfficeApplication.Word) >= 12).Value; }
        }

        public bool IsValidExcelVersionInstalled
        {
            // Same per-instance caching and threshold of 12 as the Word check.
            get { return _isValidExcelVersionInstalled ?? (_isValidExcelVersionInstalled = InstalledOfficeVersionHelper.GetInstalledOfficeVersion(OfficeApplication.Excel) >= 12).Value; }
        }

        #endregion // Version detection

        #region IWizardViewModelBase

        public bool IsLastPage { get; set; }

        public String ForwardButtonCaption
        {
            // Shows the start caption, since this page is the last one.
            get { return UploadWizardWindowResources.Button_Caption_Start; }
        }

        #endregion

        #region SearchTerms

        public String SearchTerms
        {
            get { return searchTerms; }
            set
            {
                searchTerms = value;
                // Only UploadInfo receives the terms.
                _uploadInfo.SearchTerms = value;
                base.OnPropertyChanged("SearchTerms");
            }
        }

        #endregion // SearchTerms

        #region Seperate Files

        #region ArchivePdfsSeperately
        public bool ArchivePdfsSeperately
        {
            get { return _archivePdfsSeperately; }
            set
            {
                _archivePdfsSeperately = value;
                _uploadInfo.ArchivePdfsSeperately = value;
                Configurator.SavePdfAttachmentsSeperately = value;
                base.OnPropertyChanged("ArchivePdfsSeperately");
                // Raised too because IsSaveAsPdfSelected is derived from this value.
                base.OnPropertyChanged("IsSaveAsPdfSelected");
            }
        }
        #endregion

        #region ArchiveWordFilesSeperatelyAsPdf
        public bool ArchiveWordFilesSeperatelyAsPdf
        {
            get { return _archiveWordFilesSeperatelyAsPdf; }
            set
            {
                _archiveWordFilesSeperatelyAsPdf = value;
                _uploadInfo.ArchiveWordFilesSeperatelyAsPdf = value;
                Configurator.SaveWordAttachmentsSeperately = value;
                base.OnPropertyChanged("ArchiveWordFilesSeperatelyAsPdf");
                base.OnPropertyChanged("IsSaveAsPdfSelected");
            }
        }
        #endregion

        #region ArchiveExcelFilesSeperately
        public bool ArchiveExcelFilesSeperately
        {
            get { return _archiveExcelFilesSeperately; }
            set
            {
                // Not part of IsSaveAsPdfSelected, so only this property's notification is raised.
                _uploadInfo.ArchiveExcelFilesSeperately = value;
                Configurator.SaveExcelAttachmentsSeperately = value;
                _archiveExcelFilesSeperately = value;
                base.OnPropertyChanged("ArchiveExcelFilesSeperately");
            }
        }
        #endregion

        #endregion

        #region First or all Pages

        public bool SaveContentOfFirstPageAsSearchTerms
        {
            get { return _saveContentOfFirstPageAsSearchTerms; }
            set
            {
                _saveContentOfFirstPageAsSearchTerms = value;
                _uploadInfo.SaveContentOfFirstPageAsSearchTerms = value;
                Configurator.SaveFirstPageAsSearchTerms = value;
                base.OnPropertyChanged("SaveContentOfFirstPageAsSearchTerms");
                // Turning this on clears the all-pages option through its setter. That nested call
                // sees only this option set and does not call back. Turning it off leaves the
                // other option alone.
                if (_saveContentOfAllPagesAsSearchTerms && _saveContentOfFirstPageAsSearchTerms)
                    SaveContentOfAllPagesAsSearchTerms = false;
            }
        }

        public bool SaveContentOfAllPagesAsSearchTerms
        {
            get { return _saveContentOfAllPagesAsSearchTerms; }
            set
            {
                _saveContentOfAllPagesAsSearchTerms = value;
                _uploadInfo.SaveContentOfAllPagesAsSearchTerms = value;
                Configurator.SaveAllPagesAsSearchTerms = value;
                base.OnPropertyChanged("SaveContentOfAllPagesAsSearchTerms");
                // The mirror of the rule in SaveContentOfFirstPageAsSearchTerms: enabling all
                // pages clears the first-page option.
                if (_saveContentOfAllPagesAsSearchTerms && _saveContentOfFirstPageAsSearchTerms)
                    SaveContentOfFirstPageAsSearchTerms = false;
            }
        }

        #endregion

        #region KeepOriginalPdfFormat
        public bool KeepOriginalPdfFormat
        {
            get { return _keepOriginalPdfFormat; }
            set
            {
                _keepOriginalPdfFormat = value;
                _uploadInfo.KeepOriginalPdfFormat = value;
                Configurator.KeepPdfFormat = value;
                base.OnPropertyChanged("KeepOriginalPdfFormat");
            }
        }

        /// <summary>
        /// <c>True</c> if either <see cref="ArchivePdfsSeperately"/> or
        /// <see cref="ArchiveWordFilesSeperatelyAsPdf"/> is activated, <c>false</c> otherwise.
        /// </summary>
        public bool IsSaveAsPdfSelected
        {
            get
            {
                return ArchivePdfsSeperately || ArchiveWordFilesSeperatelyAsPdf;
            }
        }

        #endregion // KeepOriginalPdfFormat

        private bool _isAttachmentUpload;

        /// <summary>
        /// Set by the constructor from the flag passed in by SingleUploadWindowViewModelBase, and
        /// raised for the view.
        /// </summary>
        public bool IsAttachmentUpload
        {
            get { return _isAttachmentUpload; }
            set {
                _isAttachmentUpload = value;
                base.RaisePropertyChanged("IsAttachmentUpload");
            }
        }

        private bool _isAttachmentPdf;

        public bool IsAttachmentPdf
        {
            get { return _isAttachmentPdf; }
            set
            {
                _isAttachmentPdf = value;
                base.RaisePropertyChanged("IsAttachmentPdf");
            }
        }

        #endregion

        #region Methods
        public bool CanMoveNext(bool showMessage = false)
        {
            // For example, an optional page with blank terms passes, while a mandatory page with "
            // " fails because whitespace-only counts as empty.
            var canNext = _areSearchTermsOptional || !String.IsNullOrWhiteSpace(searchTerms);
            if (!canNext && showMessage)
            {
                MessageBoxHelper.ShowWarning(Stringresources.WarningMessage_MissingData);
            }
            return canNext;
        }

        public IWizardViewModelBase CreateNextViewModel()
        {
            // Null marks the end of the wizard; this page sets IsLastPage to true.
            return null;
        }
        #endregion
    }
}
