namespace caltevia.Common.WPF.MVVM.Dialogs
{
    public enum ParentWindowDefinition
    {
        /// <summary>
        /// The main window of the process (in an add-in, the host's) owns the new window.
        /// </summary>
        ProcessMainWindow
    }
}
