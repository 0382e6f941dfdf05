using System;
using caltevia.Common.MAPI.NamespaceProvider;

namespace caltevia.Common.MAPI
{
    /// <summary>
    /// A MAPI property of type T. The stored value is converted to T on reading.
    /// </summary>
    public abstract class PropertyDescription<T> : IPropertyDescription
    {
        /// <summary>
        /// MAPI_E_NOT_FOUND, which MAPI gives in place of a value that is not set.
        /// </summary>
        private const int MAPI_E_NOT_FOUND = -2147221233;

        private readonly INamespaceProvider _namespaceProvider;

        protected PropertyDescription(INamespaceProvider namespaceProvider)
        {
            _namespaceProvider = namespaceProvider;
        }

        public string Namespace
        {
            get { return _namespaceProvider.Namespace; }
        }

        public T GetValue(IMAPIPropertyAccessor accessor)
        {
            T value;
            if (!TryGetValue(accessor, out value))
            {
                throw new InvalidOperationException(String.Format("The property '{0}' is not set.", Namespace));
            }
            return value;
        }

        /// <summary>
        /// False where the property is not set; the library may answer null, MAPI_E_NOT_FOUND or
        /// an exception for that.
        /// </summary>
        public bool TryGetValue(IMAPIPropertyAccessor accessor, out T value)
        {
            value = default(T);
            object storedValue;
            try
            {
                storedValue = accessor.GetValue(this);
            }
            catch (Exception)
            {
                return false;
            }
            if (storedValue == null || (storedValue is int && (int)storedValue == MAPI_E_NOT_FOUND))
            {
                return false;
            }
            value = ConvertFromStoredValue(storedValue);
            return true;
        }

        public void SetValue(IMAPIPropertyAccessor accessor, T value)
        {
            accessor.SetValue(this, value);
        }

        public bool TryDelete(IMAPIPropertyAccessor accessor)
        {
            return accessor.TryDeleteProperty(this);
        }

        protected virtual T ConvertFromStoredValue(object storedValue)
        {
            return (T)Convert.ChangeType(storedValue, typeof(T));
        }
    }
}
