// Stands in for Redemption's RDOSession, its categories and the loader's IUnknown, over a profile store on disk.
namespace Redemption
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Xml.Linq;

    /// <summary>
    /// Every class that RedemptionLoader may create implements this and carries its class ID.
    /// </summary>
    public interface IUnknown
    {
    }

    /// <summary>
    /// The Outlook stand-in's objects hand out the Redemption object they wrap.
    /// </summary>
    internal interface IRDOObjectHolder
    {
        object RDOObject { get; }
    }

    public enum rdoDefaultFolders
    {
        olFolderInbox = 6
    }

    /// <summary>
    /// The environment variable REDEMPTION_PROFILES names the folder of profiles. A profile is a
    /// folder in it, each of its subfolders a store, folders are folders, messages XML files.
    /// </summary>
    [Guid("29AB7A12-B531-450E-8F7A-EA94C2F3C05F")]
    public class RDOSession : IUnknown
    {
        private string _profilePath;

        public string ProfileName { get; private set; }

        public RDOCategories Categories
        {
            get { return new RDOCategories(Path.Combine(_profilePath, "categories.xml")); }
        }

        /// <summary>
        /// The stores in the order of their names; the first one is the default store.
        /// </summary>
        internal RDOExchangeMailboxStore[] Stores
        {
            get
            {
                return Directory.GetDirectories(_profilePath).Select(Path.GetFileName)
                    .OrderBy(n => n, StringComparer.Ordinal)
                    .Select(n => new RDOExchangeMailboxStore(this, n)).ToArray();
            }
        }

        public void Logon(object profileName = null, object password = null, object showDialog = null,
            object newSession = null, object parentWindowHandle = null, object noMailbox = null)
        {
            string path = Path.Combine(Environment.GetEnvironmentVariable("REDEMPTION_PROFILES") ?? "", (string)profileName);
            if (!Directory.Exists(path))
                throw new COMException(String.Format("Profile '{0}' not found.", profileName), MAPIUtils.NotFound);
            _profilePath = path;
            ProfileName = (string)profileName;
        }

        public RDOFolder GetDefaultFolder(rdoDefaultFolders folderType)
        {
            // The default folder of a type is the first store's folder named by the type without
            // its "olFolder" prefix (olFolderInbox: "Inbox").
            return OpenFolder(Stores[0].Name + "/" + folderType.ToString().Substring("olFolder".Length), false);
        }

        public RDOFolder GetFolderFromID(string entryID, object storeID = null, object flags = null)
        {
            return OpenFolder(MAPIUtils.Decode(entryID), IsOnline(flags));
        }

        public RDOMail GetMessageFromID(string entryID, object storeID = null, object flags = null)
        {
            string location = MAPIUtils.Decode(entryID);
            if (!File.Exists(FullPath(location)))
                throw new COMException("Message not found.", MAPIUtils.NotFound);
            return new RDOMail(this, location, IsOnline(flags));
        }

        public RDOStore GetStoreFromID(string storeID)
        {
            return Stores.First(s => s.StoreID == storeID);
        }

        public object GetRDOObjectFromOutlookObject(object outlookObject)
        {
            return ((IRDOObjectHolder)outlookObject).RDOObject;
        }

        internal RDOFolder2 OpenFolder(string location, bool online)
        {
            if (!Directory.Exists(FullPath(location)))
                throw new COMException("Folder not found.", MAPIUtils.NotFound);
            return new RDOFolder2(this, location, online);
        }

        internal string FullPath(string location)
        {
            return Path.Combine(_profilePath, location.Replace('/', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// Opened with the no-cache flag (0x200) an object is online and shows source and change keys.
        /// </summary>
        private static bool IsOnline(object flags)
        {
            return flags is int && ((int)flags & 0x200) != 0;
        }
    }

    /// <summary>
    /// The profile's categories, kept in one XML file of the profile and read anew on each call.
    /// </summary>
    public class RDOCategories
    {
        private readonly string _file;

        internal RDOCategories(string file)
        {
            _file = file;
        }

        /// <summary>
        /// Null when the profile has no category of that name.
        /// </summary>
        public RDOCategory this[string name]
        {
            get { return Load().Elements().Any(e => Matches(e, name)) ? new RDOCategory(this, name) : null; }
        }

        public RDOCategory Add(string name, object color, object shortcutKey = null)
        {
            XElement categories = Load();
            categories.Add(new XElement("category", new XAttribute("name", name), new XAttribute("color", Convert.ToInt32(color))));
            categories.Save(_file);
            return new RDOCategory(this, name);
        }

        internal void Remove(string name)
        {
            XElement categories = Load();
            categories.Elements().Where(e => Matches(e, name)).Remove();
            categories.Save(_file);
        }

        private XElement Load()
        {
            return File.Exists(_file) ? XElement.Load(_file) : new XElement("categories");
        }

        private static bool Matches(XElement category, string name)
        {
            return String.Equals((string)category.Attribute("name"), name, StringComparison.OrdinalIgnoreCase);
        }
    }

    public class RDOCategory
    {
        private readonly RDOCategories _categories;
        private readonly string _name;

        internal RDOCategory(RDOCategories categories, string name)
        {
            _categories = categories;
            _name = name;
        }

        public void Delete()
        {
            _categories.Remove(_name);
        }
    }
}
