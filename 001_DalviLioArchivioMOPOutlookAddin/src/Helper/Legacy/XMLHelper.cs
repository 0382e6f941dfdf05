using System.IO;
using System.Xml.Serialization;
using caltevia.Common.Core;

namespace DalviLio.Archivio.MOP.OutlookAddin.Helper.Legacy
{
    public static class XMLHelper
    {
        private const string ArchivioTemplateFilename = "ServerTemplate.xml";

        /// <summary>
        /// The server template shipped next to the assembly.
        /// </summary>
        public static string ArchivioTemplateFile
        {
            get { return Path.Combine(PathHelper.AssemblyPath, ArchivioTemplateFilename); }
        }

        /// <summary>
        /// Returns null when the file is missing; a file that cannot be read throws.
        /// </summary>
        public static T Deserialize<T>(string path) where T : class
        {
            if (!File.Exists(path))
            {
                return null;
            }
            using (var stream = File.OpenRead(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        /// <summary>
        /// Replaces the file if it exists.
        /// </summary>
        public static void Serialize<T>(string path, T value)
        {
            using (var stream = File.Create(path))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
            }
        }
    }
}
