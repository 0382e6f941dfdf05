using System.IO;
using caltevia.Common.Core;
using DalviLio.Archivio.MOP.OutlookAddin.Helper.Legacy;

namespace DalviLio.Archivio.MOP.OutlookAddin.Helper
{
    /// <summary>
    /// Settings read once from Configuration.xml next to the assembly; without that file the
    /// defaults below apply.
    /// </summary>
    public class XmlConfiguration
    {
        #region Private Fields

        private const string ConfigurationFilename = "Configuration.xml";

        private static XmlConfiguration _instance;

        #endregion

        public XmlConfiguration()
        {
            IsCheckForValidColumnRowLengthEnabled = true;
        }

        public static XmlConfiguration Instance
        {
            get
            {
                if (_instance == null)
                {
                    string path = Path.Combine(PathHelper.AssemblyPath, ConfigurationFilename);
                    _instance = XMLHelper.Deserialize<XmlConfiguration>(path) ?? new XmlConfiguration();
                }
                return _instance;
            }
        }

        /// <summary>
        /// When on, a folder's item table row that does not hold exactly the requested columns
        /// stops the folder upload instead of being read at the wrong positions.
        /// </summary>
        public bool IsCheckForValidColumnRowLengthEnabled { get; set; }
    }
}
