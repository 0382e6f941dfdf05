/*
 * Tests message helpers from the extensions library. One test reopens a cached mail in online mode
 * by entry ID, or by message and folder source keys. Another converts source-key bytes to and from
 * strings. A third uses proxies that reopen a folder or a mail in a second logon of the same
 * profile.
 */
using System.Linq;
using caltevia.Common.Outlook.Extended;
using caltevia.Common.Outlook.Extended.Extensions;
using DalviLioArchivio.Tests.Support;
using Redemption;
using Xunit;

namespace DalviLioArchivio.Tests.Library
{
    public class MessageTests
    {
        [Fact]
        public void ReopensMessagesOnlineByEntryIdAndBySourceKey()
        {
            RDOSession session = StandInProfile.Logon(StandInProfile.Create());
            RDOFolder inbox = session.GetDefaultFolder(rdoDefaultFolders.olFolderInbox);
            RDOMail cached = StandInProfile.AddMail(inbox, "Report", "office@example.com");

            // ReopenInOnlineMode gives a separate object: the cached one stays offline while both
            // share one entry ID.
            RDOMail online = cached.ReopenInOnlineMode();

            Assert.False(cached.IsInOnlineMode());
            Assert.True(online.IsInOnlineMode());
            Assert.Equal(cached.EntryID, online.EntryID);
            Assert.True(session.GetMessageFromIDInOnlineMode(cached.EntryID).IsInOnlineMode());
            RDOStore store = session.GetStoreFromID(inbox.StoreID);
            // The lookup takes the message source key together with its folder's source key, here
            // read from the inbox reopened online.
            RDOMail bySourceKey = store.GetMessageFromSourceKeyInOnlineMode(
                online.GetSourceKey(), inbox.ReopenInOnlineMode(session).GetSourceKey());
            Assert.Equal(cached.EntryID, bySourceKey.EntryID);
            Assert.True(bySourceKey.IsInOnlineMode());
        }

        [Fact]
        public void KeysConvertBetweenBytesAndStrings()
        {
            RDOSession session = StandInProfile.Logon(StandInProfile.Create());
            RDOFolder inbox = session.GetDefaultFolder(rdoDefaultFolders.olFolderInbox).ReopenInOnlineMode(session);
            RDOMail mail = StandInProfile.AddMail(inbox, "Report", "office@example.com");

            string sourceKey = mail.GetSourceKey();
            byte[] bytes = mail.GetBinaryMapiProperty(MapiPropertyTags.PidTagSourceKey);

            Assert.NotEmpty(bytes);
            Assert.Equal(sourceKey, MapiUtilities.ByteArrayToString(bytes));
            // StringToByteArray yields a value usable as an array of boxed bytes, so it is cast
            // before comparing with the raw property.
            Assert.Equal(bytes, ((object[])MapiUtilities.StringToByteArray(sourceKey)).Cast<byte>());
            // Source key and change key are distinct properties, so their string forms differ.
            Assert.NotEqual(sourceKey, mail.GetChangeKey());
        }

        [Fact]
        public void ProxiesOpenFolderAndMailInAnotherSession()
        {
            string profile = StandInProfile.Create();
            RDOFolder inbox = StandInProfile.Logon(profile).GetDefaultFolder(rdoDefaultFolders.olFolderInbox);
            RDOFolder archive = inbox.GetFolderFromPath("Archive", true);
            // Both proxies are built from objects of the first logon and opened later in a
            // separate session.
            RDOFolderProxy folderProxy = RDOFolderProxy.Create(archive);
            RDOMailProxy mailProxy = RDOMailProxy.Create(StandInProfile.AddMail(archive, "Kept", "office@example.com"));
            RDOSession other = StandInProfile.Logon(profile);

            RDOMail mail = mailProxy.GetItem(other);

            Assert.Equal("Archive", folderProxy.GetItem(other).Name);
            Assert.Equal("Kept", mail.Subject);
            // The mail belongs to the session passed to GetItem, not the one it was created in.
            Assert.Same(other, mail.Session);
        }
    }
}
