using Microsoft.Win32;

namespace DalviLio.Archivio.MOP.OutlookAddin.Helper.Legacy
{
    public static class RegistryManager
    {
        /// <summary>
        /// Creates the add-in's key under HKCU when it is missing; an existing key is left as it is.
        /// </summary>
        public static void CreatRegistryHiveIfNeeded()
        {
            Registry.CurrentUser.CreateSubKey(Configurator.RegistryKeyPath).Close();
        }
    }
}
