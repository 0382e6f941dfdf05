// Stands in for Office's shared library (Microsoft.Office.Core): the language settings that Outlook reports.
namespace Microsoft.Office.Core
{
    using System.Globalization;

    public enum MsoAppLanguageID
    {
        msoLanguageIDUI
    }

    public class LanguageSettings
    {
        /// <summary>
        /// Answers the process's UI culture.
        /// </summary>
        public int get_LanguageID(MsoAppLanguageID id)
        {
            return CultureInfo.CurrentUICulture.LCID;
        }
    }
}
