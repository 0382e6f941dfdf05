/*
 * Tests that UploadSessionManager stores an UploadInfo and restores it with profile name, password
 * and item proxies intact. It also checks that clearing the stored copy makes a later restore fail
 * with a null result.
 */
using System.Collections.Generic;
using DalviLio.Archivio.MOP.OutlookAddin.Helper;
using DalviLio.Archivio.MOP.OutlookAddin.Model;
using Xunit;

namespace DalviLioArchivio.Tests.Model
{
    public class UploadSessionManagerTests
    {
        [Fact]
        public void StoredUploadInfoComesBackWholeAndClearingRemovesIt()
        {
            // An attachment proxy sets every MapiItemProxy field the restore must keep.
            var uploadInfo = new UploadInfo
            {
                CurrentProfileName = "profile",
                Password = "secret",
                ItemsToUpload = new List<MapiItemProxy>
                {
                    new MapiItemProxy { Type = MapiItemType.Attachment, EntryID = "0A1B", StoreID = "2C3D", AttachmentNumber = 2 }
                }
            };

            UploadSessionManager.PersistUploadInfo(uploadInfo);
            UploadInfo restored;
            Assert.True(UploadSessionManager.TryRestoreUploadInfo(out restored));

            Assert.Equal("profile", restored.CurrentProfileName);
            // The password comes back in plain form while PasswordEncrypted holds a different
            // value.
            Assert.Equal("secret", restored.Password);
            Assert.NotEqual("secret", restored.PasswordEncrypted);
            MapiItemProxy item = Assert.Single(restored.ItemsToUpload);
            Assert.Equal(MapiItemType.Attachment, item.Type);
            Assert.Equal("0A1B", item.EntryID);
            Assert.Equal("2C3D", item.StoreID);
            Assert.Equal(2, item.AttachmentNumber);

            // Removes the stored copy, so the next restore finds nothing.
            UploadSessionManager.ClearPersistedUploadInfo();
            Assert.False(UploadSessionManager.TryRestoreUploadInfo(out restored));
            Assert.Null(restored);
        }
    }
}
