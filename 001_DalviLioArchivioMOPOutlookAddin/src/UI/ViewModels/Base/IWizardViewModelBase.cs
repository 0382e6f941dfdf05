using System;

namespace DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Base
{
    /// <summary>
    /// A page of the upload wizard. Each page makes the page after it; the last one makes none.
    /// </summary>
    public interface IWizardViewModelBase
    {
        bool IsLastPage { get; }

        String ForwardButtonCaption { get; }

        /// <summary>
        /// With showMessage, a page that cannot move on tells the user what is missing.
        /// </summary>
        bool CanMoveNext(bool showMessage = false);

        IWizardViewModelBase CreateNextViewModel();
    }
}
