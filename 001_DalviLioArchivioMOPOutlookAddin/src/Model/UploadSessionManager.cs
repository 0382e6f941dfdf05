/*
 * Keeps one UploadInfo as an XML file with a fixed name under the add-in's app data folder, with
 * static methods to write it, read it back and delete it. Every method catches and logs its own
 * errors, so callers see a failure only as a false result or not at all.
 */
using System;
using System.IO;
using DalviLio.Archivio.MOP.OutlookAddin.Helper.Legacy;
using NLog;

namespace DalviLio.Archivio.MOP.OutlookAddin.Model {
	public class UploadSessionManager {
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		#region Private Fields

		private const string UploadSessionFilename = "ActiveUploadSession.xml";

		#endregion

		#region Static Methods

		/// <summary>
		/// Returns false when the file is absent or cannot be deserialized, and uploadInfo is then
		/// null.
		/// </summary>
		public static bool TryRestoreUploadInfo(out UploadInfo uploadInfo) {
			uploadInfo = null;
			try {
				if (!File.Exists(UploadSessionFilepath)) { return false; }

				uploadInfo = XMLHelper.Deserialize<UploadInfo>(UploadSessionFilepath);
				return true;
			}
			catch (Exception exception) {
				_logger.ErrorException("Error restoring UploadInfo!", exception);
				uploadInfo = null;
				return false;
			}
		}

		private static string UploadSessionFilepath {
			get {
				return Path.Combine(AddinModule.GetAppDataFolderPath(), UploadSessionFilename);
			}
		}

		public static void PersistUploadInfo(UploadInfo uploadInfo) {
			try {
				XMLHelper.Serialize(UploadSessionFilepath, uploadInfo);
			}
			catch (Exception exception) {
				_logger.ErrorException("Error storing UploadInfo!", exception);
			}
		}

		public static void ClearPersistedUploadInfo() {
			try {
				// File.Delete does not throw for a file that is already gone, so clearing with no
				// file present logs nothing.
				File.Delete(UploadSessionFilepath);
			}
			catch(Exception exception) {
				_logger.Error("Error clearing persisted UploadInfo!", exception);
			}
		}
		#endregion
	}
}
