using System.Linq;
using caltevia.Common.MAPI.NamespaceProvider;

namespace caltevia.Common.MAPI.PropertyDescription
{
    public class Bytes : PropertyDescription<byte[]>
    {
        public Bytes(INamespaceProvider namespaceProvider) : base(namespaceProvider) { }

        /// <summary>
        /// Redemption gives binary values as an object array of boxed bytes.
        /// </summary>
        protected override byte[] ConvertFromStoredValue(object storedValue)
        {
            var objects = storedValue as object[];
            return objects != null ? objects.Cast<byte>().ToArray() : (byte[])storedValue;
        }
    }
}
