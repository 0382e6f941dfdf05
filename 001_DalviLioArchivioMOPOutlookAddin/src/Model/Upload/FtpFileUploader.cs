using System;
using System.IO;
using System.Net;
using NLog;

namespace DalviLio.Archivio.MOP.OutlookAddin.Model.Upload
{
    public class FtpFileUploader
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Stores the stream as RemoteFilename in the FTP root. A refused login or transfer
        /// throws a WebException.
        /// </summary>
        public void Upload(Stream stream, FileUploadDetails fileUploadDetails)
        {
            var targetUri = new Uri(String.Format("ftp://{0}:{1}/{2}", fileUploadDetails.ServerAddress, fileUploadDetails.Port, fileUploadDetails.RemoteFilename));
            _logger.Trace(String.Format("Uploading to {0}", targetUri));

            var request = (FtpWebRequest)WebRequest.Create(targetUri);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            // Binary keeps .msg, PDF and Office files byte for byte; passive mode lets the
            // transfer pass firewalls on the client side.
            request.UseBinary = true;
            request.UsePassive = true;
            request.Credentials = new NetworkCredential(fileUploadDetails.UserName, fileUploadDetails.Password);

            using (Stream requestStream = request.GetRequestStream())
            {
                stream.CopyTo(requestStream);
            }
            using (var response = (FtpWebResponse)request.GetResponse())
            {
                _logger.Trace(String.Format("Upload finished: {0}", response.StatusDescription));
            }
        }
    }
}
