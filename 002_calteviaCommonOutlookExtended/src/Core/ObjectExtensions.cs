/*
 * Lets any object release itself as a COM object through COMHelper.
 */
namespace caltevia.Common.Core
{
    public static class ObjectExtensions
    {
        public static void ReleaseComObject(this object comObject)
        {
            COMHelper.ReleaseComObject(comObject);
        }
    }
}
