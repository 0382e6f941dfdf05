/*
 * Tells which kind of Outlook object a MapiItemProxy's IDs name.
 */
namespace DalviLio.Archivio.MOP.OutlookAddin.Helper
{
    public enum MapiItemType
    {
        Folder,
        Item,
        Attachment
    }
}
