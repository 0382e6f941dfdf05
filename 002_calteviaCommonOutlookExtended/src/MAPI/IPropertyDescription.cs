namespace caltevia.Common.MAPI
{
    public interface IPropertyDescription
    {
        /// <summary>
        /// The DASL name of the property, the key under which accessors read and write it.
        /// </summary>
        string Namespace { get; }
    }
}
