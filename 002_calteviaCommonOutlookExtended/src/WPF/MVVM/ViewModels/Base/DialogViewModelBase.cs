using System;
using System.Windows.Input;
using caltevia.Common.WPF.MVVM.MVVMFoundation;

namespace caltevia.Common.WPF.MVVM.ViewModels.Base
{
    /// <summary>
    /// A view model shown in a window. It holds no window: it raises CloseRequested, which the
    /// dialog services turn into closing its window, so it can be made without WPF.
    /// </summary>
    public abstract class DialogViewModelBase : ViewModelBase
    {
        #region Fields

        private ICommand _acceptCommand;
        private ICommand _cancelCommand;

        #endregion

        #region Commands and Events

        public ICommand AcceptCommand
        {
            get { return _acceptCommand ?? (_acceptCommand = new RelayCommand(o => ExecuteAccept(), null)); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(o => ExecuteCancel(), null)); }
        }

        /// <summary>
        /// The window's Closing still asks OnRequestClose, so the window may stay open.
        /// </summary>
        public event EventHandler CloseRequested;

        #endregion

        #region Methods

        protected void ExecuteAccept()
        {
            if (OnAccept())
                RequestClose();
        }

        protected void ExecuteCancel()
        {
            if (OnCancel())
                RequestClose();
        }

        private void RequestClose()
        {
            var handler = CloseRequested;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called by the dialog services for every close of the window.
        /// </summary>
        internal bool MayClose()
        {
            return OnRequestClose();
        }

        protected virtual bool OnAccept()
        {
            return true;
        }

        protected virtual bool OnCancel()
        {
            return true;
        }

        protected virtual bool OnRequestClose()
        {
            return true;
        }

        #endregion
    }
}
