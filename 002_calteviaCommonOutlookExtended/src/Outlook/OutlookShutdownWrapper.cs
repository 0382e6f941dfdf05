using System;
using AddinExpress.MSO;

namespace caltevia.Common.Outlook
{
    /// <summary>
    /// Tells the add-in that Outlook is quitting, while its objects can still be used.
    /// </summary>
    public class OutlookShutdownWrapper
    {
        private readonly ADXAddinModule _module;

        public OutlookShutdownWrapper(ADXAddinModule module, ADXOutlookAppEvents outlookEvents)
        {
            _module = module;
            outlookEvents.Quit += OutlookEvents_Quit;
        }

        public event EventHandler<ShutdownEventArgs> Shutdown;

        private void OutlookEvents_Quit(object sender, EventArgs e)
        {
            Shutdown?.Invoke(_module, new ShutdownEventArgs());
        }

        public class ShutdownEventArgs : EventArgs
        {
        }
    }
}
