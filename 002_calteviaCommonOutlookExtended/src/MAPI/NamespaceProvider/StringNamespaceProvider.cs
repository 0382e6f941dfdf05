using System;

namespace caltevia.Common.MAPI.NamespaceProvider
{
    /// <summary>
    /// A named property with a string name in a property set.
    /// </summary>
    public class StringNamespaceProvider : INamespaceProvider
    {
        private readonly Guid _propertySet;
        private readonly string _name;

        public StringNamespaceProvider(Guid propertySet, string name)
        {
            _propertySet = propertySet;
            _name = name;
        }

        public string Namespace
        {
            get { return String.Format("http://schemas.microsoft.com/mapi/string/{{{0}}}/{1}", _propertySet.ToString().ToUpperInvariant(), _name); }
        }
    }
}
