/*
 * Reads, writes and deletes typed MAPI properties on any Redemption object. Each method wraps the
 * object in a short-lived RedemptionMAPIPropertyAccessor and hands the work to a
 * PropertyDescription, which decides how the value is read, converted and stored.
 */
namespace caltevia.Common.Outlook.Extended.MAPI
{
    using caltevia.Common.Core;
    using caltevia.Common.MAPI;

    using Redemption;

    public static class RedemptionMAPIPropertyExtensions
    {
        public static T GetValue<T>(this _MAPIProp mapiPropItem, PropertyDescription<T> propertyDescription)
        {
            // Each call builds its own accessor with false as the second argument and disposes it
            // on return. HiddenSettingsMailItem passes true instead.
            using (var propertyAccessor = new RedemptionMAPIPropertyAccessor(mapiPropItem, false))
            {
                return propertyDescription.GetValue(propertyAccessor);
            }
        }

        /// <summary>
        /// The Try variants return the boolean that the PropertyDescription reports, and do not
        /// throw on their own.
        /// </summary>
        public static bool TryGetValue<T>(this _MAPIProp mapiPropItem, PropertyDescription<T> propertyDescription, out T value)
        {
            using (var propertyAccessor = new RedemptionMAPIPropertyAccessor(mapiPropItem, false))
            {
                return propertyDescription.TryGetValue(propertyAccessor, out value);
            }
        }

        public static void SetValue<T>(this _MAPIProp mapiPropItem, PropertyDescription<T> propertyDescription, T value)
        {
            using (var propertyAccessor = new RedemptionMAPIPropertyAccessor(mapiPropItem, false))
            {
                propertyDescription.SetValue(propertyAccessor, value);
            }
        }

        public static bool TryDeleteValue<T>(this _MAPIProp mapiPropItem, PropertyDescription<T> propertyDescription)
        {
            using (var propertyAccessor = new RedemptionMAPIPropertyAccessor(mapiPropItem, false))
            {
                return propertyDescription.TryDelete(propertyAccessor);
            }
        }
    }
}
