using System;
using Microsoft.Win32;

namespace caltevia.Common.Core
{
    /// <summary>
    /// Reads values of one registry key; a missing key or value gives the caller's default.
    /// </summary>
    public class RegistryAccessor
    {
        private readonly RegistryHive _hive;
        private readonly string _path;

        public RegistryAccessor(RegistryHive hive, string path)
        {
            _hive = hive;
            _path = path;
        }

        /// <summary>
        /// A DWORD counts as true when not 0; a string as "true" or "false".
        /// </summary>
        public bool GetBoolValue(string name, bool defaultValue)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(_hive, RegistryView.Default))
            using (RegistryKey key = baseKey.OpenSubKey(_path))
            {
                object value = key == null ? null : key.GetValue(name);
                if (value == null)
                    return defaultValue;
                if (value is int)
                    return (int)value != 0;

                bool result;
                return Boolean.TryParse(value.ToString(), out result) ? result : defaultValue;
            }
        }
    }
}
