/*
 * Holds the definition used to open UploadWindow, which allows several upload windows at once,
 * each parented to the process main window.
 */
using DalviLio.Archivio.MOP.OutlookAddin.UI.Views.Windows;
using caltevia.Common.WPF.MVVM.Dialogs;

namespace DalviLio.Archivio.MOP.OutlookAddin.UI
{
    public static class WindowTypeDefinitions
    {
        #region Static members

        internal static WindowTypeDefinition<UploadWindow> UploadWindowDefinition =
            new WindowTypeDefinition<UploadWindow>(WindowInstanceMode.MultipleInstances, ParentWindowDefinition.ProcessMainWindow);

        #endregion
    }
}
