namespace caltevia.Common.WPF.MVVM.Dialogs
{
    public enum WindowInstanceMode
    {
        /// <summary>
        /// Every ShowWindow opens a new window beside the open ones.
        /// </summary>
        MultipleInstances
    }
}
