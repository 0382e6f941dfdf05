// Stands in for Redemption's property access and messages: one XML file a message, fields by DASL name, attachments inline.
namespace Redemption
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Xml.Linq;

    public enum redDeleteFlags
    {
        dfHardDelete
    }

    public enum rdoSaveAsType
    {
        olMSG = 3
    }

    public interface IRDOEncryptedMessage
    {
        RDOMail GetDecryptedMessage();
    }

    /// <summary>
    /// Properties by property tag (0x0037001F or its DASL form) or by DASL name; binary values are
    /// given as object[] of bytes, absent ones as null.
    /// </summary>
    public abstract class _MAPIProp
    {
        internal const string Tag = "http://schemas.microsoft.com/mapi/proptag/0x";
        internal const string SourceKey = Tag + "65E00102";
        internal const string ChangeKey = Tag + "65E20102";

        internal bool Online { get; set; }

        public RDOFields Fields
        {
            get { return new RDOFields(this); }
        }

        public object get_Fields(object propTag)
        {
            return Read(propTag);
        }

        internal object Read(object name)
        {
            string key = Key(name);
            // Only objects opened online show their source and change keys.
            if (!Online && (key == SourceKey || key == ChangeKey))
                throw new COMException("Not available on a cached object.", MAPIUtils.NotFound);
            object value = Raw(key);
            return value == null ? null : Boxed(value);
        }

        internal abstract object Raw(string key);

        internal abstract void Write(string key, object value);

        internal static string Key(object name)
        {
            if (name is int)
                return Tag + ((int)name).ToString("X8");
            var text = (string)name;
            return text.StartsWith(Tag, StringComparison.OrdinalIgnoreCase)
                ? Tag + Convert.ToInt32(text.Substring(Tag.Length), 16).ToString("X8") : text;
        }

        internal static object Boxed(object value)
        {
            var bytes = value as byte[];
            return bytes != null ? bytes.Cast<object>().ToArray() : value;
        }
    }

    /// <summary>
    /// Setting null deletes the property.
    /// </summary>
    public class RDOFields
    {
        private readonly _MAPIProp _prop;

        internal RDOFields(_MAPIProp prop)
        {
            _prop = prop;
        }

        public object this[object name]
        {
            get { return _prop.Read(name); }
            set { _prop.Write(_MAPIProp.Key(name), value); }
        }
    }

    /// <summary>
    /// Changes stay in memory until Save, which gives a new source key once and a new change key
    /// every time.
    /// </summary>
    public class RDOMail : _MAPIProp
    {
        private const string SubjectTag = Tag + "0037001F";
        private const string ClassTag = Tag + "001A001F";
        private const string SenderTag = Tag + "0C1F001F";
        private const string SentTag = Tag + "00390040";
        private const string ModifiedTag = Tag + "30080040";
        private const string Keywords = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/Keywords";

        private readonly Dictionary<string, object> _fields = new Dictionary<string, object>();

        internal RDOMail(RDOSession session, string location, bool online)
        {
            Session = session;
            Location = location;
            Online = online;
            AttachmentList = new List<RDOAttachment>();
            string file = session.FullPath(location);
            if (File.Exists(file))
                Load(XElement.Load(file));
        }

        internal string Location { get; private set; }

        internal bool Hidden { get; set; }

        internal List<RDOAttachment> AttachmentList { get; private set; }

        internal DateTime LastModificationTime
        {
            get { return (DateTime?)Raw(ModifiedTag) ?? default(DateTime); }
        }

        public RDOSession Session { get; private set; }

        public string EntryID
        {
            get { return MAPIUtils.Encode(Location); }
        }

        public object Parent
        {
            get { return Session.OpenFolder(Location.Substring(0, Location.LastIndexOf('/')), Online); }
        }

        public string MessageClass
        {
            get { return (string)Raw(ClassTag); }
            set { Write(ClassTag, value); }
        }

        public string Subject
        {
            get { return (string)Raw(SubjectTag); }
            set { Write(SubjectTag, value); }
        }

        public string SenderEmailAddress
        {
            get { return (string)Raw(SenderTag); }
            set { Write(SenderTag, value); }
        }

        public DateTime SentOn
        {
            get { return (DateTime?)Raw(SentTag) ?? default(DateTime); }
            set { Write(SentTag, value); }
        }

        /// <summary>
        /// The categories as one string, "; " between them; null when there are none.
        /// </summary>
        public string Categories
        {
            get { return (string)Raw(Keywords); }
            set { Write(Keywords, value); }
        }

        public RDOAttachments Attachments
        {
            get { return new RDOAttachments(this); }
        }

        public void Save()
        {
            if (!_fields.ContainsKey(SourceKey))
                _fields[SourceKey] = Guid.NewGuid().ToByteArray();
            _fields[ChangeKey] = Guid.NewGuid().ToByteArray();
            _fields[ModifiedTag] = DateTime.UtcNow;
            ToXml().Save(Session.FullPath(Location));
        }

        public void Delete(redDeleteFlags flags)
        {
            File.Delete(Session.FullPath(Location));
        }

        /// <summary>
        /// Whatever the type, the file is the stand-in's own message format: the message's XML.
        /// </summary>
        public void SaveAs(string path, object type)
        {
            ToXml().Save(path);
        }

        internal override object Raw(string key)
        {
            object value;
            return _fields.TryGetValue(key, out value) ? value : null;
        }

        internal override void Write(string key, object value)
        {
            var boxed = value as object[];
            if (value == null)
                _fields.Remove(key);
            else
                _fields[key] = boxed != null ? boxed.Cast<byte>().ToArray() : value;
        }

        private void Load(XElement message)
        {
            Hidden = (bool?)message.Attribute("hidden") ?? false;
            foreach (XElement field in message.Elements("field"))
                _fields[Key((string)field.Attribute("name"))] = Parse((string)field.Attribute("type"), field);
            foreach (XElement attachment in message.Elements("attachment"))
                AttachmentList.Add(new RDOAttachment(this, (string)attachment.Attribute("name"), Convert.FromBase64String(attachment.Value)));
        }

        private XElement ToXml()
        {
            return new XElement("message", Hidden ? new XAttribute("hidden", true) : null,
                _fields.Select(f => new XElement("field", new XAttribute("name", f.Key), new XAttribute("type", TypeName(f.Value)),
                    f.Value is byte[] ? MAPIUtils.Hex(f.Value) : f.Value)),
                AttachmentList.Select(a => new XElement("attachment", new XAttribute("name", a.FileName), Convert.ToBase64String(a.Data))));
        }

        /// <summary>
        /// Only string, bool, int, DateTime and byte[] values can be written out here; a field set
        /// to any other type, such as a double or a string array, makes Save and SaveAs throw
        /// NotSupportedException, where Redemption keeps such values as their MAPI types.
        /// </summary>
        private static string TypeName(object value)
        {
            return value is string ? "string" : value is bool ? "bool" : value is int ? "int" : value is DateTime ? "date"
                : value is byte[] ? "binary" : throw new NotSupportedException("Unsupported property type " + value.GetType());
        }

        private static object Parse(string type, XElement field)
        {
            switch (type)
            {
                case "bool": return (bool)field;
                case "int": return (int)field;
                case "date": return (DateTime)field;
                case "binary": return MAPIUtils.Unhex(field.Value);
                default: return field.Value;
            }
        }
    }

    /// <summary>
    /// The message's attachments, counted from 1; added ones are kept from the message's next Save.
    /// </summary>
    public class RDOAttachments
    {
        private readonly RDOMail _mail;

        internal RDOAttachments(RDOMail mail)
        {
            _mail = mail;
        }

        public int Count
        {
            get { return _mail.AttachmentList.Count; }
        }

        public RDOAttachment this[int index]
        {
            get { return _mail.AttachmentList[index - 1]; }
        }

        /// <summary>
        /// Only a file path is taken here, and the attachment is named after the file; Redemption's
        /// Add also takes optional type, position and display name and accepts a message or other
        /// object as its source.
        /// </summary>
        public RDOAttachment Add(string source)
        {
            var attachment = new RDOAttachment(_mail, Path.GetFileName(source), File.ReadAllBytes(source));
            _mail.AttachmentList.Add(attachment);
            return attachment;
        }
    }

    public class RDOAttachment
    {
        internal RDOAttachment(RDOMail mail, string fileName, byte[] data)
        {
            Mail = mail;
            FileName = fileName;
            Data = data;
        }

        internal RDOMail Mail { get; private set; }

        internal byte[] Data { get; private set; }

        public string FileName { get; private set; }

        public void SaveAsFile(string path)
        {
            File.WriteAllBytes(path, Data);
        }
    }
}
