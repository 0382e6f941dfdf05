/*
 * Snapshots the current user's values under the plug-in registry key and the default server list,
 * then empties both so each test starts from nothing stored; Dispose writes the snapshot back.
 * xUnit builds a new instance for every test and disposes it afterwards, so the constructor and
 * Dispose bracket exactly one test. The snapshot must be taken before the constructor deletes
 * anything, since restoring depends on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DalviLio.Archivio.MOP.OutlookAddin;
using DalviLio.Archivio.MOP.OutlookAddin.Helper.Legacy;
using Microsoft.Win32;

namespace DalviLioArchivio.Tests.Support
{
    /// <summary>
    /// Starts each test with no stored settings and no servers, and puts the user's registry values
    /// (under Mono in ~/.mono/registry) and server list back afterwards. Tests deriving from it
    /// share one collection, so they never run at the same time.
    /// </summary>
    public abstract class StoredSettingsTestBase : IDisposable
    {
        public const String Collection = "Stored settings";
        private const String ParentKeyPath = @"Software\DalviLio Archivio";
        private const String KeyPath = ParentKeyPath + @"\Multi Outlook Plug-In";

        private readonly Dictionary<String, object> _values = new Dictionary<String, object>();
        private readonly List<Server> _servers;
        /// <summary>
        /// Decides in Dispose whether only the plug-in key or the whole parent key is removed, so a
        /// parent key first created by a test does not stay behind.
        /// </summary>
        private readonly bool _hadParentKey;
        private readonly bool _hadServerList;

        protected StoredSettingsTestBase()
        {
            using (var parentKey = Registry.CurrentUser.OpenSubKey(ParentKeyPath))
                _hadParentKey = parentKey != null;
            using (var key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                // Only named values are captured; a missing key yields an empty snapshot rather
                // than an error.
                foreach (var name in key == null ? new String[0] : key.GetValueNames())
                    _values[name] = key.GetValue(name);
            }
            // A copy, because the live list is cleared next and would otherwise empty the snapshot
            // too.
            _servers = new List<Server>(ServerCollection.Default.Servers);
            // Decides whether Dispose rewrites the server list file or deletes the one a test may
            // have written.
            _hadServerList = File.Exists(ServerListPath);

            // The false argument keeps this from throwing when the key does not exist yet.
            Registry.CurrentUser.DeleteSubKeyTree(KeyPath, false);
            ServerCollection.Default.Servers.Clear();
        }

        protected static String ServerListPath
        {
            get { return Path.Combine(AddinModule.GetAppDataFolderPath(), "ServerList.xml"); }
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(_hadParentKey ? KeyPath : ParentKeyPath, false);
            // With no values captured the key is not recreated, so a key that was absent stays
            // absent.
            if (_values.Count > 0)
            {
                using (var key = Registry.CurrentUser.CreateSubKey(KeyPath))
                {
                    foreach (var value in _values)
                        key.SetValue(value.Key, value.Value);
                }
            }

            ServerCollection.Default.Servers.Clear();
            ServerCollection.Default.Servers.AddRange(_servers);
            // File.Delete does not throw when the file is missing, so the else branch is harmless
            // if no test wrote the list.
            if (_hadServerList)
                ServerCollection.Default.Save();
            else
                File.Delete(ServerListPath);
        }
    }
}
