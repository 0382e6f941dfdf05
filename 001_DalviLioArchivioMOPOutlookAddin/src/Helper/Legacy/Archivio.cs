using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace DalviLio.Archivio.MOP.OutlookAddin.Helper.Legacy
{
    /// <summary>
    /// An archive room with its name in several languages; it shows the name of the language set
    /// through ServerCollection.SetArchiviosLanguage, else the first one.
    /// </summary>
    public class Archivio
    {
        [XmlElement("Name")]
        public List<ArchivioName> Names { get; set; } = new List<ArchivioName>();

        [XmlIgnore]
        public String Language { get; set; }

        public String Name
        {
            get
            {
                var name = Names.FirstOrDefault(n => String.Equals(n.Language, Language, StringComparison.OrdinalIgnoreCase)) ?? Names.FirstOrDefault();
                return name == null ? String.Empty : name.Value;
            }
        }
    }

    public class ArchivioName
    {
        /// <summary>
        /// Two-letter ISO language code, e.g. "en" or "de".
        /// </summary>
        [XmlAttribute]
        public String Language { get; set; }

        [XmlText]
        public String Value { get; set; }
    }
}
