using System;

namespace caltevia.Common.MAPI.NamespaceProvider
{
    /// <summary>
    /// A property by its tag, id and type together.
    /// </summary>
    public class PropertyTagNamespaceProvider : INamespaceProvider
    {
        private readonly int _propertyTag;

        public PropertyTagNamespaceProvider(int propertyTag)
        {
            _propertyTag = propertyTag;
        }

        public string Namespace
        {
            get { return String.Format("http://schemas.microsoft.com/mapi/proptag/0x{0:X8}", _propertyTag); }
        }
    }
}
