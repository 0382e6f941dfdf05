/*
 * Converts between binary MAPI values and their string form through a Redemption MAPIUtils object.
 * The object is created for each call and released when the call ends.
 */
namespace caltevia.Common.Outlook.Extended
{
    using caltevia.Common.Core;

    using Redemption;

    public static class MapiUtilities
    {
        public static string ByteArrayToString(object source)
        {
            using (var disposables = new COMHelper())
            {
                MAPIUtils MAPIUtilsProvider = RedemptionLoader.CreateMAPIUtils();
                disposables.Add(MAPIUtilsProvider);

                // Nothing is cached: each conversion loads a fresh MAPIUtils through
                // RedemptionLoader, so the two methods share no state.
                return MAPIUtilsProvider.HrArrayToString(source);
            }
        }

        public static object StringToByteArray(string source)
        {
            using (var disposables = new COMHelper())
            {
                MAPIUtils MAPIUtilsProvider = RedemptionLoader.CreateMAPIUtils();
                disposables.Add(MAPIUtilsProvider);

                return MAPIUtilsProvider.HrStringToArray(source);
            }
        }
    }
}
