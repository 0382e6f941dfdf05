/*
 * Holds the settings and the selected items for one upload as settable properties shaped for
 * XmlSerializer. Every public property is serialized except Password, which is marked XmlIgnore
 * and stands in front of PasswordEncrypted.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using DalviLio.Archivio.MOP.OutlookAddin.Helper;

namespace DalviLio.Archivio.MOP.OutlookAddin.Model
{
    public class UploadInfo
    {
        /// <summary>
        /// the name of the current Outlook profile
        /// </summary>
        public string CurrentProfileName { get; set; }

        public string FilenamePrefix { get; set; }

        public bool SaveContentOfFirstPageAsSearchTerms { get; set; }
        public bool SaveContentOfAllPagesAsSearchTerms { get; set; }

        public bool KeepOriginalPdfFormat { get; set; }

        public string SearchTerms { get; set; }

        public string CurrentServerAddress { get; set; }

        public int Port { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// Each read decrypts and each write encrypts, so the object holds only the encrypted form,
        /// and only that form reaches the XML.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get { return Crypto.Decrypt(PasswordEncrypted); }
            set { PasswordEncrypted = Crypto.Encrypt(value); }
        }

        public string PasswordEncrypted { get; set; }

        public List<MapiItemProxy> ItemsToUpload { get; set; }

        public bool ArchiveExcelFilesSeperately { get; set; }

        public bool ArchiveWordFilesSeperatelyAsPdf { get; set; }

        public bool ArchivePdfsSeperately { get; set; }

        public int ServerRoomIndex { get; set; }

        public string DefaultSearchTerms { get; set; }
    }
}
