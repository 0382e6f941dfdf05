// Stands in for the Outlook object model (Microsoft.Office.Interop.Outlook) over the Redemption stand-in's profile store.
namespace Microsoft.Office.Interop.Outlook
{
    using System.Collections.Generic;
    using System.Linq;
    using Redemption;

    public interface _Application
    {
        NameSpace Session { get; }
        Microsoft.Office.Core.LanguageSettings LanguageSettings { get; }
        Explorer ActiveExplorer();
    }

    /// <summary>
    /// Host side: Outlook running on one profile, with one explorer whose selections the host sets.
    /// </summary>
    public class Application : _Application
    {
        private readonly RDOSession _session = new RDOSession();
        private readonly Explorer _explorer = new Explorer();

        public Application(string profileName)
        {
            _session.Logon(profileName);
        }

        public NameSpace Session
        {
            get { return new NameSpace(_session); }
        }

        public Microsoft.Office.Core.LanguageSettings LanguageSettings
        {
            get { return new Microsoft.Office.Core.LanguageSettings(); }
        }

        public Explorer ActiveExplorer()
        {
            // This always returns the same explorer and never null, whereas Outlook's
            // ActiveExplorer gives null when no explorer window is open.
            return _explorer;
        }
    }

    public class NameSpace
    {
        private readonly RDOSession _session;

        internal NameSpace(RDOSession session)
        {
            _session = session;
        }

        public string CurrentProfileName
        {
            get { return _session.ProfileName; }
        }

        public Stores Stores
        {
            get { return new Stores(_session.Stores.Select(s => new Store(s))); }
        }
    }

    public class Explorer
    {
        internal Explorer()
        {
            SetSelection();
            SetAttachmentSelection();
        }

        public Selection Selection { get; private set; }

        public AttachmentSelection AttachmentSelection { get; private set; }

        /// <summary>
        /// Host side: the mails selected in the explorer.
        /// </summary>
        public void SetSelection(params RDOMail[] mails)
        {
            // Every selected item is wrapped as a MailItem, whereas Outlook's Selection holds each
            // item as its own type, such as an AppointmentItem.
            Selection = new Selection(mails.Select(m => new MailItem(m)));
        }

        /// <summary>
        /// Host side: the attachments selected, each at its position in its mail's Attachments.
        /// </summary>
        public void SetAttachmentSelection(params RDOAttachment[] attachments)
        {
            AttachmentSelection = new AttachmentSelection(attachments.Select(a =>
                new MailItem(a.Mail).Attachments[a.Mail.AttachmentList.IndexOf(a) + 1]));
        }
    }

    /// <summary>
    /// Outlook's collections count from 1.
    /// </summary>
    public abstract class OneBasedCollection<T>
    {
        private readonly T[] _items;

        internal OneBasedCollection(IEnumerable<T> items)
        {
            _items = items.ToArray();
        }

        public int Count
        {
            get { return _items.Length; }
        }

        public T this[int index]
        {
            // This takes only a number and throws IndexOutOfRangeException outside 1 to Count,
            // whereas Outlook collections such as Folders also accept a name and report a bad
            // index as a COM error.
            get { return _items[index - 1]; }
        }
    }

    public class Stores : OneBasedCollection<Store>
    {
        internal Stores(IEnumerable<Store> items) : base(items) { }
    }

    public class Folders : OneBasedCollection<MAPIFolder>
    {
        internal Folders(IEnumerable<MAPIFolder> items) : base(items) { }
    }

    public class Attachments : OneBasedCollection<Attachment>
    {
        internal Attachments(IEnumerable<Attachment> items) : base(items) { }
    }

    public class Selection : OneBasedCollection<object>
    {
        internal Selection(IEnumerable<object> items) : base(items) { }
    }

    public class AttachmentSelection : OneBasedCollection<Attachment>
    {
        internal AttachmentSelection(IEnumerable<Attachment> items) : base(items) { }
    }

    public class Store
    {
        private readonly RDOStore _store;

        internal Store(RDOStore store)
        {
            _store = store;
        }

        public string DisplayName
        {
            get { return _store.Name; }
        }

        public MAPIFolder GetRootFolder()
        {
            return new MAPIFolder(_store.RootFolder);
        }
    }

    public class MAPIFolder
    {
        private readonly RDOFolder _folder;

        internal MAPIFolder(RDOFolder folder)
        {
            _folder = folder;
        }

        public string Name
        {
            get { return _folder.Name; }
        }

        public string EntryID
        {
            get { return _folder.EntryID; }
        }

        public string StoreID
        {
            get { return _folder.StoreID; }
        }

        public Folders Folders
        {
            get
            {
                RDOFolders folders = _folder.Folders;
                return new Folders(Enumerable.Range(1, folders.Count).Select(i => new MAPIFolder(folders[i])));
            }
        }
    }

    public class MailItem : IRDOObjectHolder
    {
        private readonly RDOMail _mail;

        internal MailItem(RDOMail mail)
        {
            _mail = mail;
        }

        object IRDOObjectHolder.RDOObject
        {
            get { return _mail; }
        }

        public string EntryID
        {
            get { return _mail.EntryID; }
        }

        public object Parent
        {
            get { return new MAPIFolder((RDOFolder)_mail.Parent); }
        }

        /// <summary>
        /// New Attachment objects on every access, as Outlook's wrappers are.
        /// </summary>
        public Attachments Attachments
        {
            get
            {
                RDOAttachments attachments = _mail.Attachments;
                return new Attachments(Enumerable.Range(1, attachments.Count).Select(i => new Attachment(this, attachments[i], i)));
            }
        }
    }

    public class Attachment : IRDOObjectHolder
    {
        private readonly RDOAttachment _attachment;

        internal Attachment(MailItem parent, RDOAttachment attachment, int index)
        {
            Parent = parent;
            _attachment = attachment;
            Index = index;
        }

        object IRDOObjectHolder.RDOObject
        {
            get { return _attachment; }
        }

        public object Parent { get; private set; }

        public int Index { get; private set; }
    }

    /// <summary>
    /// This lacks Outlook's olCategoryColorNone, which stands for no color.
    /// </summary>
    public enum OlCategoryColor
    {
        olCategoryColorRed = 0,
        olCategoryColorOrange = 1,
        olCategoryColorPeach = 2,
        olCategoryColorYellow = 3,
        olCategoryColorGreen = 4,
        olCategoryColorTeal = 5,
        olCategoryColorOlive = 6,
        olCategoryColorBlue = 7,
        olCategoryColorPurple = 8,
        olCategoryColorMaroon = 9,
        olCategoryColorSteel = 10,
        olCategoryColorDarkSteel = 11,
        olCategoryColorGray = 12,
        olCategoryColorDarkGray = 13,
        olCategoryColorBlack = 14,
        olCategoryColorDarkRed = 15,
        olCategoryColorDarkOrange = 16,
        olCategoryColorDarkPeach = 17,
        olCategoryColorDarkYellow = 18,
        olCategoryColorDarkGreen = 19,
        olCategoryColorDarkTeal = 20,
        olCategoryColorDarkOlive = 21,
        olCategoryColorDarkBlue = 22,
        olCategoryColorDarkPurple = 23,
        olCategoryColorDarkMaroon = 24
    }
}
