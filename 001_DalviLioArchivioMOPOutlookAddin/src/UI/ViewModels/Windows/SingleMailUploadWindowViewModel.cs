/*
 * Prepares one mail for upload and opens the upload window for it. The constructor keeps the mail
 * proxy and builds the default search text from the RDOMail through MailUploadPreprocessor.
 * OnAccept writes that text and a one-item list into the base class's _uploadInfo. It then shows
 * UploadWindow with a view model flagged as a single upload.
 */
using System;
using System.Collections.Generic;
using DalviLio.Archivio.MOP.Common.UI.Windows;
using DalviLio.Archivio.MOP.OutlookAddin.Helper;
using DalviLio.Archivio.MOP.OutlookAddin.Model;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Base;
using DalviLio.Archivio.MOP.OutlookAddin.UI.Views.Windows;
using caltevia.Common.Core;
using caltevia.Common.WPF.MVVM.Dialogs;
using NLog;
using Redemption;

namespace DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Windows
{
    public class SingleMailUploadWindowViewModel : SingleUploadWindowViewModelBase
    {
        #region Fields
        /// <summary>
        /// Becomes the only item to upload when the dialog is accepted.
        /// </summary>
        private MapiItemProxy _mailItem;

        #endregion

        #region Constructor

        /// <summary>
        /// </summary>
        /// <param name="mailItem">some kind of a (rdo)object containing mail metadata</param>
        /// <param name="rdoMail">to get default mail data</param>
        /// <param name="currentProfileName">profile of the current outlook user session</param>
        public SingleMailUploadWindowViewModel(MapiItemProxy mailItem, RDOMail rdoMail, string currentProfileName) :
            base(currentProfileName,false,false)
        {
            _mailItem = mailItem;
            // rdoMail is used only here; the metadata string it yields seeds the search text.
            DefaultSearchParameter = MailUploadPreprocessor.ReadMailMetadata(rdoMail);
        }
        #endregion

        #region Private methods

        protected override bool OnAccept()
        {
            try
            {
                _uploadInfo.DefaultSearchTerms = DefaultSearchParameter;
                // Replaced on each accept, so the list holds only this mail.
                _uploadInfo.ItemsToUpload = new List<MapiItemProxy>();
                _uploadInfo.ItemsToUpload.Add(_mailItem);

                // isSingleUpload true selects the single-upload success message; the upload begins
                // when the view model is constructed.
                WindowInstanceService.Current.ShowWindow<UploadWindow>(WindowTypeDefinitions.UploadWindowDefinition,
                () => new UploadWindowViewModel(_uploadInfo, true));

                return true;
            }
            catch (Exception ex)
            {
                // Logged and reported to the user, then false.
                _logger.ErrorException("An unexpected error occured on uploading the e-mail!", ex);
                MessageBoxHelper.ShowError(SingleUploadWindowResources.ErrorMessage_ErrorOnUploadMail);
            }

            return false;
        }
        #endregion
    }
}
