/*
 * Supplies the DASL name under which a property is read and written.
 */
namespace caltevia.Common.MAPI.NamespaceProvider
{
    public interface INamespaceProvider
    {
        string Namespace { get; }
    }
}
