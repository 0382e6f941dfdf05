using System.IO;
using System.Reflection;

namespace caltevia.Common.Core
{
    public static class PathHelper
    {
        /// <summary>
        /// The folder of this assembly, which the add-in's files (NLog.config, templates,
        /// Redemption) sit beside.
        /// </summary>
        public static string AssemblyPath
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }
    }
}
