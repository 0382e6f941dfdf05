namespace caltevia.Common.MAPI
{
    /// <summary>
    /// Reads and writes MAPI properties of one item, whatever library opened it.
    /// </summary>
    public interface IMAPIPropertyAccessor
    {
        object GetValue(IPropertyDescription propertyDescription);

        void SetValue(IPropertyDescription propertyDescription, object value);

        bool TryDeleteProperty(IPropertyDescription propertyDescription);
    }
}
