/*
 * Each getter opens the HKCU key afresh through ReadString, and each setter goes through Write,
 * which creates the key when it is missing. So properties can be read or set in any order, even
 * before RegistryManager.CreatRegistryHiveIfNeeded runs. Every value is stored as a registry
 * string: flags as bool.ToString text, the password as Crypto's base64 text. Nothing is cached, so
 * the next read sees a write at once.
 */
using System;
using Microsoft.Win32;

namespace DalviLio.Archivio.MOP.OutlookAddin.Helper.Legacy
{
    /// <summary>
    /// The settings of the upload pages, kept per user in the registry. A missing string reads
    /// String.Empty and a missing flag false.
    /// </summary>
    public static class Configurator
    {
        /// <summary>
        /// RegistryManager creates this same key, so changing the path moves every setting to a
        /// new, empty key.
        /// </summary>
        internal const String RegistryKeyPath = @"Software\DalviLio Archivio\Multi Outlook Plug-In";

        #region Strings

        public static String CurrentServer
        {
            get { return ReadString("CurrentServer"); }
            set { Write("CurrentServer", value); }
        }

        public static String Archivio
        {
            get { return ReadString("Archivio"); }
            set { Write("Archivio", value); }
        }

        /// <summary>
        /// Stored encrypted, so the registry never holds the password in clear text.
        /// </summary>
        public static String Password
        {
            get
            {
                var stored = ReadString("Password");
                // An empty value, as left by an unset or never written password, is returned as it
                // is and not passed to Crypto.Decrypt. A value that is not base64, or was
                // protected by another Windows user, throws from Decrypt.
                return stored == String.Empty ? stored : Crypto.Decrypt(stored);
            }
            // Crypto.Encrypt keeps null as null, and Write stores null as an empty string, so
            // setting null reads back as String.Empty.
            set { Write("Password", Crypto.Encrypt(value)); }
        }

        public static String UserName
        {
            get { return ReadString("UserName"); }
            set { Write("UserName", value); }
        }

        public static String Port
        {
            get { return ReadString("Port"); }
            set { Write("Port", value); }
        }

        public static String FileName
        {
            get { return ReadString("FileName"); }
            set { Write("FileName", value); }
        }

        #endregion

        #region Flags

        /// <summary>
        /// Each property uses its own name as the registry value name, so renaming one leaves the
        /// old stored value unread.
        /// </summary>
        public static bool SavePdfAttachmentsSeperately
        {
            get { return ReadBool("SavePdfAttachmentsSeperately"); }
            set { Write("SavePdfAttachmentsSeperately", value); }
        }

        public static bool SaveWordAttachmentsSeperately
        {
            get { return ReadBool("SaveWordAttachmentsSeperately"); }
            set { Write("SaveWordAttachmentsSeperately", value); }
        }

        public static bool SaveExcelAttachmentsSeperately
        {
            get { return ReadBool("SaveExcelAttachmentsSeperately"); }
            set { Write("SaveExcelAttachmentsSeperately", value); }
        }

        public static bool SaveFirstPageAsSearchTerms
        {
            get { return ReadBool("SaveFirstPageAsSearchTerms"); }
            set { Write("SaveFirstPageAsSearchTerms", value); }
        }

        public static bool SaveAllPagesAsSearchTerms
        {
            get { return ReadBool("SaveAllPagesAsSearchTerms"); }
            set { Write("SaveAllPagesAsSearchTerms", value); }
        }

        public static bool KeepPdfFormat
        {
            get { return ReadBool("KeepPdfFormat"); }
            set { Write("KeepPdfFormat", value); }
        }

        #endregion

        #region Registry access

        /// <summary>
        /// A missing key or value gives String.Empty. A value of another registry type comes back
        /// as its ToString, e.g. a DWORD 1 reads as "1".
        /// </summary>
        private static String ReadString(String name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath))
            {
                var value = key == null ? null : key.GetValue(name);
                return value == null ? String.Empty : value.ToString();
            }
        }

        private static bool ReadBool(String name)
        {
            bool value;
            // Boolean.TryParse accepts only "True" or "False" in any case, so "1", an empty string
            // or any other text reads as false.
            return Boolean.TryParse(ReadString(name), out value) && value;
        }

        private static void Write(String name, object value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryKeyPath))
            {
                // A bool true is written as "True", the form ReadBool parses back.
                key.SetValue(name, (value ?? String.Empty).ToString());
            }
        }

        #endregion
    }
}
