/*
 * Prepares one attachment for upload and hands it to the upload window. The constructor keeps the
 * attachment proxy and seeds DefaultSearchParameter with the attachment name. OnAccept copies that
 * text and a one-item list into the base class's shared _uploadInfo. It then opens UploadWindow
 * with a view model flagged as an attachment upload.
 */
using System;
using System.Collections.Generic;
using DalviLio.Archivio.MOP.OutlookAddin.Helper;
using DalviLio.Archivio.MOP.OutlookAddin.Model;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Base;
using DalviLio.Archivio.MOP.OutlookAddin.UI.Views.Windows;
using caltevia.Common.Core;
using caltevia.Common.WPF.MVVM.Dialogs;
using NLog;
using System.IO;
using DalviLio.Archivio.MOP.Common.UI.Windows;

namespace DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Windows
{
    /// <summary>
    /// Single-attachment variant. The base call's third argument is true for the extension ".pdf"
    /// in any case, as the upload engine compares it.
    /// </summary>
    public class SingleAttachmentUploadWindowViewModel : SingleUploadWindowViewModelBase
    {
        #region Fields
        /// <summary>
        /// Held from construction until OnAccept, where it becomes the only item to upload.
        /// </summary>
        private MapiItemProxy _attachment;
        #endregion
        #region Constructor

        /// <summary>
        /// </summary>
        /// <param name="attachment">some kind of a (rdo)object containing attachment metadata</param>
        /// <param name="currentProfileName">profile of the current outlook user session</param>
        public SingleAttachmentUploadWindowViewModel(MapiItemProxy attachment, string currentProfileName, string attachmentName) :
            base(currentProfileName, true, String.Equals(Path.GetExtension(attachmentName), ".pdf", StringComparison.OrdinalIgnoreCase))
        {
            _attachment = attachment;
            // OnAccept reads this property again, so any edit made to it before accepting is the
            // text that gets used.
            DefaultSearchParameter = attachmentName;
            
        }
        #endregion

        #region Private methods

        protected override bool OnAccept()
        {
            try
            {
                _uploadInfo.DefaultSearchTerms = DefaultSearchParameter;
                // A fresh list replaces any earlier one, so accepting twice still uploads only
                // this attachment.
                _uploadInfo.ItemsToUpload = new List<MapiItemProxy>();
                _uploadInfo.ItemsToUpload.Add(_attachment);

                // The flags false and true select the attachment success message in
                // UploadWindowViewModel, whose constructor starts the upload at once.
                WindowInstanceService.Current.ShowWindow<UploadWindow>(WindowTypeDefinitions.UploadWindowDefinition,
                () => new UploadWindowViewModel(_uploadInfo,false,true));

                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged and shown to the user, and then false is returned.
                _logger.ErrorException("An unexpected error occured on uploading the e-mail!", ex);
                MessageBoxHelper.ShowError(SingleUploadWindowResources.ErrorMessage_ErrorOnUploadMail);
            }

            return false;
        }
        #endregion
    }
}
