using System;

namespace DalviLio.Archivio.MOP.OutlookAddin.Model
{
    public static class RemoteFilenameProvider
    {
        /// <summary>
        /// Gives the prefix, an underscore, an eight-digit date, an underscore, a six-digit 24-hour
        /// time and a three-digit millisecond part.
        /// </summary>
        public static string GenerateRemoteFilename(string filenamePrefix, DateTime timeStamp)
        {
            return string.Format("{0}_{1:yyyyMMdd_HHmmss_fff}", filenamePrefix, timeStamp);
        }
    }
}
