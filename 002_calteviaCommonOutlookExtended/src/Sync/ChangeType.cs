/*
 * Kinds of item change that a folder synchronization can report.
 */
namespace caltevia.Common.Outlook.Extended.Sync
{
	public enum ChangeType
	{
		Unknown,
		Added,
		Modified,
		Deleted
	}
}
