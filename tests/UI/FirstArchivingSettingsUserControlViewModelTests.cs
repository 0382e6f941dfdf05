/*
 * Tests for the first archiving settings page: each seeds Configurator values and the default
 * server list, builds the view model over an UploadInfo, and checks what it copies into that
 * UploadInfo, when CanMoveNext allows moving on, and what removing a server leaves selected and
 * saved. Deriving from the stored-settings base gives every test empty settings and restores the
 * user's own afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalviLio.Archivio.MOP.OutlookAddin.Helper.Legacy;
using DalviLio.Archivio.MOP.OutlookAddin.Model;
using DalviLio.Archivio.MOP.OutlookAddin.UI.UIHelper;
using DalviLio.Archivio.MOP.OutlookAddin.UI.ViewModels.Controls;
using DalviLioArchivio.Tests.Support;
using Xunit;

namespace DalviLioArchivio.Tests.UI
{
    /// <summary>
    /// Shares the collection with the other stored-settings tests so they never touch the registry
    /// or server list at the same time.
    /// </summary>
    [Collection(StoredSettingsTestBase.Collection)]
    public class FirstArchivingSettingsUserControlViewModelTests : StoredSettingsTestBase
    {
        private static void AddServers(params string[] hosts)
        {
            // Each server gets two rooms, so stored room indices 0 and 1 are both valid for
            // servers added here.
            ServerCollection.Default.Servers.AddRange(hosts.Select(h => new Server { IP = h, Archivios = new List<Archivio> { new Archivio(), new Archivio() } }));
        }

        [Fact]
        public void StoredConfigurationComesIntoUploadInfo()
        {
            AddServers("archive-a", "archive-b");
            // Stored indices are strings; "1" selects the second server, archive-b, and with
            // Archivio "1" the second room, which the assertion on ServerRoomIndex being 1
            // confirms.
            Configurator.CurrentServer = "1";
            Configurator.Archivio = "1";
            Configurator.Password = "secret";
            Configurator.Port = "2121";
            Configurator.FileName = "Mails";
            var uploadInfo = new UploadInfo();

            var viewModel = new FirstArchivingSettingsUserControlViewModel(uploadInfo);
            // The expected Example is the file name prefix, then the date as year-month-day
            // digits, the time as hour-minute-second digits and the milliseconds, joined by
            // underscores.
            viewModel.CurrentTime = new DateTime(2026, 12, 13, 13, 5, 0, 828);

            Assert.Equal("archive-b", uploadInfo.CurrentServerAddress);
            Assert.Equal(1, uploadInfo.ServerRoomIndex);
            Assert.Equal("Archivioi", uploadInfo.UserName);
            Assert.Equal("secret", uploadInfo.Password);
            Assert.Equal(2121, uploadInfo.Port);
            Assert.Equal("Mails", uploadInfo.FilenamePrefix);
            Assert.Equal("Mails_20261213_130500_828", viewModel.Example);
        }

        [Fact]
        public void UnparsablePortFallsBackTo21()
        {
            // A port that does not parse as a number is expected to become 21 both in the view
            // model and in the stored setting.
            Configurator.Port = "ftp";

            var viewModel = new FirstArchivingSettingsUserControlViewModel(new UploadInfo());

            Assert.Equal(21, viewModel.Port);
            Assert.Equal("21", Configurator.Port);
        }

        [Fact]
        public void CanMoveNextNeedsEveryValue()
        {
            AddServers("archive-a");
            Configurator.CurrentServer = "0";
            Configurator.Archivio = "0";
            Configurator.FileName = "Mails";
            var viewModel = new FirstArchivingSettingsUserControlViewModel(new UploadInfo());

            // No password stored yet; without showMessage no message box is reached.
            Assert.False(viewModel.CanMoveNext());
            // Setting the password through the secure string is what turns CanMoveNext true here,
            // as every other value is already stored.
            viewModel.PasswordSecureString = "secret".ConvertToSecureString();
            Assert.True(viewModel.CanMoveNext());
            // A 21-character file name is rejected, so CanMoveNext goes back to false.
            viewModel.Filename = new string('a', 21);
            Assert.False(viewModel.CanMoveNext());
        }

        [Fact]
        public void ServerWithoutTheStoredRoomLeavesNoRoomSelected()
        {
            AddServers("archive-a");
            // archive-b has only one room, so the stored room index 1 has no match on it.
            ServerCollection.Default.Servers.Add(new Server { IP = "archive-b", Archivios = new List<Archivio> { new Archivio() } });
            Configurator.CurrentServer = "0";
            Configurator.Archivio = "1";
            Configurator.Password = "secret";
            Configurator.FileName = "Mails";
            var viewModel = new FirstArchivingSettingsUserControlViewModel(new UploadInfo());
            Assert.True(viewModel.CanMoveNext());

            // Switching to archive-b leaves no room selected, which blocks moving on although the
            // first server passed.
            viewModel.SelectedServer = viewModel.Servers[1];

            Assert.Null(viewModel.SelectedArchivioRoom);
            Assert.False(viewModel.CanMoveNext());
        }

        [Fact]
        public void RemovingTheSelectedServerReselectsByTheStoredIndex()
        {
            AddServers("archive-a", "archive-b", "archive-c");
            Configurator.CurrentServer = "1";
            var viewModel = new FirstArchivingSettingsUserControlViewModel(new UploadInfo());

            // archive-b, selected by stored index 1, is removed; the selection then falls back to
            // index 1 of the shorter list, which is archive-c.
            viewModel.RemoveServerCommand.Execute(null);

            Assert.Equal("archive-c", viewModel.SelectedServer.IP);
            // Reading the file back checks that the removal was saved, not only made in memory.
            Assert.Equal(new[] { "archive-a", "archive-c" }, XMLHelper.Deserialize<ServerCollection>(ServerListPath).Servers.Select(s => s.IP));
        }
    }
}
