namespace DalviLio.Archivio.MOP.OutlookAddin.Model
{
    /// <summary>
    /// How an upload run ended; the upload window decides by it whether the stored session is kept.
    /// </summary>
    public enum CompletionState
    {
        Success,
        Cancelled,
        NoTasks,
        Shutdown,
        Error
    }
}
