using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace DalviLio.Archivio.MOP.OutlookAddin.Helper.Legacy
{
    /// <summary>
    /// The user's list of archive servers, kept as XML in the add-in's app data folder.
    /// </summary>
    public class ServerCollection
    {
        private const String ServerListFilename = "ServerList.xml";
        private static ServerCollection _default;

        /// <summary>
        /// Loaded once, so the list that callers change is the one that Save writes. Empty when the
        /// user has no server list yet.
        /// </summary>
        public static ServerCollection Default
        {
            get
            {
                if (_default == null)
                    _default = XMLHelper.Deserialize<ServerCollection>(ServerListFilepath) ?? new ServerCollection();
                return _default;
            }
        }

        private static String ServerListFilepath
        {
            get { return Path.Combine(AddinModule.GetAppDataFolderPath(), ServerListFilename); }
        }

        public List<Server> Servers { get; set; } = new List<Server>();

        public void Save()
        {
            XMLHelper.Serialize(ServerListFilepath, this);
        }

        /// <summary>
        /// Rooms show their name in the language of the given culture (e.g. "de-DE").
        /// </summary>
        public void SetArchiviosLanguage(String cultureName)
        {
            var language = CultureInfo.GetCultureInfo(cultureName).TwoLetterISOLanguageName;
            foreach (var server in Servers)
            {
                if (server.Archivios == null)
                    continue;
                foreach (var archivio in server.Archivios)
                    archivio.Language = language;
            }
        }
    }
}
