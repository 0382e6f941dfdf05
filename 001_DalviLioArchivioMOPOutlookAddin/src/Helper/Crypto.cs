using System;
using System.Security.Cryptography;
using System.Text;

namespace DalviLio.Archivio.MOP.OutlookAddin.Helper
{
    /// <summary>
    /// Protects the stored FTP password with DPAPI, so only the same Windows user can read it
    /// back. Null stays null, so an unset password is stored as unset.
    /// </summary>
    public static class Crypto
    {
        public static string Encrypt(string value)
        {
            if (value == null)
            {
                return null;
            }
            byte[] protectedData = ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(protectedData);
        }

        public static string Decrypt(string value)
        {
            if (value == null)
            {
                return null;
            }
            byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(data);
        }
    }
}
