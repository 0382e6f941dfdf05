/*
 * Opens a Redemption RDO session logged on to the same MAPI profile that the running Outlook
 * instance uses, taking the profile name from Outlook's session.
 */
using System.Reflection;
using caltevia.Common.Core;
using _NameSpace = Microsoft.Office.Interop.Outlook.NameSpace;
using _Application = Microsoft.Office.Interop.Outlook._Application;

namespace caltevia.Common.Outlook.Extended.Extensions
{
    public static class ApplicationExtensions
    {
        public static Redemption.RDOSession GetRDOSession(this _Application outlookApp)
        {
            _NameSpace namespaceMapi = null;
            Redemption.RDOSession session = null;
            try
            {
                namespaceMapi = outlookApp.Session;
                session = Redemption.RedemptionLoader.CreateRDOSession();
                // Only the profile name is given; the other logon arguments stay Missing.Value. If
                // logon fails, the session is released and the exception rethrown, so the caller
                // owns a session only when one is returned.
                session.Logon(namespaceMapi.CurrentProfileName, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                              Missing.Value);
                return session;
            }
            catch
            {
                session.ReleaseComObject();
                throw;
            }
            finally
            {
                // The Outlook NameSpace is released on success as well as on failure.
                namespaceMapi.ReleaseComObject();
            }
        }
    }
}
