/*
 * Tests FolderItemSynchronizer. A first GetChanges without a cookie reports every item as added.
 * After AcceptLastSyncStateAsBaseline, the cookie from GetSyncCookie seeds a new synchronizer that
 * reports only later additions, edits and deletions. Changes noted through AddPostSyncChange or
 * AddPostSyncDeletion travel in the cookie and are left out next time, unless the item changed
 * again afterwards. ItemChange.GetItem reopens the item, falling back to its source key.
 */
using System.Linq;
using caltevia.Common.Outlook.Extended;
using caltevia.Common.Outlook.Extended.Extensions;
using caltevia.Common.Outlook.Extended.Sync;
using DalviLioArchivio.Tests.Support;
using Redemption;
using Xunit;

namespace DalviLioArchivio.Tests.Library
{
    public class FolderSyncTests
    {
        /// <summary>
        /// Logs on to a new profile and returns its inbox reopened in online mode, handing the
        /// session back through the out parameter for later lookups.
        /// </summary>
        private static RDOFolder OnlineInbox(out RDOSession session)
        {
            session = StandInProfile.Logon(StandInProfile.Create());
            return session.GetDefaultFolder(rdoDefaultFolders.olFolderInbox).ReopenInOnlineMode(session);
        }

        /// <summary>
        /// A saved subject change is what the next sync must report as a modification.
        /// </summary>
        private static void Edit(RDOMail mail)
        {
            mail.Subject += " (edited)";
            mail.Save();
        }

        [Fact]
        public void ReportsChangesSinceTheCookie()
        {
            RDOSession session;
            RDOFolder inbox = OnlineInbox(out session);
            RDOMail changed = StandInProfile.AddMail(inbox, "Changed", "a@example.com");
            RDOMail deleted = StandInProfile.AddMail(inbox, "Deleted", "b@example.com");
            var first = new FolderItemSynchronizer(null);
            Assert.Equal(2, first.GetChanges(inbox));
            Assert.All(first.Changes, c => Assert.Equal(ChangeType.Added, c.ChangeType));
            // The baseline is accepted before any edit, so the cookie taken next starts from the
            // state with both mails present.
            first.AcceptLastSyncStateAsBaseline();

            Edit(changed);
            string deletedKey = deleted.GetSourceKey();
            deleted.Delete(redDeleteFlags.dfHardDelete);
            RDOMail added = StandInProfile.AddMail(inbox, "Added", "c@example.com");
            var next = new FolderItemSynchronizer(first.GetSyncCookie());
            next.GetChanges(inbox);

            // Each entry joins the enum name and the source key, and ordering by ChangeType relies
            // on the enum order Added, Modified, Deleted that the expected array lists.
            Assert.Equal(
                new[] { ChangeType.Added + added.GetSourceKey(), ChangeType.Modified + changed.GetSourceKey(), ChangeType.Deleted + deletedKey },
                next.Changes.OrderBy(c => c.ChangeType).Select(c => c.ChangeType + c.SourceKey));
            Assert.Equal("Changed (edited)", next.Changes.Single(c => c.ChangeType == ChangeType.Modified).GetItem(session).Subject);
        }

        [Fact]
        public void LeavesOutOwnChangesCarriedInTheCookieOnAnOfflineFolder()
        {
            RDOSession session;
            RDOFolder inbox = OnlineInbox(out session);
            RDOMail mine = StandInProfile.AddMail(inbox, "Mine", "a@example.com");
            RDOMail gone = StandInProfile.AddMail(inbox, "Gone", "b@example.com");
            RDOMail both = StandInProfile.AddMail(inbox, "Both", "c@example.com");
            RDOMail theirs = StandInProfile.AddMail(inbox, "Theirs", "d@example.com");
            // The same inbox without reopening online, so this synchronizer runs on the cached
            // copy.
            RDOFolder offline = session.GetDefaultFolder(rdoDefaultFolders.olFolderInbox);
            var sync = new FolderItemSynchronizer(null);
            sync.GetChanges(offline);
            sync.AcceptLastSyncStateAsBaseline();

            // The user's own edits and deletion are noted; another client edits "Both" afterwards and "Theirs".
            Edit(mine);
            // Mine is noted after its edit, so the next sync leaves that edit out.
            sync.AddPostSyncChange(mine);
            // The deletion is noted before the hard delete, while the item can still be read.
            sync.AddPostSyncDeletion(gone);
            gone.Delete(redDeleteFlags.dfHardDelete);
            Edit(both);
            sync.AddPostSyncChange(both);
            // This second edit takes Both past the state that was noted, so it must still be
            // reported.
            Edit(both);
            Edit(theirs);
            // An own change of another item that carries the server's change key of "Both" hides nothing.
            sync.AddPostSyncChange(theirs.GetSourceKey(), both.GetChangeKey());
            var next = new FolderItemSynchronizer(sync.GetSyncCookie());
            next.GetChanges(offline);

            // Only Both and Theirs remain, and Mine and Gone, noted as own changes, are left out.
            Assert.Equal(new[] { both.GetSourceKey(), theirs.GetSourceKey() }.OrderBy(k => k),
                next.Changes.Select(c => c.SourceKey).OrderBy(k => k));
            Assert.All(next.Changes, c => Assert.Equal(ChangeType.Modified, c.ChangeType));
        }

        [Fact]
        public void GetItemFallsBackToTheSourceKey()
        {
            RDOSession session;
            RDOFolder inbox = OnlineInbox(out session);
            RDOMail original = StandInProfile.AddMail(inbox, "Moved", "a@example.com");
            var sync = new FolderItemSynchronizer(null);
            sync.GetChanges(inbox);
            ItemChange change = sync.Changes.Single();

            // The item is kept under a new entry ID with the same source key, so the old entry ID no longer opens.
            RDOMail copy = inbox.Items.Add("IPM.Note");
            // The copy gets the original's source key, converted back to bytes from the string
            // kept in the change.
            copy.Fields[MapiPropertyTags.PidTagSourceKey] = MapiUtilities.StringToByteArray(change.SourceKey);
            copy.Save();
            original.Delete(redDeleteFlags.dfHardDelete);
            RDOMail found = change.GetItem(session);

            Assert.Equal(copy.EntryID, found.EntryID);
            // The item found through the source key is opened in online mode.
            Assert.True(found.IsInOnlineMode());
        }
    }
}
