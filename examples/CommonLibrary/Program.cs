/*
 * Runs the common library against a throwaway copy of a profile, and the finally block deletes
 * that copy whatever happens. After logon, Main opens a folder below the Inbox by path. It writes
 * a Boolean property on a settings mail and reads it back through HiddenSettingsMailItem. It then
 * syncs the Inbox, edits one mail, and syncs again from the first synchronizer's cookie, and Print
 * lists the changes of each sync.
 */
using System;
using System.IO;
using caltevia.Common.MAPI.NamespaceProvider;
using caltevia.Common.MAPI.PropertyDescription;
using caltevia.Common.Outlook.Extended.Extensions;
using caltevia.Common.Outlook.Extended.MAPI;
using caltevia.Common.Outlook.Extended.Sync;
using Redemption;

namespace CommonLibrary
{
    /// <summary>
    /// Calls the common library on a stand-in profile: a folder by path, a hidden setting, a folder
    /// sync, a changed mail and a second sync from the cookie.
    /// Usage: CommonLibrary [profile]; REDEMPTION_PROFILES names the folder of profiles. The profile
    /// is copied to a temporary folder first, so the sample stays as it is.
    /// </summary>
    internal static class Program
    {
        private const string SettingsClass = "IPM.Note.CommonLibraryExample";
        /// <summary>
        /// The same Bool key, a property named Archived in the namespace of that GUID, is used both
        /// to write the setting and to read it back.
        /// </summary>
        private static readonly Bool Archived = new Bool(new StringNamespaceProvider(new Guid("6ED8DA90-450B-101B-98DA-00AA003F1305"), "Archived"));

        private static void Main(string[] args)
        {
            string profile = args.Length > 0 ? args[0] : "profile";
            // Format N gives the GUID as 32 hex digits with no hyphens, so each run copies into a
            // folder of its own.
            string copy = Path.Combine(Path.GetTempPath(), "CommonLibrary-" + Guid.NewGuid().ToString("N"));
            // With REDEMPTION_PROFILES unset, the source is just the profile name, relative to the
            // current directory. The copy keeps that name: the default profile becomes
            // CommonLibrary-…\profile in the temporary folder, so Logon by name still finds it.
            CopyFolder(Path.Combine(Environment.GetEnvironmentVariable("REDEMPTION_PROFILES") ?? "", profile), Path.Combine(copy, profile));
            // This is set after the copy is made and before the session is created, so the logon
            // below opens the copy and not the original.
            Environment.SetEnvironmentVariable("REDEMPTION_PROFILES", copy);
            try
            {
                RDOSession session = RedemptionLoader.CreateRDOSession();
                session.Logon(profile);

                RDOFolder archive = session.GetFolderFromPath(rdoDefaultFolders.olFolderInbox, @"Archive\2024", true, true);
                Console.WriteLine("Folder: {0}", archive.Name);

                // The value is saved on the mail before the HiddenSettingsMailItem below is
                // created, so the read goes through a separate object after the write is stored.
                RDOMail settingsMail = HiddenSettingsMailItem.GetSettingsMail(archive, SettingsClass, SettingsClass, false);
                settingsMail.SetValue(Archived, true);
                settingsMail.Save();
                using (var settings = new HiddenSettingsMailItem(archive, SettingsClass))
                {
                    Console.WriteLine("Hidden setting Archived: {0}", Archived.GetValue(settings));
                }

                // A blank path gives the Inbox itself, here opened online.
                RDOFolder inbox = session.GetFolderFromPath(rdoDefaultFolders.olFolderInbox, "", false, true);
                var sync = new FolderItemSynchronizer(null);
                Print("First sync", sync, inbox, session);
                sync.AcceptLastSyncStateAsBaseline();

                RDOMail mail = inbox.Items[1];
                mail.Subject += " (read)";
                mail.Save();

                var next = new FolderItemSynchronizer(sync.GetSyncCookie());
                Print("Sync from the cookie", next, inbox, session);
                next.AcceptLastSyncStateAsBaseline();
                Console.WriteLine("Cookie: {0}", next.GetSyncCookie());
            }
            finally
            {
                Directory.Delete(copy, true);
            }
        }

        private static void Print(string title, FolderItemSynchronizer sync, RDOFolder folder, RDOSession session)
        {
            Console.WriteLine("{0}: {1} change(s)", title, sync.GetChanges(folder));
            foreach (ItemChange change in sync.Changes)
            {
                // For a deletion the source key is printed instead of calling GetItem.
                Console.WriteLine("  {0} {1}", change.ChangeType,
                    change.ChangeType == ChangeType.Deleted ? change.SourceKey : change.GetItem(session).Subject);
            }
        }

        private static void CopyFolder(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(source))
                CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
        }
    }
}
