/*
 * MAPI property tags that read an item's source key and change key.
 */
namespace caltevia.Common.Outlook.Extended
{
	public static class MapiPropertyTags
	{
		public const int PidTagSourceKey = 0x65E00102;
		public const int PidTagChangeKey = 0x65E20102;
	}
}
