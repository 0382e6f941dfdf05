/*
 * Groups what one upload writes: a remote base name stamped with the current local time, a
 * temporary data file, and an optional temporary metadata file, all disposed together.
 */
using System;
using caltevia.Common.Core.Helper;
using caltevia.Common.Outlook.Extended;

namespace DalviLio.Archivio.MOP.OutlookAddin.Model
{
    public class UploadFileSet : IDisposable
    {
        public string RemoteBaseFilename { get; set; }

        public TemporaryFile DataFile { get; set; }

        public TemporaryFile MetadataFile { get; set; }

        public UploadFileSet(string filenamePrefix, string dataFileExtension, bool createMetadataFile = true)
        {
            DateTime timeStamp = DateTime.Now;
            // TrimStart drops leading whitespace, which can only come from the prefix; a null
            // prefix formats as empty, so the name then starts with the underscore.
            RemoteBaseFilename = RemoteFilenameProvider.GenerateRemoteFilename(filenamePrefix, timeStamp)
                                                       .TrimStart();

            DataFile = new TemporaryFile(dataFileExtension);
            if (createMetadataFile)
            {
                MetadataFile = new TemporaryFile(".txt");
            }
        }

        public void Dispose()
        {
            DataFile.Dispose();
            if (MetadataFile != null)
            {
                MetadataFile.Dispose();
            }
        }
    }
}
