namespace DalviLio.Archivio.MOP.OutlookAddin.Helper
{
    /// <summary>
    /// The names match the ProgID prefixes ("Word.Application", "Excel.Application").
    /// </summary>
    public enum OfficeApplication
    {
        Word,
        Excel
    }
}
