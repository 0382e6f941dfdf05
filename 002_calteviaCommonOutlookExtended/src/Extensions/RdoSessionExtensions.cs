using System;
using System.Linq;
using caltevia.Common.Core;
using Redemption;

namespace caltevia.Common.Outlook.Extended.Extensions
{
    // Extension methods for RDOSession class
    public static class RdoSessionExtensions
    {
        /// <summary>
        /// The default folder is always released. The found folder is returned as is, or replaced
        /// by an online reopen with the offline copy released. Returns null when the folder is
        /// neither found nor created.
        /// </summary>
        public static RDOFolder GetFolderFromPath(this RDOSession session, rdoDefaultFolders baseFolderType, string path, bool createIfMissing = false, bool onlineMode = false)
        {
            using (var disposables = new COMHelper())
            {
                // Getting default folder from which search will be done
                RDOFolder baseFolder = session.GetDefaultFolder(baseFolderType);
                disposables.Add(baseFolder);
                // Searching for specific folder at specific path
                // Here we use just resulting 'folder' variable
                RDOFolder folder = baseFolder.GetFolderFromPath(path, createIfMissing);
                if (onlineMode && folder != null && !folder.IsInOnlineMode())
                {
                    disposables.Add(folder);
                    folder = folder.ReopenInOnlineMode(session);
                }                
                return folder;
            }
        }
        public static RDOMail GetMessageFromIDInOnlineMode(
            this RDOSession session, string entryIdMessage, string entryIdStore = null)
        {
            // A null store ID is passed as Type.Missing, so the lookup uses the entry ID alone.
            return session.GetMessageFromID(entryIdMessage, entryIdStore ?? Type.Missing, MapiFlags.NoCache | MapiFlags.BestAccess);
        }
    }
}
