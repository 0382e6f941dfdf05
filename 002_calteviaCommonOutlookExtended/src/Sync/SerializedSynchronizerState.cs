/*
 * Bundles the post-sync change list and the native ICS sync data into the string cookie that
 * SynchronizerBase hands out and reads back. Serialize writes the object with
 * DataContractSerializer and Base64-encodes the bytes. Deserialize reverses both steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace caltevia.Common.Outlook.Extended.Sync
{
	[DataContract]
	internal class SerializedSynchronizerState
	{
		[DataMember]
		internal List<PostSyncChangeInfo> PostSyncChangeInfos { get; private set; }
		[DataMember]
		internal string SyncCookie { get; private set; }

		internal SerializedSynchronizerState(IEnumerable<PostSyncChangeInfo> postSyncChangeInfos, string syncCookie)
		{
			// ToList makes a new list, so later changes to the source collection don't reach the
			// saved state.
			PostSyncChangeInfos = postSyncChangeInfos.ToList();
			SyncCookie = syncCookie;
		}

		internal string Serialize()
		{
			using (var memoryStream = new MemoryStream())
			{
				var dcs = new DataContractSerializer(typeof(SerializedSynchronizerState));
				dcs.WriteObject(memoryStream, this);
				return Convert.ToBase64String(memoryStream.ToArray());
			}
		}

		internal static SerializedSynchronizerState Deserialize(string source)
		{
			// Convert.FromBase64String throws FormatException when the cookie is not valid Base64.
			using (var memoryStream = new MemoryStream(Convert.FromBase64String(source)))
			{
				var dcs = new DataContractSerializer(typeof(SerializedSynchronizerState));
				return (SerializedSynchronizerState)dcs.ReadObject(memoryStream);
			}
		}
	}
}
