/*
 * Records a change the caller made itself, by source key and change key; a null change key marks a
 * deletion.
 */
using System.Runtime.Serialization;

namespace caltevia.Common.Outlook.Extended.Sync
{
	[DataContract]
	public class PostSyncChangeInfo
	{
		[DataMember]
		public string SourceKey { get; private set; }
		[DataMember]
		public string ChangeKey { get; private set; }
		internal PostSyncChangeInfo(string sourceKey, string changeKey)
		{
			SourceKey = sourceKey;
			ChangeKey = changeKey;
		}
	}
}
