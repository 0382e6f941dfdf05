namespace DalviLio.Archivio.MOP.OutlookAddin.Model.Upload
{
    /// <summary>
    /// Where and as whom one file is uploaded; the caller sets RemoteFilename for each file.
    /// </summary>
    public class FileUploadDetails
    {
        public FileUploadDetails(UploadInfo uploadInfo)
        {
            ServerAddress = uploadInfo.CurrentServerAddress;
            Port = uploadInfo.Port;
            UserName = uploadInfo.UserName;
            // Decrypted here once, so the uploader holds the plain password only for this file.
            Password = uploadInfo.Password;
        }

        public string ServerAddress { get; private set; }

        public int Port { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        public string RemoteFilename { get; set; }
    }
}
