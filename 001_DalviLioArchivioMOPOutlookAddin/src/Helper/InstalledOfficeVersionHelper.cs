using System;
using Microsoft.Win32;

namespace DalviLio.Archivio.MOP.OutlookAddin.Helper
{
    public static class InstalledOfficeVersionHelper
    {
        /// <summary>
        /// The major version of the installed application, read from the CurVer ProgID (e.g.
        /// "Word.Application.16" gives 16); 0 when the application is not registered.
        /// </summary>
        public static int GetInstalledOfficeVersion(OfficeApplication application)
        {
            using (var key = Registry.ClassesRoot.OpenSubKey(String.Format(@"{0}.Application\CurVer", application)))
            {
                var progId = key == null ? null : key.GetValue(null) as String;
                int version;
                if (progId != null && Int32.TryParse(progId.Substring(progId.LastIndexOf('.') + 1), out version))
                    return version;
                return 0;
            }
        }
    }
}
