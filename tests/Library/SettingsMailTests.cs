/*
 * Tests HiddenSettingsMailItem and the typed property helpers. A hidden mail of a given message
 * class in a folder keeps Bool and Bytes values set through SetValue. Those values can be read
 * back, deleted one by one, or dropped by creating the mail anew.
 */
using System;
using caltevia.Common.MAPI.NamespaceProvider;
using caltevia.Common.MAPI.PropertyDescription;
using caltevia.Common.Outlook.Extended.MAPI;
using DalviLioArchivio.Tests.Support;
using Redemption;
using Xunit;

namespace DalviLioArchivio.Tests.Library
{
    public class SettingsMailTests
    {
        private const string SettingsClass = "IPM.Note.ArchiveSettings";
        /// <summary>
        /// A named property given by a GUID and the name Archived, read and written as a Bool.
        /// </summary>
        private static readonly Bool Archived = new Bool(new StringNamespaceProvider(new Guid("6ED8DA90-450B-101B-98DA-00AA003F1305"), "Archived"));
        /// <summary>
        /// A property addressed by a fixed tag, read and written as bytes.
        /// </summary>
        private static readonly Bytes State = new Bytes(new PropertyTagNamespaceProvider(0x67F00102));

        private static RDOFolder InboxWithSettings()
        {
            RDOFolder inbox = StandInProfile.Logon(StandInProfile.Create()).GetDefaultFolder(rdoDefaultFolders.olFolderInbox);
            RDOMail mail = HiddenSettingsMailItem.GetSettingsMail(inbox, SettingsClass, SettingsClass, false);
            mail.SetValue(Archived, true);
            mail.SetValue(State, new byte[] { 1, 2, 3 });
            // Saving makes the values visible to the separate settings object opened in the tests.
            mail.Save();
            return inbox;
        }

        [Fact]
        public void SettingsMailKeepsTypedValuesUntilDeleted()
        {
            RDOFolder inbox = InboxWithSettings();

            using (var settings = new HiddenSettingsMailItem(inbox, SettingsClass))
            {
                Assert.True(Archived.GetValue(settings));
                Assert.Equal(new byte[] { 1, 2, 3 }, State.GetValue(settings));
            }
            // The hidden items collection finds the settings mail by its message class name.
            RDOMail mail = inbox.HiddenItems.Item(SettingsClass);
            Assert.True(mail.TryDeleteValue(State));
            byte[] state;
            Assert.False(mail.TryGetValue(State, out state));
            Assert.Throws<InvalidOperationException>(() => mail.GetValue(State));
            // Only State was deleted, and Archived, saved in the same mail, still reads true.
            Assert.True(mail.GetValue(Archived));
        }

        [Fact]
        public void CreateNewReplacesTheStoredSettingsMail()
        {
            RDOFolder inbox = InboxWithSettings();

            // With the last argument true, the stored mail is replaced: the new one holds no
            // Archived value, and after disposal no hidden item is left in the folder.
            using (var settings = new HiddenSettingsMailItem(inbox, SettingsClass, null, true))
            {
                bool archived;
                Assert.False(Archived.TryGetValue(settings, out archived));
            }
            Assert.Equal(0, inbox.HiddenItems.Count);
        }
    }
}
