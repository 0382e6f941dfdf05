// Stands in for Redemption's MAPIUtils: binary values as hex strings and back; also the stand-in's ID coding.
namespace Redemption
{
    using System;
    using System.Collections;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

    [Guid("4A5E947E-C407-4DCC-A0B5-5658E457153B")]
    public class MAPIUtils : IUnknown
    {
        /// <summary>
        /// MAPI_E_NOT_FOUND, given for an absent value.
        /// </summary>
        internal const int NotFound = -2147221233;

        /// <summary>
        /// Takes byte[] or object[] of bytes.
        /// </summary>
        public string HrArrayToString(object value)
        {
            return Hex(value);
        }

        public object HrStringToArray(string value)
        {
            return _MAPIProp.Boxed(Unhex(value));
        }

        internal static string Hex(object bytes)
        {
            return bytes == null ? null : BitConverter.ToString(((IEnumerable)bytes).Cast<byte>().ToArray()).Replace("-", "");
        }

        internal static byte[] Unhex(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
        }

        /// <summary>
        /// Entry and store IDs are the UTF-8 bytes of the item's path within the profile.
        /// </summary>
        internal static string Encode(string location)
        {
            return Hex(Encoding.UTF8.GetBytes(location));
        }

        internal static string Decode(string id)
        {
            return Encoding.UTF8.GetString(Unhex(id));
        }
    }
}
