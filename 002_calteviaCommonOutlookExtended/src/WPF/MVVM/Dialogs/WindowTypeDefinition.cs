using System.Windows;

namespace caltevia.Common.WPF.MVVM.Dialogs
{
    /// <summary>
    /// Says how the windows of one type are opened; the open ones are listed per definition.
    /// </summary>
    public class WindowTypeDefinition<TWindow> where TWindow : Window, new()
    {
        public WindowTypeDefinition(WindowInstanceMode instanceMode, ParentWindowDefinition parentWindow)
        {
            InstanceMode = instanceMode;
            ParentWindow = parentWindow;
        }

        public WindowInstanceMode InstanceMode { get; private set; }

        public ParentWindowDefinition ParentWindow { get; private set; }
    }
}
