/*
 * Keeps one player's friends, incoming friend requests and sent friend-request ids, and the cached
 * profile data behind them. The constructor builds the friend and incoming-request lists from
 * server JSON, then checks a per-player JSON cache file. Cache entries that are fresh fill in
 * profiles at once; stale or absent ones are handed to the listener as ids to reload.
 * `RefreshFriendsInfo(JSONArray)` applies the reloaded profiles, rewrites the cache and reports
 * the full lists to the listener. The remaining methods validate and apply friend actions to the
 * three lists, and only some of them also rewrite the cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSONExt;
using UnityEngine;
using DorsaLor.Guild;
using DorsaLor.League;
using DorsaLor.Network.API;
using DorsaLor.Scripts;
using Object = System.Object;

namespace DorsaLor.Info
{
	public class FriendsInfo
	{
		/// <summary>
		/// Maximum age of a cached profile, 86400, compared with the difference of two
		/// `ServerTime.GetServerTime()` values in `NeedUpdate`.
		/// </summary>
		private static readonly int CACHE_LIFE_TIME = 24 * 60 * 60; //day


		public const int FRIENDS_PER_REQUEST = 50;

		/// <summary>
		/// Callback target. `OnRefreshFriendsCache` receives ids whose profiles must be fetched,
		/// and `OnFriendsFullInfoLoaded` receives the friend and incoming-request lists once their
		/// profiles are settled.
		/// </summary>
		public interface IFriendsListener
		{
			void OnRefreshFriendsCache (List<string> friends);
			void OnFriendsFullInfoLoaded (List<FriendInfo> friends, List<FriendInfo> requests);
		}

		/// <summary>
		/// Sent requests are kept as bare player ids, unlike the other two lists, and are never
		/// read from or written to JSON or the cache.
		/// </summary>
		private readonly List<String> m_OutcomeRequests;
		private readonly List<FriendInfo> m_IncomeRequests;
		private readonly List<FriendInfo> m_Friends;

		private readonly IFriendsListener m_Listener;

		/// <summary>
		/// The listener is stored before the cache check, because `CheckCache` can call it
		/// synchronously before this constructor returns.
		/// </summary>
		public FriendsInfo (IFriendsListener info, JSONClass data)
		{
			m_IncomeRequests = new List<FriendInfo> ();
			m_Friends = new List<FriendInfo> ();
			m_OutcomeRequests = new List<String>();
			m_Listener = info;
			// With null data both lists stay empty and `CheckCache` is skipped, so the listener is
			// never called from here.
			if (data == null)
			{
				return;
			}

			if (data.ContainsKey ("inc"))
			{
				JSONArray income = data ["inc"].AsArray;
				if (income != null)
				{
					if (income.Count > 0)
					{
						for (int i = 0; i < income.Count; i++)
						{
							m_IncomeRequests.Add (new FriendInfo (income [i].AsObject));
						}
					}
				}
			}

			if (data.ContainsKey ("friends"))
			{
				JSONArray friends = data ["friends"].AsArray;
				if (friends != null)
				{
					if (friends.Count > 0)
					{
						for (int i = 0; i < friends.Count; i++)
						{
							m_Friends.Add (new FriendInfo (friends [i].AsObject));
						}
					}
				}
			}

			// Must run after both lists are filled, since it matches cache entries against their
			// ids.
			CheckCache ();
		}

		private string GetFilePathToFriends ()
		{
			return Path.Combine (Application.persistentDataPath, PlayerPrefsHelper.CachePrefix + "_friends_info.json");
		}

		/// <summary>
		/// Example: with lastUpdate 1000, a curTime of 87400 gives a difference of exactly 86400,
		/// so the entry is stale. A missing timestamp is passed as 0, which is stale at any time of
		/// 86400 or later.
		/// </summary>
		private bool NeedUpdate (long lastUpdate, long curTime)
		{
			return curTime - lastUpdate >= CACHE_LIFE_TIME;
		}

		private void RefreshFriendsInfo (List<string> friends)
		{
			m_Listener.OnRefreshFriendsCache (friends);
		}

		private void OnFriendsFullInfo ()
		{
			m_Listener.OnFriendsFullInfoLoaded (m_Friends, m_IncomeRequests);
		}

		/// <summary>
		/// Matches each fetched entry to a list member by `info.id` and stamps it with curTime
		/// through `SetFullInfo(data, time)`. Entries without an id, and ids not present in the
		/// list, are ignored.
		/// </summary>
		private void RefreshInfo (long curTime, JSONArray friends, List<FriendInfo> array)
		{
			for (int i = 0; i < friends.Count; i++)
			{
				JSONClass friend = friends [i].AsObject;
				string friendId = friend.ContainsKey ("info") && friend ["info"].AsObject.ContainsKey ("id") ? (string)friend ["info"]["id"] : null;
				if (string.IsNullOrEmpty (friendId)) continue;
				for (int j = 0; j < array.Count; j++)
				{
					if (string.Equals (array[j].GetId(), friendId))
					{
						array [j].SetFullInfo (friend, curTime);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Both lists are searched with the same array, so one batch can cover friends and incoming
		/// requests together. The cache is written before the listener is told, so the listener
		/// sees data that is already persisted.
		/// </summary>
		public void RefreshFriendsInfo (JSONArray friends)
		{
			long curTime = ServerTime.GetServerTime ();
			RefreshInfo (curTime, friends, m_Friends);
			RefreshInfo (curTime, friends, m_IncomeRequests);
			UpdateCache ();
			OnFriendsFullInfo ();
		}

		/// <summary>
		/// Writes only members that have full info, because `Serialize` returns null otherwise. The
		/// separate counters ii and jj keep the written arrays dense when members are skipped. Only
		/// `IOException` is caught here.
		/// </summary>
		private void UpdateCache ()
		{
			string filePath = GetFilePathToFriends ();
			try
			{
				JSONArray friends = new JSONArray ();
				JSONArray requests = new JSONArray ();
				int ii = 0;
				for (int i = 0; i < m_Friends.Count; i++)
				{
					JSONClass friend = m_Friends [i].Serialize ();
					if (friend != null)
					{
						friends [ii] = friend;
						++ii;
					}
				}
				int jj = 0;
				for (int i = 0; i < m_IncomeRequests.Count; i++)
				{
					JSONClass request = m_IncomeRequests [i].Serialize ();
					if (request != null)
					{
						requests [jj] = request;
						++jj;
					}
				}

				JSONClass cache = new JSONClass ();
				cache ["friends"] = friends;
				cache ["friends_in"] = requests;
				Debug.LogFormat ("UpdateCache: new cache: {0}", cache.ToString ());
				cache.SaveToFile (filePath);
			}
			catch (IOException e)
			{
				Debug.LogErrorFormat ("Failed to update friends cache: {0}", e);
			}
		}

		/// <summary>
		/// Adds to toUpdate every list member whose id does not appear under `info.id` in any cache
		/// entry. These are members that have no cached profile at all.
		/// </summary>
		private void CheckToUpdate (List<FriendInfo> list, JSONArray cache, List<string> toUpdate)
		{
			for (int i = 0; i < list.Count; i++)
			{
				FriendInfo infoCached = null;
				for (int j = 0; j < cache.Count; j++)
				{
					JSONClass cacheFriend = (JSONClass)(cache [j]);
					string id = cacheFriend.ContainsKey ("info") && cacheFriend ["info"].AsObject.ContainsKey ("id") ? (string)(cacheFriend ["info"].AsObject ["id"]) : null;
					if (string.Equals (list [i].GetId(), id))
					{
						infoCached = list [i];
						break;
					}
				}
				    
				if (infoCached == null)
				{
					toUpdate.Add (list [i].GetId());
				}
			}
		}

		/// <summary>
		/// Copies the cache entries whose top-level "id" is in neither toRemove nor toUpdate.
		/// Entries without a top-level "id" key are dropped.
		/// </summary>
		private JSONArray GetNewCacheArray (JSONArray array, List<String> toRemove, List<String> toUpdate)
		{
			JSONArray newArray = new JSONArray ();

			for (int i = 0; i < array.Count; i++)
			{
				JSONClass f = (JSONClass)array [i];
				if (!f.ContainsKey ("id")) continue;

				string id = (string)f ["id"];
				bool toContinue = false;
				for (int j = 0; j < toRemove.Count; j++)
					if (string.Equals (id, toRemove [j]))
					{
						toContinue = true;
						break;
					}

				if (toContinue) continue;

				for (int j = 0; j < toUpdate.Count; j++)
					if (string.Equals (id, toUpdate [j]))
					{
						toContinue = true;
						break;
					}

				if (toContinue) continue;
				newArray.Add (f);
			}

			return newArray;
		}

		/// <summary>
		/// Sorts each cache entry into one of three outcomes. If the id is no longer in the list,
		/// it goes to toRemove. If it is stale, it goes to toUpdate. Otherwise it is applied to the
		/// matching member. Entries without an `info.id` are logged and left in neither list.
		/// </summary>
		private void ChechCacheInfo (long time, JSONArray array, List<FriendInfo> list, List<string> toRemove, List<string> toUpdate)
		{
			for (int i = 0; i < array.Count; i++)
			{
				JSONClass item = (JSONClass)(array [i]);
				string id = item.ContainsKey ("info") && item ["info"].AsObject.ContainsKey ("id") ? (string)(item ["info"].AsObject ["id"]) : null;
				if (string.IsNullOrEmpty (id))
				{
					Debug.LogErrorFormat ("No id : {0}", item);
					continue;
				}
				FriendInfo friendInCache = null;
				for (int j = 0; j < list.Count; j++)
				{
					if (string.Equals (list [j].GetId(), id))
					{
						friendInCache = list [j];
						break;
					}
				}

				if (friendInCache == null)
				{
					toRemove.Add (id);
					continue;
				}

				long lastUpdate = item.ContainsKey ("update") ? item ["update"].AsLong : 0;
				if (NeedUpdate (lastUpdate, time))
				{
					toUpdate.Add (id);
					continue;
				}

				// Uses the overload without a time, so the entry keeps its stored "update" value.
				friendInCache.SetFullInfo (item);
			}
		}

		/// <summary>
		/// Example: the cache holds A (fresh), B (stale) and C, and the friends are A, B and D. A
		/// gets its profile from the cache, B is added to toUpdate, C to toRemove, and D to
		/// toUpdate by `CheckToUpdate`. The file is rewritten, and the listener is asked for B and
		/// D.
		/// </summary>
		private void CheckCache ()
		{
			string filePath = GetFilePathToFriends ();
			JSONClass cache = null;

			if (File.Exists (filePath))
			{
				try
				{
					JSONNode asNode = JSONNode.LoadFromFile (filePath);
					try
					{
						cache = (JSONClass)asNode;
					}
					catch (InvalidCastException e)
					{
						Debug.LogErrorFormat ("Failed to case friends: {0}", e);
					}
				}
				catch (IOException e)
				{
					Debug.LogErrorFormat ("Failed to read friends: {0}", e);
				}
			}

			// The cache stays null when the file is missing, cannot be read, or does not hold a
			// JSON object. All three cases fall through to a full reload below.
			if (cache != null)
			{
				JSONArray friends = cache ["friends"].AsArray;
				JSONArray friendsInClient = cache ["friends_in"].AsArray;

				long curtime = ServerTime.GetServerTime ();
				List<string> toRemove = new List<string> ();
				List<string> toUpdate = new List<string> ();
				ChechCacheInfo (curtime, friends, m_Friends, toRemove, toUpdate);
				ChechCacheInfo (curtime, friendsInClient, m_IncomeRequests, toRemove, toUpdate);

				CheckToUpdate (m_Friends, friends, toUpdate);
				CheckToUpdate (m_IncomeRequests, friendsInClient, toUpdate);

				// The file is rewritten only when something changed, and the listener gets exactly
				// one of the two callbacks on every path.
				if (toRemove.Count > 0 || toUpdate.Count > 0)
				{
					// remove them from cache
					JSONArray newFriends = GetNewCacheArray (friends, toRemove, toUpdate);
					JSONArray newFriendsIn = GetNewCacheArray (friendsInClient, toRemove, toUpdate);
					JSONClass newCache = new JSONClass ();
					newCache ["friends"] = newFriends;
					newCache ["friends_in"] = newFriendsIn;

					try
					{
						newCache.SaveToFile (filePath);
					}
					catch (IOException e)
					{
						Debug.LogErrorFormat ("Failed to write friends cache: {0}", e);
					}

					// When ids are requested, `OnFriendsFullInfoLoaded` is not fired here; it is
					// fired later by `RefreshFriendsInfo(JSONArray)`.
					if (toUpdate.Count > 0)
					{
						RefreshFriendsInfo (toUpdate);
					}
					else
					{
						OnFriendsFullInfo ();
					}
				}
				else
				{
					OnFriendsFullInfo ();
				}
			}
			else
			{
				// Without a usable cache, every friend and incoming-request id is requested. If
				// both lists are empty, the listener is told at once instead.
				Debug.Log ("CheckCache: 1st time or new cache signature");

				List<string> toUpdate = new List<string> ();
				for (int i = 0; i < m_Friends.Count; i++)
				{
					toUpdate.Add (m_Friends [i].GetId());
				}
				for (int i = 0; i < m_IncomeRequests.Count; i++)
				{
					toUpdate.Add (m_IncomeRequests [i].GetId());
				}
				if (toUpdate.Count > 0)
				{
					RefreshFriendsInfo (toUpdate);
				}
				else
				{
					OnFriendsFullInfo ();
				}
			}
		}

		public List<FriendInfo> GetIncomeRequests ()
		{
			return m_IncomeRequests;
		}

		public List<FriendInfo> GetFriends ()
		{
			return m_Friends;
		}

		/// <summary>
		/// Uses the "inc" and "friends" keys the constructor reads. Members without full info yield
		/// null and are not written.
		/// </summary>
		public JSONClass Serialize ()
		{
			JSONClass friendsData = new JSONClass ();
			JSONArray incomeRequests = new JSONArray ();
			for (int i = 0; i < m_IncomeRequests.Count; i++)
			{
				JSONClass req = m_IncomeRequests [i].Serialize ();
				if (req != null)
				{
					incomeRequests [i] = req;
				}
			}
			friendsData ["inc"] = incomeRequests;

			JSONArray friends = new JSONArray ();
			for (int i = 0; i < m_Friends.Count; i++)
			{
				JSONClass fr = m_Friends [i].Serialize ();
				if (fr != null)
				{
					friends [i] = fr;
				}
			}
			friendsData ["friends"] = friends;
			return friendsData;
		}

		public InstanceErrors CanRemoveFriend (string playerId)
		{
			if (m_Friends.Any(req => string.Equals (req.GetId(), playerId)))
			{
				return InstanceErrors.NoError;
			}
			return InstanceErrors.YouAreNotFriends;
		}

		public FriendInfo RemoveFriend (string playerId)
		{
			for (int i = 0; i < m_Friends.Count; i++)
			{
				if (string.Equals (m_Friends [i].GetId(), playerId))
				{
					FriendInfo friend = m_Friends [i];
					m_Friends.RemoveAt (i);
					return friend;
				}
			}
			return null;
		}

		public InstanceErrors CanAcceptFriendRequest (string playerId)
		{
			// The friend limit is checked before the request lookup, so a full list reports
			// `MaxFriends` even when no such request exists.
			if (m_Friends.Count >= CommonParameters.GetFriendsInfo ().GetMaxFriendsCount ())
			{
				return InstanceErrors.MaxFriends;
			}

			FriendInfo friendReq = null;
			for (int i = 0; i < m_IncomeRequests.Count; i++)
			{
				if (m_IncomeRequests [i].GetId() == playerId)
				{
					friendReq = m_IncomeRequests [i];
					break;
				}
			}

			if (friendReq != null)
			{
				return InstanceErrors.NoError;
			}
			return InstanceErrors.NoSuchFriendRequest;
		}

		/// <summary>
		/// Removes the id from both request lists, then adds a new `FriendInfo` that has no full
		/// info. If the id is already a friend, the request entries are still removed and null is
		/// returned. The cache is not rewritten.
		/// </summary>
		public FriendInfo AddFriendAndReturn (string playerId)
		{
			for (int i = 0; i < m_IncomeRequests.Count; i++)
			{
				if (m_IncomeRequests [i].GetId() == playerId)
				{
					m_IncomeRequests.RemoveAt (i);
					break;
				}
			}

			for (int i = 0; i < m_OutcomeRequests.Count; i++)
			{
				if (string.Equals (playerId, m_OutcomeRequests [i]))
				{
					m_OutcomeRequests.RemoveAt (i);
					break;
				}
			}

			if (!m_Friends.Any (fr => fr.GetId() == playerId))
			{
				FriendInfo info = new FriendInfo(playerId);
				m_Friends.Add(info);
				return info;
			}

			return null;
		}

		public bool IsFriend (string playerId)
		{
			return m_Friends.Any(fr => fr.GetId() == playerId);
		}

		public bool IsInIncomeRequests (string playerId)
		{
			return m_IncomeRequests.Any(fr => fr.GetId() == playerId);
		}

		public bool IsInOutcomeRequests (string playerId)
		{
			return m_OutcomeRequests.Any(fr => fr == playerId);
		}

		public FriendInfo GetFriend (string playerId)
		{
			for (int i = 0; i < m_Friends.Count; i++)
			{
				if (string.Equals (m_Friends [i].GetId(), playerId))
				{
					return m_Friends [i];
				}
			}
			return null;
		}

		/// <summary>
		/// Matches id against each friend's binding of the given type. `GetBinding` returns the
		/// part after the first underscore of the stored binding id.
		/// </summary>
		public bool IsFriend (string id, BindType type)
		{
			for (int i = 0; i < m_Friends.Count; i++)
			{
				if (!m_Friends [i].HasFullInfo ())
				{
					return false;
				}
				string bindId = m_Friends [i].GetFullInfo ().GetBinding (type);
				if (!string.IsNullOrEmpty(bindId) && string.Equals (bindId, id))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Moves the existing incoming-request object, with any profile it holds, into the friends
		/// list. It returns null if there is no such request, or if the id is already a friend; in
		/// the second case the request is still removed.
		/// </summary>
		public FriendInfo AcceptFriendRequest (string playerId)
		{
			for (int i = 0; i < m_IncomeRequests.Count; i++)
			{
				if (string.Equals (m_IncomeRequests [i].GetId(), playerId))
				{
					FriendInfo friend = m_IncomeRequests [i];
					if (!m_Friends.Any (req => string.Equals (req.GetId(), playerId)))
					{
						m_Friends.Add (friend);
					}
					else
					{
						friend = null;
					}
					// The sent request for the same id is cleared only when an incoming request
					// was found.
					m_IncomeRequests.RemoveAt (i);

					for (int j = 0; j < m_OutcomeRequests.Count; j++)
					{
						if (string.Equals (playerId, m_OutcomeRequests [j]))
						{
							m_OutcomeRequests.RemoveAt (j);
							break;
						}
					}

					return friend;
				}
			}
			return null;
		}

		public void DeclineFriendRequest (string playerId)
		{
			for (int i = 0; i < m_IncomeRequests.Count; i++)
			{
				if (string.Equals (m_IncomeRequests [i].GetId(), playerId))
				{
					m_IncomeRequests.RemoveAt (i);
					return;
				}
			}
		}

		public InstanceErrors CanAddFriend (string playerId)
		{
			if (m_Friends.Count >= CommonParameters.GetFriendsInfo ().GetMaxFriendsCount ())
			{
				return InstanceErrors.MaxFriends;
			}

			if (m_OutcomeRequests.Any(fr => string.Equals (fr, playerId)))
			{
				return InstanceErrors.AlreadySentFriendRequest;
			}

			if (m_Friends.Any(req => string.Equals (req.GetId(), playerId)))
			{
				return InstanceErrors.YouAlreadyFriends;
			}

			return InstanceErrors.NoError;
		}

		public InstanceErrors CanDeclineFriendRequest (string playerId)
		{
			FriendInfo friendReq = null;
			for (int i = 0; i < m_IncomeRequests.Count; i++)
			{
				if (string.Equals (m_IncomeRequests [i].GetId(), playerId))
				{
					friendReq = m_IncomeRequests [i];
					break;
				}
			}

			if (friendReq != null)
			{
				if (m_Friends.Any(req => string.Equals (req.GetId(), playerId)))
				{
					return InstanceErrors.YouAlreadyFriends;
				}

				return InstanceErrors.NoError;
			}

			return InstanceErrors.NoSuchFriendRequest;
		}

		/// <summary>
		/// Expects the id under `info.id`. The sent request is cleared before the duplicate check,
		/// so it is removed even when null is returned.
		/// </summary>
		public FriendInfo OnAcceptedFriend (JSONClass data)
		{
			string id = (string)data ["info"] ["id"];
			for (int i = 0; i < m_OutcomeRequests.Count; i++)
			{
				if (string.Equals (id, m_OutcomeRequests [i]))
				{
					m_OutcomeRequests.RemoveAt (i);
					break;
				}
			}
			if (m_Friends.Any(req => string.Equals (req.GetId(), id)))
			{
				return null;
			}
			FriendInfo info = new FriendInfo (id);
			m_Friends.Add (info);

			info.SetFullInfo (data);
			// A new friend is persisted at once, since the profile arrives with the event.
			UpdateCache ();

			return info;
		}

		/// <summary>
		/// Reads a top-level "id", unlike `OnAcceptedFriend`, and leaves the cache file untouched.
		/// </summary>
		public bool OnRemovedMeFromFriends(JSONClass data)
		{
			string id = (string)data["id"];
			for (var i = 0; i < m_Friends.Count; i++)
			{
				if (string.Equals(m_Friends[i].GetId(), id))
				{
					m_Friends.RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Ignores ids that already have a sent request or are already friends, so the list holds
		/// no duplicates.
		/// </summary>
		public void AddOutcomeFriendRequest (string id)
		{
			if (m_OutcomeRequests.Any(fr => string.Equals (fr, id)))
			{
				return;
			}

			if (m_Friends.Any(fr => string.Equals (fr.GetId(), id)))
			{
				return;
			}
			m_OutcomeRequests.Add (id);
		}

		/// <summary>
		/// Returns null without change if the id is already an incoming request or a friend.
		/// Otherwise the request is added with its profile and the cache is rewritten.
		/// </summary>
		public FriendInfo AddIncomeFriendRequest (JSONClass data)
		{
			string id = (string)data ["info"] ["id"];
			if (m_IncomeRequests.Any(req => string.Equals (req.GetId(), id)) || m_Friends.Any(req => string.Equals (req.GetId(), id)))
			{
				return null;
			}
			FriendInfo info = new FriendInfo (id);
			m_IncomeRequests.Add (info);

			info.SetFullInfo (data);
			UpdateCache ();

			return info;
		}
	}

	/// <summary>
	/// A player id plus an optional `FullInfo` profile. `HasFullInfo` is false until one of the
	/// `SetFullInfo` overloads has run.
	/// </summary>
	public class FriendInfo
	{
		private string m_PlayerId;

		public FriendInfo (string playerId)
		{
			m_PlayerId = playerId;
		}

		public FriendInfo (JSONClass data)
		{
			m_PlayerId = (string)data ["id"];
		}

		public string GetId ()
		{
			return m_PlayerId;
		}

		public JSONClass Serialize ()
		{
			return m_FullInfo != null ? m_FullInfo.Serialiaze () : null;
		}

		public bool HasFullInfo ()
		{
			return m_FullInfo == null ? false : true;
		}

		public void SetFullInfo (JSONClass data)
		{
			if (m_FullInfo == null)
			{
				m_FullInfo = new FullInfo (data);
			}
			else
			{
				m_FullInfo.UpdateInfo (data);
			}
		}

		public FullInfo GetFullInfo ()
		{
			return m_FullInfo;
		}

		/// <summary>
		/// Writes the time into the passed JSON object itself. That object is kept by `FullInfo`
		/// and is what `Serialize` later returns, so the timestamp reaches the cache file.
		/// </summary>
		public void SetFullInfo (JSONClass data, long time)
		{
			data ["update"].AsLong = time;
			if (m_FullInfo == null)
			{
				m_FullInfo = new FullInfo (data);
			}
			else
			{
				m_FullInfo.UpdateInfo (data);
			}
		}

		private FullInfo m_FullInfo;

		public class FullInfo
		{
			public class BindInfo
			{
				public BindInfo (JSONClass data)
				{
					m_BindType = EnumHelper.ParseEnum<BindType> ((string)data ["type"]);
					string id = (string)data ["id"];
					// Keeps everything after the first underscore. For example, "x_12_3" becomes
					// "12_3". With no underscore, `IndexOf` gives -1, so the whole id is kept.
					m_BindId = id.Substring (id.IndexOf ("_", StringComparison.Ordinal) + 1);
				}

				public BindType GetBindType ()
				{
					return m_BindType;
				}

				public string GetBindId ()
				{
					return m_BindId;
				}

				private readonly string m_BindId;
				private readonly BindType m_BindType;
			}

			private List<BindInfo> m_Bindings = new List<BindInfo> ();
			private string m_Name;
			private RequesterGuildInfo m_Guild;
			public BadgeData m_Badge;

			private int m_WorldRatingR;
			private int m_Division;
			private League.League m_League;
			private long m_LastUpdate;

			private JSONClass m_Data;

			public FullInfo (JSONClass data)
			{
				UpdateInfo (data);
			}

			/// <summary>
			/// Keeps data unchanged as the serialized form. Fields whose keys are missing keep
			/// their earlier values, except that the badge falls back to 0 and the guild is cleared
			/// when "public" lacks it.
			/// </summary>
			public void UpdateInfo (JSONClass data)
			{
				m_Data = data;
				JSONClass info = data ["info"].AsObject;
				JSONArray bindings = data ["bindings"].AsArray;
				// When "public" is absent, the name and guild are left as they were and only the
				// badge is reset.
				if (info.ContainsKey ("public"))
				{
					JSONClass publicIfo = info ["public"].AsObject;

					if (publicIfo.ContainsKey ("name"))
					{
						m_Name = (string)publicIfo ["name"];
					}
					if (publicIfo.ContainsKey ("guild"))
					{
						m_Guild = new RequesterGuildInfo (publicIfo ["guild"].AsObject);
					}
					else
					{
						m_Guild = null;
					}
					if (publicIfo.ContainsKey ("badgesInfo"))
                    {
                        m_Badge = new BadgeData(publicIfo["badgesInfo"]["active"].AsInt);
                    }
					else
					{
						m_Badge = new BadgeData(0);
					}
				}
				else
				{
					m_Badge = new BadgeData(0);
				}

				if (info.ContainsKey ("league"))
				{
					JSONClass league = info ["league"].AsObject;

					m_Division = league ["division"].AsInt;
					m_League = EnumHelper.ParseEnum<League.League> ((string)league ["name"]);
				}
				if (info.ContainsKey ("World_Rating"))
				{
					JSONClass ratingInfo = info ["World_Rating"].AsObject;
					m_WorldRatingR = ratingInfo.ContainsKey ("r") ? ratingInfo ["r"].AsInt : 0;
				}

				// Bindings are rebuilt from scratch on every update rather than merged.
				m_Bindings.Clear ();
				for (int i = 0; i < bindings.Count; i++)
				{
					JSONClass bind = bindings [i].AsObject;
					m_Bindings.Add (new BindInfo (bind));
				}

				// `m_LastUpdate` changes only when the data carries an "update" stamp, as written
				// by `SetFullInfo(data, time)` or read back from the cache.
				if (data.ContainsKey ("update"))
				{
					m_LastUpdate = data ["update"].AsLong;
				}
			}

			public string GetBinding (BindType type)
			{
				if (m_Bindings != null)
				{
					foreach (BindInfo b in m_Bindings)
					{
						if (b.GetBindType () == type)
						{
							return b.GetBindId ();
						}
					}
				}
				return null;
			}

            public BadgeData GetBadgeInfo()
            {
                return m_Badge;
            }

			public int GetDivision ()
			{
				return m_Division;
			}

			public League.League GetLeague ()
			{
				return m_League;
			}

			public string GetName ()
			{
				return m_Name;
			}

			public bool HasGuild ()
			{
				return m_Guild == null ? false : true;
			}

			public int GetWorldRating ()
			{
				return m_WorldRatingR;
			}

			public long GetLasrUpdate ()
			{
				return m_LastUpdate;
			}
				
			public RequesterGuildInfo GetGuildInfo ()
			{
				return m_Guild;
			}

			public JSONClass Serialiaze ()
			{
				return m_Data;
			}

		}

	}


	public class RequesterGuildInfo
	{
		private string m_Id;
		private string m_Name;
		private int m_Logo;
		private GuildApi.GuildType m_GuildType;

		public GuildApi.GuildType GetGuildType ()
		{
			return m_GuildType;
		}

		public string GetId ()
		{
			return m_Id;
		}

		public string GetName ()
		{
			return m_Name;
		}

		public int GetLogo ()
		{
			return m_Logo;
		}

		/// <summary>
		/// The source object is kept so that `Serialize` returns it unchanged. A missing "type"
		/// maps to the enum value 0.
		/// </summary>
		public RequesterGuildInfo (JSONClass data)
		{
			m_Id = (string)data ["id"];
			m_Name = (string)data ["name"];
			m_Logo = data ["logo"].AsInt;
			m_GuildType = (GuildApi.GuildType)(data.ContainsKey ("type") ? data ["type"].AsInt : 0);
			m_Data = data;
		}

		private JSONClass m_Data;

		public JSONClass Serialize ()
		{
			return m_Data;
		}
	}
}
