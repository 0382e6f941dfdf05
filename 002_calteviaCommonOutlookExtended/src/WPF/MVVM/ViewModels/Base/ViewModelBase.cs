/*
 * Raises PropertyChanged for a named property; RaisePropertyChanged is a second name for the same
 * call.
 */
using System.ComponentModel;

namespace caltevia.Common.WPF.MVVM.ViewModels.Base
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copied to a local so an unsubscribe between the check and the call cannot cause a
            // null call.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
