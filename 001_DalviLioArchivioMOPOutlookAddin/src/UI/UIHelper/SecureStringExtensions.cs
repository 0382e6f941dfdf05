/*
 * Converts between SecureString and string in both directions; both methods throw
 * ArgumentNullException on null input.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace DalviLio.Archivio.MOP.OutlookAddin.UI.UIHelper
{
    public static class SecureStringExtensions
    {
        public static string ConvertToUnsecureString(
            this SecureString secureString)
        {
            if (secureString == null)
            {
                throw new ArgumentNullException("secureString");
            }

            var unmanaged = IntPtr.Zero;
            try
            {
                unmanaged = Marshal.SecureStringToGlobalAllocUnicode(secureString);

                return Marshal.PtrToStringUni(unmanaged);
            }
            finally
            {
                // Runs even if building the string throws, so the unmanaged copy is zeroed before
                // it is freed.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanaged);
            }
        }

        public static SecureString ConvertToSecureString(
            this string unsecureString)
        {
            if (unsecureString == null)
            {
                throw new ArgumentNullException("unsecureString");
            }

            var secureString = new SecureString();
            foreach (var item in unsecureString) {
                secureString.AppendChar(item);
            }

            // Made read-only so callers cannot append to the result; an empty input gives an empty
            // read-only instance.
            secureString.MakeReadOnly();
            return secureString;
        }
    }
}
