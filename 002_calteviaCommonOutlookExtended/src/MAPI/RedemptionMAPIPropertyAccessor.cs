using System;
using System.Runtime.InteropServices;
using Redemption;
using caltevia.Common.MAPI;
using caltevia.Common.Core;

namespace caltevia.Common.Outlook.Extended.MAPI
{
    /// <summary>
    /// Redemption implementation of IMAPIPropertyAccessor that provides property access via Redemption's _MAPIProp interface.
    /// </summary>
    public class RedemptionMAPIPropertyAccessor : IDisposable, IMAPIPropertyAccessor
    {
        private readonly _MAPIProp _mapiProp;
        private readonly bool _releaseOnDispose;
        private bool _disposed = false;

        /// <summary>
        /// Initializes a new instance of the RedemptionMAPIPropertyAccessor class.
        /// </summary>
        /// <param name="mapiProp">The Redemption _MAPIProp instance to wrap.</param>
        /// <param name="releaseOnDispose">Whether to release the COM object when this accessor is disposed.</param>
        public RedemptionMAPIPropertyAccessor(_MAPIProp mapiProp, bool releaseOnDispose = false)
        {
            // The default of false leaves the COM object owned by the caller. Pass true only when
            // this accessor holds the sole reference.
            _releaseOnDispose = releaseOnDispose;
            _mapiProp = mapiProp;
        }

        /// <summary>
        /// Gets the value of a MAPI property using Redemption's _MAPIProp interface.
        /// </summary>
        /// <param name="propertyDescription">The property description containing the property namespace.</param>
        /// <returns>The property value.</returns>
        public object GetValue(IPropertyDescription propertyDescription)
        {
            // The description's Namespace is the key into Fields, so a null description throws
            // before Redemption is called.
            return _mapiProp.Fields[propertyDescription.Namespace];
        }

        /// <summary>
        /// Sets the value of a MAPI property using Redemption's _MAPIProp interface.
        /// </summary>
        /// <param name="propertyDescription">The property description containing the property namespace.</param>
        /// <param name="value">The new property value.</param>
        public void SetValue(IPropertyDescription propertyDescription, object value)
        {
            _mapiProp.Fields[propertyDescription.Namespace] = value;
        }

        /// <summary>
        /// Attempts to delete a MAPI property using Redemption's _MAPIProp interface.
        /// </summary>
        /// <param name="propertyDescription">The property description containing the property namespace.</param>
        /// <returns>True if the property was successfully deleted; otherwise, false.</returns>
        public bool TryDeleteProperty(IPropertyDescription propertyDescription)
        {
            try
            {
                // Deletion is done by assigning null to the field. Any exception, of any type, is
                // turned into false, so the caller cannot tell why it failed.
                _mapiProp.Fields[propertyDescription.Namespace] = null;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Releases all resources used by the RedemptionMAPIPropertyAccessor.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the RedemptionMAPIPropertyAccessor and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_mapiProp != null && _releaseOnDispose)
                    {
                        // This decrements the runtime callable wrapper's reference count.
                        // Afterwards, no other reference sharing that wrapper may use the object,
                        // including this accessor's own Get and Set methods.
                        COMHelper.ReleaseComObject(_mapiProp);
                    }
                }

                // Set even when nothing was released, so a second Dispose call never releases the
                // object twice.
                _disposed = true;
            }
        }
    }
}
