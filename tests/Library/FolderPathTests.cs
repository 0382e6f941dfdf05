/*
 * Tests GetFolderFromPath on a session and on a folder. It covers creating missing subfolders
 * under the inbox and matching paths loosely. A found folder comes back as a fresh object, and a
 * missing path gives null without creating anything.
 */
using caltevia.Common.Outlook.Extended.Extensions;
using DalviLioArchivio.Tests.Support;
using Redemption;
using Xunit;

namespace DalviLioArchivio.Tests.Library
{
    public class FolderPathTests
    {
        [Fact]
        public void CreatesMissingFoldersAndOpensThemOnline()
        {
            RDOSession session = StandInProfile.Logon(StandInProfile.Create());

            // With both flags set, the missing Projects and 2024 levels are created and the folder
            // returned is in online mode.
            RDOFolder created = session.GetFolderFromPath(rdoDefaultFolders.olFolderInbox, @"Projects\2024", true, true);

            Assert.Equal("2024", created.Name);
            Assert.True(created.IsInOnlineMode());
            // Either separator, outer and doubled ones, and any case name the same folder.
            RDOFolder found = session.GetFolderFromPath(rdoDefaultFolders.olFolderInbox, "/projects//2024/");
            Assert.Equal(created.EntryID, found.EntryID);
            Assert.False(found.IsInOnlineMode());
        }

        [Fact]
        public void BlankPathReopensTheFolderAndMissingPathIsNullWithoutCreation()
        {
            RDOFolder inbox = StandInProfile.Logon(StandInProfile.Create()).GetDefaultFolder(rdoDefaultFolders.olFolderInbox);

            // A path made only of separators resolves to the starting folder, returned as a new
            // object with the same entry ID.
            RDOFolder same = inbox.GetFolderFromPath(@"\/", false);

            Assert.NotSame(inbox, same);
            Assert.Equal(inbox.EntryID, same.EntryID);
            Assert.Null(inbox.GetFolderFromPath(@"Missing\Child", false));
            // A count of 0 shows the failed lookup with creation off made neither level.
            Assert.Equal(0, inbox.Folders.Count);
        }
    }
}
