/*
 * Wraps a hidden message in a folder as a property accessor. The message is found by subject and
 * is created with the given message class when it is absent.
 */
namespace caltevia.Common.Outlook.Extended.MAPI
{
    using System.Runtime.InteropServices;

    using caltevia.Common.Core;

    using Redemption;

    public class HiddenSettingsMailItem : RedemptionMAPIPropertyAccessor
    {
        /// <summary>
        /// When subject is null, the message class is used as the subject.
        /// </summary>
        public HiddenSettingsMailItem(IRDOFolder folder,
            string messageClass, string subject = null, bool createNew = false)
            :
                base(GetSettingsMail(folder, messageClass, subject ?? messageClass, createNew), true)
        {
        }

        public static RDOMail GetSettingsMail(IRDOFolder folder, string messageClass, string subject, bool createNew)
        {
            RDOItems hiddenItems = null;
            try
            {
                hiddenItems = folder.HiddenItems;
                RDOMail result = hiddenItems.Item(subject);
                if (result != null)
                {
                    if (createNew)
                    {
                        // With createNew, an existing message is hard-deleted and released, and a
                        // new one is added below, so the settings start empty.
                        result.Delete(redDeleteFlags.dfHardDelete);
                        COMHelper.ReleaseComObject(result);
                        result = null;
                    }
                }
                if (result == null)
                {
                    result = hiddenItems.Add(messageClass);
                    result.Subject = subject;
                }
                return result;
            }
            finally
            {
                // Only the HiddenItems collection is released here. The returned message passes to
                // the caller.
                COMHelper.ReleaseComObject(hiddenItems);
            }
        }
    }
}
