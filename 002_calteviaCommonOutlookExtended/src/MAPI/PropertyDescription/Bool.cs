/*
 * A boolean MAPI property, converted on reading through Convert.ChangeType in the base class.
 */
using caltevia.Common.MAPI.NamespaceProvider;

namespace caltevia.Common.MAPI.PropertyDescription
{
    public class Bool : PropertyDescription<bool>
    {
        public Bool(INamespaceProvider namespaceProvider) : base(namespaceProvider) { }
    }
}
