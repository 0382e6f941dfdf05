using System.Windows;
using caltevia.Common.WPF.MVVM.ViewModels.Base;

namespace caltevia.Common.WPF.MVVM.Dialogs
{
    public static class ModalDialogService
    {
        /// <summary>
        /// Shows the window modally over the process's main window; returns when it is closed.
        /// </summary>
        public static void ShowDialog<TWindow>(DialogViewModelBase viewModel) where TWindow : Window, new()
        {
            var window = new TWindow();
            WindowInstanceService.BindToViewModel(window, viewModel, ParentWindowDefinition.ProcessMainWindow);
            window.ShowDialog();
        }
    }
}
