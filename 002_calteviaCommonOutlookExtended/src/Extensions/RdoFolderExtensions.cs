namespace caltevia.Common.Outlook.Extended.Extensions
{
    using System;
    using System.Reflection;

    using caltevia.Common.Core;
    using caltevia.Common.Core.Logging;

    using Redemption;

    public static class RdoFolderExtensions
    {
        private static readonly LogProviderLogger _logger = new LogProviderLogger("RdoFolderExtensions");

        /// <summary>
        /// Find a RDOFolder object at the given path under the folder. If any folder along the
        /// path cannot be found, and the createIfMissing is true, new folders will
        /// be created.
        /// 
        /// @Param path The path to search subfolders. Either '\' or '/' can be used as the path separator.
        /// @Param createIfMissing If search returns empty, should the path be created?
        /// 
        /// @return The folder at the given path, or null if the folder is not found and no
        ///        new folder is created.
        /// </summary>
        public static RDOFolder GetFolderFromPath(this RDOFolder folder, string path, bool createIfMissing)
        {
            // Supports pathes in either \ or / - but we use \.
            path = path.Replace('/', '\\').Trim('\\');
            // Separators were made uniform and trimmed, so "/Inbox/Sub/" and "Inbox\Sub" name the
            // same folder; a null path throws at Replace. A blank path means the folder itself,
            // returned reopened so the caller always gets a new object to release.
            if (!string.IsNullOrWhiteSpace(path))
            {
                using (var disposables = new COMHelper())
                {
                    // Empty segments from doubled separators, such as "A\\B", are dropped.
                    var folderNames = path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                    var f = folder;
                    for (int i = 0; i < folderNames.Length; i++)
                    {
                        bool isLastFolderNameInPath = i == folderNames.Length - 1;
                        
                        f = f.GetFolder(folderNames[i], createIfMissing);
                        // Intermediate folders are released when the helper is disposed. Only the
                        // last one, which is returned, stays with the caller.
                        if (!isLastFolderNameInPath)
                        {
                            disposables.Add(f);
                        }

                        // A missing segment ends the walk and null is returned. With
                        // createIfMissing, a failed creation also ends here.
                        if (f == null)
                        {
                            break;
                        }
                    }

                    return f;
                }
            }
            else
            {
                return folder.Reopen();
            }
        }
        /// <summary>
        /// Find a child folder of the folder by name. Using relative paths 
        /// like "Templates/ActiveProcesses" are not permitted.
        /// </summary>
        public static RDOFolder GetFolder(this RDOFolder folder, string subfolder, bool createIfMissing)
        {
            // The first case-insensitive match wins. The name is compared whole, so separators
            // inside it are not treated as a path.
            using (var disposables = new COMHelper())
            {
                var childFolders = folder.Folders;
                disposables.Add(childFolders);

                var count = childFolders.Count;
                // Redemption folder collections are 1-based.
                for (int i = 1; i <= count; i++)
                {
                    RDOFolder childFolder = null;
                    try
                    {
                        childFolder = childFolders[i];

                        if (String.Equals(childFolder.Name, subfolder, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // childFolder is released in finally, so a second reference is fetched
                            // for the caller to own.
                            return childFolders[i];
                        }
                    }
                    finally
                    {
                        childFolder.ReleaseComObject();
                    }
                }
                if (createIfMissing)
                {
                    // A creation failure is logged and null is returned instead of throwing.
                    try
                    {
                        return childFolders.Add(subfolder, Missing.Value);
                    }
                    catch (Exception ex)
                    {
                        _logger.WarnException(
                            "RdoFolderExtensions.GetFolder could not create folder '{0}' in parent '{1}'."
                                .FormatWith(subfolder, folder.Name), ex);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// No cache with best access is the flags value this library passes for every online-mode
        /// open.
        /// </summary>
        public static RDOFolder ReopenInOnlineMode(this RDOFolder folder, RDOSession session = null)
        {
            return folder.Reopen(session, MapiFlags.NoCache | MapiFlags.BestAccess);
        }

        public static RDOFolder Reopen(this RDOFolder folder, RDOSession session = null,
            int? flags = null)
        {
            using (var disposables = new COMHelper())
            {
                // A session taken from the folder is released afterwards. A session passed in
                // stays owned by the caller.
                if (session == null)
                {
                    session = folder.Session;
                    disposables.Add(session);
                }
                if (flags.HasValue)
                {
                return session.GetFolderFromID(folder.EntryID, folder.StoreID, flags.Value);
                }
                else
                {
                    // Missing.Value lets Redemption apply its default open flags.
                    return session.GetFolderFromID(folder.EntryID, folder.StoreID, Missing.Value);
                }
            }
        }
    }
}
