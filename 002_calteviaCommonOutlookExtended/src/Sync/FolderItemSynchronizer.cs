/*
 * Lists the item changes that Exchange reports for a folder since the stored ICS state, leaving
 * out changes the caller made itself. GetChanges reopens an offline folder online and runs the
 * Redemption synchronizer with CurrentNativeIcsSyncData. It checks each reported item against
 * PostSyncChanges and turns the rest into ItemChange records in Changes. It then stores the new
 * state in NewNativeIcsSyncData and clears the new post-sync changes. That state reaches
 * GetSyncCookie only after AcceptLastSyncStateAsBaseline.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using caltevia.Common.Core;
using caltevia.Common.Outlook.Extended.Extensions;
using Redemption;

namespace caltevia.Common.Outlook.Extended.Sync
{
	public class FolderItemSynchronizer : SynchronizerBase
	{
		/// <summary>
		/// Cleared at the start of every GetChanges call, so Changes holds only the latest run.
		/// </summary>
		private readonly List<ItemChange> _changes;

		public FolderItemSynchronizer(string previousSyncCookie)
			: base(previousSyncCookie)
		{
			_changes = new List<ItemChange>();
		}

		public ReadOnlyCollection<ItemChange> Changes
		{
			get
			{
				return _changes.AsReadOnly();
			}
		} 

		public override int GetChanges(RDOFolder folder)
		{
			using (var comHelper = new COMHelper())
			{
				// support being called on an offline folder (should be rare since ICS falls on its face in that case)
				if (!folder.IsInOnlineMode())
				{
					// Only the reopened copy is registered with comHelper, not the caller's
					// folder.
					folder = folder.ReopenInOnlineMode();
					comHelper.Add(folder);
				}

				var rdoFolder = (RDOFolder2)folder;
				_changes.Clear();

				var storeSourceKey = rdoFolder.StoreID;
				var folderSourceKey = rdoFolder.GetSourceKey();
				var synchronizer = rdoFolder.ExchangeSynchronizer;
				comHelper.Add(synchronizer);
				// CurrentNativeIcsSyncData is null when the synchronizer was built without a
				// cookie.
				var syncCollection = synchronizer.SyncItems(CurrentNativeIcsSyncData);
				comHelper.Add(syncCollection);

				// PostSyncChanges builds a merged list on each read, so it is read once here and
				// not once per item.
				var postSyncChanges = PostSyncChanges;
				// The sync collection is indexed from 1.
				for (var i = 1; i <= syncCollection.Count; i++)
				{
					using (var itemComHelper = new COMHelper())
					{
						var syncMessage = syncCollection[i];
						itemComHelper.Add(syncMessage);
						var changeType = ChangeType.Unknown;

						switch (syncMessage.Kind)
						{
							// Example: the caller recorded (S1, K2). If the server reports S1 with
							// K2, the item is skipped. If it reports S1 with K3, the item is
							// Modified, even when IsNewMessage is true.
							case rdoSyncItemKind.olSyncAddChange:
								{
									// an item changed locally is only reported when the server holds another version of it
									if (postSyncChanges.Any(x => x.SourceKey == syncMessage.SourceKey))
									{
										// matches source and change key together, as the delete branch does
										if (postSyncChanges.Any(x => x.SourceKey == syncMessage.SourceKey && x.ChangeKey == syncMessage.ChangeKey))
										{
											continue;
										}
										changeType = ChangeType.Modified;
									}
									else
									{
										changeType = syncMessage.IsNewMessage ? ChangeType.Added : ChangeType.Modified;									
									}
									break;
								}
							case rdoSyncItemKind.olSyncDelete:
								{
									// the item was deleted locally, so this deletion is already known
									if (postSyncChanges.Any(x => x.SourceKey == syncMessage.SourceKey && x.ChangeKey == null))
									{
										continue;
									}
									changeType = ChangeType.Deleted;
									break;
								}
							case rdoSyncItemKind.olSyncDontCare:
								{
									continue;
								}
						}
						// Kinds that no case handles fall through with ChangeType.Unknown and are
						// still added.
						_changes.Add(new ItemChange(
										folderSourceKey,
										storeSourceKey,
										syncMessage.SourceKey,
										syncMessage.ChangeKey,
										syncMessage.EntryID,
										syncMessage.LastModificationTime,
										changeType
										));
					}
				}
				// Kept apart from CurrentNativeIcsSyncData until AcceptLastSyncStateAsBaseline
				// copies it over.
				NewNativeIcsSyncData = syncCollection.SyncData;
				ClearNewPostSyncChanges();

				return Changes.Count;
			}
		}
	}
}
