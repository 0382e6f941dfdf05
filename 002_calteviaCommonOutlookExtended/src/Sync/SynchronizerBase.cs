using System.Collections.Generic;
using System.Collections.ObjectModel;
using caltevia.Common.Outlook.Extended.Extensions;
using Redemption;

namespace caltevia.Common.Outlook.Extended.Sync
{
	/// <summary>
	/// base for incremental folder sync: pairs the server's sync data with a list of local changes
	/// so the user's own uploads are not reported back as new
	/// </summary>
	public abstract class SynchronizerBase
	{
		/// <summary>
		/// changes recorded since the last GetChanges call; cleared once a sync has run
		/// </summary>
		private readonly List<PostSyncChangeInfo> _newPostSyncChanges;
		/// <summary>
		/// changes carried over from the saved cookie; cleared only by
		/// AcceptLastSyncStateAsBaseline
		/// </summary>
		private readonly List<PostSyncChangeInfo> _currentPostSyncChanges;

		private string _currentNativeIcsSyncData;
		private string _newNativeIcsSyncData;

		public abstract int GetChanges(RDOFolder folder);

		public ReadOnlyCollection<PostSyncChangeInfo> PostSyncChanges
		{
			get
			{
				// a newer entry replaces any older one for the same source key, so each key
				// appears at most once and new entries win
				var postSyncChanges = new List<PostSyncChangeInfo>(_currentPostSyncChanges);
				foreach (var change in _newPostSyncChanges)
				{
					postSyncChanges.RemoveAll(x => x.SourceKey == change.SourceKey);
					postSyncChanges.Add(change);
				}

				return postSyncChanges.AsReadOnly();
			}
		}

		public ReadOnlyCollection<PostSyncChangeInfo> NewPostSyncChanges
		{
			get
			{
				return _newPostSyncChanges.AsReadOnly();
			}
		}

		public ReadOnlyCollection<PostSyncChangeInfo> CurrentPostSyncChanges
		{
			get
			{
				return _currentPostSyncChanges.AsReadOnly();
			}
		}

		public string NewNativeIcsSyncData
		{
			get
			{
				return _newNativeIcsSyncData;
			}
			protected set
			{
				_newNativeIcsSyncData = value;
			}
		}

		public string CurrentNativeIcsSyncData
		{
			get
			{
				return _currentNativeIcsSyncData;
			}
			protected set
			{
				_currentNativeIcsSyncData = value;
			}
		}

		// these must be used on every item that changes locally, EXCEPT DOWNLOADED ITEMS!
		// a common pattern would be to download the entire folder, then start with a new synchronizer using the saved state
		// to set up the current state, then call GetChanges() with the original folder, then make the changes (if any)
		// take note of them with AddPostSyncChange and then upload them and save the sync cookie to wrap up
		// we don't need to do this with downloaded items because the server already knows about them
		// just adding the item itself to an empty synchronizer would work fine, but just to take this whole thing
		// to its logical conclusion, there's no point in differentiating between those cases and doing what has to
		// be done for automatic downloaded entries is both universal and simple
		public void AddPostSyncChange(string sourceKey, string changeKey)
		{
			// only the latest change per source key is kept, so recording the same item twice
			// overwrites the first entry
			_newPostSyncChanges.RemoveAll(x => x.SourceKey == sourceKey);
			_newPostSyncChanges.Add(new PostSyncChangeInfo(sourceKey, changeKey));
		}

		public void AddPostSyncChange(_MAPIProp item)
		{
			var sourceKey = item.GetSourceKey();
			var changeKey = item.GetChangeKey();
			AddPostSyncChange(sourceKey, changeKey);
		}

		public void AddPostSyncDeletion(string sourceKey)
		{
			// a null change key marks a deletion; GetChanges relies on this to skip server
			// deletions the user made
			AddPostSyncChange(sourceKey, null);
		}

		public void AddPostSyncDeletion(_MAPIProp item)
		{
			var sourceKey = item.GetSourceKey();
			AddPostSyncChange(sourceKey, null);
		}

		protected void ClearNewPostSyncChanges()
		{
			_newPostSyncChanges.Clear();
		}

		public void AcceptLastSyncStateAsBaseline()
		{
			// a blank result from the last sync is ignored so the previous server state is never
			// lost
			if (!string.IsNullOrWhiteSpace(_newNativeIcsSyncData))
			{
				_currentNativeIcsSyncData = _newNativeIcsSyncData;
			}
			// local changes are dropped only here, once the server state they were measured
			// against is replaced
			_currentPostSyncChanges.Clear();
		}

		public string GetSyncCookie()
		{
			// the cookie stores the baseline server data, not the newest, so the local changes
			// still match it on the next run
			var serializedState = new SerializedSynchronizerState(PostSyncChanges, _currentNativeIcsSyncData);
			return serializedState.Serialize();
		}

		protected SynchronizerBase(string previousSyncCookie)
		{
			_newPostSyncChanges = new List<PostSyncChangeInfo>();
			// with no cookie the sync starts from empty server data and no local changes
			if (!string.IsNullOrWhiteSpace(previousSyncCookie))
			{
				var state = SerializedSynchronizerState.Deserialize(previousSyncCookie);
				_currentNativeIcsSyncData = state.SyncCookie;
				_currentPostSyncChanges = state.PostSyncChangeInfos;
			}
			else
			{
				_currentPostSyncChanges = new List<PostSyncChangeInfo>();
			}
		}
	}
}
