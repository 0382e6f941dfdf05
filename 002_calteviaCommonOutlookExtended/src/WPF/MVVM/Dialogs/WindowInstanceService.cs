/*
 * Opens modeless windows bound to view models through one process-wide instance, and keeps the
 * open ones in a list per window type definition. ShowWindow creates and binds the window, records
 * it, and removes it again on Closed. GetWindowInstances returns a copy of that list, or an empty
 * one for an unknown definition. BindToViewModel turns the view model's CloseRequested into Close
 * and lets MayClose cancel any close.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using caltevia.Common.WPF.MVVM.ViewModels.Base;

namespace caltevia.Common.WPF.MVVM.Dialogs
{
    /// <summary>
    /// Opens modeless windows and keeps the open ones per window type definition.
    /// </summary>
    public class WindowInstanceService
    {
        #region Fields

        private static readonly WindowInstanceService _current = new WindowInstanceService();

        /// <summary>
        /// WindowTypeDefinition does not override Equals, so keys compare by reference and two
        /// equal-looking definitions keep separate lists.
        /// </summary>
        private readonly Dictionary<object, List<WindowInstance>> _instances = new Dictionary<object, List<WindowInstance>>();

        #endregion

        #region Properties

        public static WindowInstanceService Current
        {
            get { return _current; }
        }

        #endregion

        #region Methods

        public void ShowWindow<TWindow>(WindowTypeDefinition<TWindow> definition, Func<DialogViewModelBase> viewModelFactory)
            where TWindow : Window, new()
        {
            var window = new TWindow();
            BindToViewModel(window, viewModelFactory(), definition.ParentWindow);

            var instance = new WindowInstance(window);
            List<WindowInstance> instances;
            // The list is made on first use and is captured by the Closed handler below, which
            // removes this instance from it.
            if (!_instances.TryGetValue(definition, out instances))
                _instances[definition] = instances = new List<WindowInstance>();
            instances.Add(instance);
            window.Closed += (s, e) => instances.Remove(instance);

            window.Show();
        }

        /// <summary>
        /// A copy, so callers may close windows while going through it.
        /// </summary>
        public IList<WindowInstance> GetWindowInstances<TWindow>(WindowTypeDefinition<TWindow> definition)
            where TWindow : Window, new()
        {
            List<WindowInstance> instances;
            return _instances.TryGetValue(definition, out instances) ? instances.ToList() : new List<WindowInstance>();
        }

        /// <summary>
        /// The window shows the view model, closes when it asks and, however it is closed, asks
        /// its OnRequestClose first.
        /// </summary>
        internal static void BindToViewModel(Window window, DialogViewModelBase viewModel, ParentWindowDefinition parentWindow)
        {
            if (parentWindow == ParentWindowDefinition.ProcessMainWindow)
                new WindowInteropHelper(window).Owner = Process.GetCurrentProcess().MainWindowHandle;

            window.DataContext = viewModel;
            EventHandler closeRequested = (s, e) => window.Close();
            viewModel.CloseRequested += closeRequested;
            window.Closing += (s, e) => e.Cancel = !viewModel.MayClose();
            // Unsubscribing on Closed drops the view model's reference to the closed window.
            window.Closed += (s, e) => viewModel.CloseRequested -= closeRequested;
        }

        #endregion
    }
}
