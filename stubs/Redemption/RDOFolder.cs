// Stands in for Redemption's folders, their items and MAPI tables: a folder is a directory, a message an XML file in it.
namespace Redemption
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;

    public interface IRDOFolder
    {
        RDOItems HiddenItems { get; }
    }

    /// <summary>
    /// Location is the folder's path within the profile, the store's name first; its entry ID and
    /// its source key are that path's bytes.
    /// </summary>
    public class RDOFolder : _MAPIProp, IRDOFolder
    {
        internal RDOFolder(RDOSession session, string location, bool online)
        {
            Session = session;
            Location = location;
            Online = online;
        }

        internal string Location { get; private set; }

        public RDOSession Session { get; private set; }

        public string Name
        {
            get { return Location.Substring(Location.LastIndexOf('/') + 1); }
        }

        public string EntryID
        {
            get { return MAPIUtils.Encode(Location); }
        }

        public string StoreID
        {
            get { return MAPIUtils.Encode(Location.Split('/')[0]); }
        }

        public RDOFolders Folders
        {
            get { return new RDOFolders(this); }
        }

        public RDOItems Items
        {
            get { return new RDOItems(this, false); }
        }

        public RDOItems HiddenItems
        {
            get { return new RDOItems(this, true); }
        }

        /// <summary>
        /// The saved messages in the order of their file names, opened as the folder is.
        /// </summary>
        internal RDOMail[] Messages(bool hidden)
        {
            return Directory.GetFiles(Session.FullPath(Location), "*.xml").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => new RDOMail(Session, Location + "/" + Path.GetFileName(f), Online))
                .Where(m => m.Hidden == hidden).ToArray();
        }

        internal override object Raw(string key)
        {
            return key == SourceKey ? MAPIUtils.Unhex(EntryID) : null;
        }

        internal override void Write(string key, object value)
        {
            throw new NotSupportedException("The stand-in keeps no folder properties.");
        }
    }

    public class RDOFolder2 : RDOFolder
    {
        internal RDOFolder2(RDOSession session, string location, bool online) : base(session, location, online) { }

        public RDOFolderSynchronizer ExchangeSynchronizer
        {
            get { return new RDOFolderSynchronizer(this); }
        }
    }

    /// <summary>
    /// Subfolders in the order of their names, counted from 1.
    /// </summary>
    public class RDOFolders
    {
        private readonly RDOFolder _parent;

        internal RDOFolders(RDOFolder parent)
        {
            _parent = parent;
        }

        private string[] Names
        {
            get
            {
                return Directory.GetDirectories(_parent.Session.FullPath(_parent.Location)).Select(Path.GetFileName)
                    .OrderBy(n => n, StringComparer.Ordinal).ToArray();
            }
        }

        public int Count
        {
            get { return Names.Length; }
        }

        public RDOFolder this[int index]
        {
            get { return Open(Names[index - 1]); }
        }

        public RDOFolder Add(string name, object type = null)
        {
            string path = _parent.Session.FullPath(_parent.Location + "/" + name);
            if (Directory.Exists(path))
                throw new COMException(String.Format("Folder '{0}' exists.", name));
            Directory.CreateDirectory(path);
            return Open(name);
        }

        private RDOFolder Open(string name)
        {
            return new RDOFolder2(_parent.Session, _parent.Location + "/" + name, _parent.Online);
        }
    }

    /// <summary>
    /// A folder's messages or its hidden messages, counted from 1.
    /// </summary>
    public class RDOItems
    {
        private readonly RDOFolder _folder;
        private readonly bool _hidden;

        internal RDOItems(RDOFolder folder, bool hidden)
        {
            _folder = folder;
            _hidden = hidden;
        }

        public int Count
        {
            get { return _folder.Messages(_hidden).Length; }
        }

        // Named apart from the Item method below.
        [System.Runtime.CompilerServices.IndexerName("ItemAt")]
        public RDOMail this[int index]
        {
            get { return _folder.Messages(_hidden)[index - 1]; }
        }

        public MAPITable MAPITable
        {
            get { return new MAPITable(_folder.Messages(_hidden)); }
        }

        /// <summary>
        /// The first message with that subject, or null.
        /// </summary>
        public RDOMail Item(string subject)
        {
            return _folder.Messages(_hidden).FirstOrDefault(m => m.Subject == subject);
        }

        /// <summary>
        /// A new message of the class given (IPM.Note when none); it is written on its first Save.
        /// </summary>
        public RDOMail Add(object type = null)
        {
            var mail = new RDOMail(_folder.Session, _folder.Location + "/" + Guid.NewGuid().ToString("N") + ".xml", _folder.Online);
            mail.Hidden = _hidden;
            mail.MessageClass = type as string ?? "IPM.Note";
            return mail;
        }
    }

    /// <summary>
    /// Rows of messages with the columns asked for: "EntryID", DASL names or property tags.
    /// </summary>
    [Guid("A6931B16-90FA-4D69-A49F-3ABFA2C04060")]
    public class MAPITable : IUnknown
    {
        private readonly RDOMail[] _rows;
        private string[] _columns = new string[0];
        private int _position;

        public MAPITable() : this(new RDOMail[0]) { }

        internal MAPITable(RDOMail[] rows)
        {
            _rows = rows;
        }

        public string Columns
        {
            get { return String.Join(",", _columns); }
            set { _columns = value.Split(',').Select(c => c.Trim()).ToArray(); }
        }

        public int RowCount
        {
            get { return _rows.Length; }
        }

        public void GoToFirst()
        {
            _position = 0;
        }

        /// <summary>
        /// Up to count rows from the current one on, as object[] of object[]; an absent value is
        /// MAPI_E_NOT_FOUND.
        /// </summary>
        public object GetRows(int count)
        {
            object[] rows = _rows.Skip(_position).Take(count)
                .Select(m => (object)_columns.Select(c => Cell(m, c)).ToArray()).ToArray();
            _position += rows.Length;
            return rows;
        }

        private static object Cell(RDOMail mail, string column)
        {
            object value = String.Equals(column, "EntryID", StringComparison.OrdinalIgnoreCase)
                ? MAPIUtils.Unhex(mail.EntryID) : mail.Raw(_MAPIProp.Key(column));
            return value == null ? MAPIUtils.NotFound : _MAPIProp.Boxed(value);
        }
    }
}
