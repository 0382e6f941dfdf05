using System;
using System.Collections.ObjectModel;
using caltevia.Common.WPF.MVVM.ViewModels.Base;

namespace DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Tree
{
    /// <summary>
    /// A node of the folder tree with a check box. Every check in a mailbox's tree is reported
    /// through the mailbox's OnIsCheckedChanged, so a listener subscribes once per mailbox.
    /// </summary>
    public abstract class OutlookFolderTreeViewModelBase : ViewModelBase
    {
        #region OnIsCheckedChangedEventArgs

        public class OnIsCheckedChangedEventArgs : EventArgs
        {
            public OnIsCheckedChangedEventArgs(SubfolderViewModel subfolderViewModel, bool isChecked)
            {
                SubfolderViewModel = subfolderViewModel;
                IsChecked = isChecked;
            }

            /// <summary>
            /// The checked subfolder; null when the mailbox itself was checked.
            /// </summary>
            public SubfolderViewModel SubfolderViewModel { get; private set; }

            public bool IsChecked { get; private set; }
        }

        #endregion

        private readonly OutlookFolderTreeViewModelBase _mailbox;
        private bool _isChecked;

        public event EventHandler<OnIsCheckedChangedEventArgs> OnIsCheckedChanged;

        /// <param name="mailbox">The mailbox the node belongs to; null for the mailbox itself.</param>
        protected OutlookFolderTreeViewModelBase(String displayName, OutlookFolderTreeViewModelBase mailbox)
        {
            DisplayName = displayName;
            _mailbox = mailbox ?? this;
            Children = new ObservableCollection<OutlookFolderTreeViewModelBase>();
        }

        public String DisplayName { get; private set; }

        public ObservableCollection<OutlookFolderTreeViewModelBase> Children { get; private set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                base.OnPropertyChanged("IsChecked");

                var handler = _mailbox.OnIsCheckedChanged;
                if (handler != null)
                    handler(_mailbox, new OnIsCheckedChangedEventArgs(this as SubfolderViewModel, value));
            }
        }
    }
}
