using System.Windows;

namespace caltevia.Common.WPF.MVVM.Dialogs
{
    public class WindowInstance
    {
        internal WindowInstance(Window window)
        {
            Window = window;
        }

        public Window Window { get; private set; }

        /// <summary>
        /// Brings the window to the front, restoring it first when minimised.
        /// </summary>
        public void Activate()
        {
            if (Window.WindowState == WindowState.Minimized)
                Window.WindowState = WindowState.Normal;
            Window.Activate();
        }
    }
}
