/*
 * Reads binary MAPI properties from Redemption objects and turns them into strings through
 * MapiUtilities. Source and change keys are read this way, and a source-key read that succeeds is
 * taken as the test for online mode.
 */
namespace caltevia.Common.Outlook.Extended.Extensions
{
    using System;
    using System.Linq;
    
    using Redemption;

    public static class MapiPropExtensions
    {
        public static bool IsInOnlineMode(this _MAPIProp mapiProp)
        {
            try
            {
                // Any exception from reading the source key makes this return false, not only a
                // missing property.
                mapiProp.GetSourceKey();
                return true;
            }
            catch
            {
                return false;
            }            
        }

        public static string GetSourceKey(this _MAPIProp mapiProp)
        {
            return mapiProp.GetBinaryMapiPropertyAsString(MapiPropertyTags.PidTagSourceKey);
        }

        public static string GetChangeKey(this _MAPIProp mapiProp)
        {
            return mapiProp.GetBinaryMapiPropertyAsString(MapiPropertyTags.PidTagChangeKey);
        }

        /// <summary>
        /// Gets binary MAPI property marked as System.Byte[] and converts it into string
        /// </summary>
        /// <param name="mapiProp"></param>
        /// <param name="propTag"></param>
        /// <returns></returns>
        public static string GetBinaryMapiPropertyAsString(this _MAPIProp mapiProp, object propTag)
        {
            return MapiUtilities.ByteArrayToString(mapiProp.GetBinaryMapiProperty(propTag));
        }

        public static byte[] GetBinaryMapiProperty(this _MAPIProp mapiProp, object propTag)
        {
            // get_Fields returns the binary value as an object array. Each element must be a boxed
            // byte, or Cast<byte> throws when the array is built.
            object[] objArray = (object[]) mapiProp.get_Fields(propTag);
            return objArray.Cast<byte>().ToArray();
        }
    }
}
