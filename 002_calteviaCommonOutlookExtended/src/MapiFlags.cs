/*
 * Flag constants for opening MAPI objects. Each value is a single distinct bit, so several flags
 * can be OR-ed into one argument.
 */
namespace caltevia.Common.Outlook.Extended
{
	public static class MapiFlags
	{
		// taken from here:
		// https://msdn.microsoft.com/en-us/library/microsoft.office.interop.outlook.items.find(v=office.16).aspx?f=255&MSPPError=-2147217396

		public const int BestAccess = 16;
		public const int CacheOnly = 16384;
		public const int DeferredErrors = 8;
		public const int Modify = 1;
		public const int NoCache = 512;
		public const int ShowSoftDeletes = 2;
	}
}
