/*
 * Runs the panel for inviting a player into a pre-arena slot, listing friends and guildmates.
 * While the panel is enabled it subscribes to the friend service, and the service feeds the friend
 * list through the IFriendServiceClient methods. Each section switches between a filled list and
 * its empty-state variants. Picking a row passes the slot and that player's id to the callback,
 * and exiting passes null instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DorsaLor;
using DorsaLor.Info;
using DorsaLor.Network.API;
using Object = UnityEngine.Object;

namespace FENNOVO
{
	public sealed class PnlGroupInvite : PnlBubble, IFriendServiceClient
	{
		[Header("Common")]
		public Text m_MainHeader;
		public Button m_ExitButton;

		[Header("Guildmates")] 
		public GroupInviteInfo m_NoGuild;
		public GroupInviteInfo m_NoGuildmates;
		public GroupInviteInfo m_Guildmates;
		
		[Header("Friends with FB")] 
		public GroupInviteInfo m_NoFriendsHaveFB;
		public GroupInviteInfo m_NoFriendsOnlineHaveFB;
		public GroupInviteInfo m_FriendsHaveFB;
		
		[Header("Friends without FB")]
		public GroupInviteInfo m_NoFriendsNoFB;
		public GroupInviteInfo m_NoFriendsOnlineNoFB;
		public GroupInviteInfo m_FriendsNoFB;

		/// <summary>
		/// These are the button indices that GroupInviteInfo reports through m_OnClick. Index 0
		/// opens the Facebook login, and any other index sends Facebook invites.
		/// </summary>
		private const int FB_LOGIN_BUTTON = 0;
		private const int FB_INVITE_BUTTON = 1;

		private IFriendService m_FriendService;
		private IPreArenaCharacterSlot m_CharacterSlotData;
		private UnityAction<IPreArenaCharacterSlot, string> m_Callback;
		/// <summary>
		/// Holds only friends who were online and not already in the party when added. Scroll row
		/// indices index straight into this list.
		/// </summary>
		private List<FriendData> m_FriendList = new List<FriendData>();
		private List<Mate> m_Mates;
		private PartyInfo m_PartyRoom;
		private List<IPreArenaCharacterSlot> m_AllCharData;

		/// <summary>
		/// Set by any added friend, even one that is filtered out. It is reset on each enable.
		/// </summary>
		private bool m_HaveFriends;

		/// <summary>
		/// In Awake these aliases are pointed at the with-Facebook variants, and all friend panel
		/// updates go through them.
		/// </summary>
		private GroupInviteInfo m_Friends;
		private GroupInviteInfo m_NoFriends;
		private GroupInviteInfo m_NoFriendsOnline;

		protected override void Awake()
		{
			m_FriendService = FriendService.GetFriendService();
			
			m_ExitButton.onClick.AddListener(OnExit);

			m_Friends = m_FriendsHaveFB;
			m_NoFriends = m_NoFriendsHaveFB;
			m_NoFriendsOnline = m_NoFriendsOnlineHaveFB;
			
			// The handlers are hooked before base.Awake and before the scrolls are initialised.
			m_Friends.m_OnClick += OnInviteFriends;
			m_NoFriends.m_OnClick += OnInviteFriends;
			m_NoFriendsOnline.m_OnClick += OnInviteFriends;
			m_NoGuild.m_OnClick += OnCreateGuild;

			base.Awake();
			
			InitFriends();
			InitGuildmates();

			GUIEventManager.m_OnSocialBindChangeClbck += OnSocialBindChange;
		}

		private void OnSocialBindChange()
		{
			SetupFriendsScroll();
		}

		private void OnCreateGuild(int index)
		{
			GUIManager.m_Instance.OpenWindow(GUICanvasWindow.WindowType.GuildManager, true);
		}

		private void OnInviteFriends(int index)
		{
			if (index == FB_LOGIN_BUTTON)
			{
				APIClient.Instance.ShowFBLogin();
			}
			else
			{
				
				IxvotraFB.GetSharedFB().InvitieFacebookFriends();
			}
		}

		private void OnExit()
		{
			if (m_Callback != null)
			{
				m_Callback(m_CharacterSlotData, null);
			}
			
			Hide(true);
		}

		private void InitFriends()
		{
			m_Friends.m_Scroll.m_OnInitClbck += OnFriendScrollInit;
			m_Friends.m_Scroll.m_OnElementChangeClbck += OnFriendScrollElementChange;
			m_Friends.m_Scroll.m_OnSetupSubscriptionClbck += OnSubscribe;
		}

		private void OnFriendScrollElementChange(GameObject gobj, int index)
		{
			FriendPlayerInfo pInfo = gobj.GetComponent<FriendPlayerInfo>();
			if (pInfo != null)
			{
				// The first argument is the one-based position of the row in the list.
				pInfo.SetData(index+1, m_FriendList[index], FriendPlayerInfo.Type.Friend);
			}
		}

		private void OnFriendScrollInit()
		{
			m_Friends.m_Scroll.TryInit(m_Parent);
			SetupFriendsScroll();
		}

		private void SetupFriendsScroll()
		{
			int inviteOnline = m_FriendList.Count;
			// The scroll is rebuilt for the current list size and the panel variants are
			// refreshed.
			m_Friends.m_Scroll.Setup(inviteOnline, PrefabUnsorted.GuiFriendEntrySmall);
			UpdateFriendsPanel(inviteOnline);
		}

		private void UpdateFriendsPanel(int friendsOnline)
		{
			m_NoFriends.gameObject.SetActive(!m_HaveFriends);
			bool fricOn = m_HaveFriends && friendsOnline > 0;
			m_Friends.gameObject.SetActive(fricOn);

			if (m_NoFriends != m_NoFriendsOnline || !fricOn)
			{
				m_NoFriendsOnline.gameObject.SetActive(m_HaveFriends && friendsOnline == 0);
			}

			// Gives 1, the invite button, when logged in to Facebook, and 0, the login button,
			// otherwise.
			int butVal = IxvotraFB.GetSharedFB().IsLoggedIn() ? 1: 0;
			m_Friends.ShowButton(butVal);
			m_NoFriends.ShowButton(butVal);
			m_NoFriendsOnline.ShowButton(butVal);
		}

		private void InitGuildmates()
		{
			m_Guildmates.m_Scroll.m_OnInitClbck += OnGuildmatesScrollInit;
			m_Guildmates.m_Scroll.m_OnElementChangeClbck += OnGuildmateElementChange;
			m_Guildmates.m_Scroll.m_OnSetupSubscriptionClbck += OnSubscribe;
		}

		/// <summary>
		/// Rows from both scrolls are hooked here, so a selection in either section reaches the
		/// callback.
		/// </summary>
		private void OnSubscribe(GameObject arg0)
		{
			IPlayerInfo pinfo = arg0.GetComponent<IPlayerInfo>();
			if (pinfo != null)
			{
				pinfo.OnSelect += OnPlayerSelected;
			}
		}

		private void OnPlayerSelected(string arg0)
		{
			if (m_Callback != null)
			{
				m_Callback(m_CharacterSlotData, arg0);
			}
		}

		private void OnGuildmateElementChange(GameObject arg0, int arg1)
		{
			MatePlayerInfo pInfo = arg0.GetComponent<MatePlayerInfo>();
			if (pInfo != null)
			{
				pInfo.SetData(m_Mates[arg1]);
			}
		}

		private void OnGuildmatesScrollInit()
		{
			m_Guildmates.m_Scroll.TryInit(m_Parent);
			SetupGuildmatesScroll();
		}

		private void SetupGuildmatesScroll()
		{
			GameManager gm = GameManager.GetGameManager();
			// Nothing changes if there is no game manager or no landlord. With a guild and a null
			// or empty mate list, count is 0 and only the no-guildmates panel shows.
			if (gm != null)
			{
				PlayerInfo pi = gm.m_LandLord;
				if (pi != null)
				{
					bool haveGuild = pi.Guild != null;
					
					int count = m_Mates != null ? m_Mates.Count : 0;
					
					m_NoGuild.gameObject.SetActive(!haveGuild);
					m_NoGuildmates.gameObject.SetActive(haveGuild && count == 0);
					m_Guildmates.gameObject.SetActive(haveGuild && count > 0);
					
					m_Guildmates.m_Scroll.Setup(count, PrefabUnsorted.GuiGuildmateEntrySmall);
				}
			}
		}


		protected override void OnEnable()
		{
			base.OnEnable();
			// m_FriendList was cleared on disable, so the empty state shows until the service's
			// adds arrive.
			m_HaveFriends = false;
			m_FriendService.Subscribe(this);
			m_FriendService.RequestFriendList();
			
			SetupGuildmatesScroll();
			
			UpdateFriendsPanel(m_FriendList.Count);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			
			// Unsubscribing and clearing here keeps events from a hidden panel from stacking stale
			// entries.
			m_FriendService.Unsubscribe(this);
			
			m_FriendList.Clear();
			m_NoFriends.gameObject.SetActive(false);
			m_NoFriendsOnline.gameObject.SetActive(false);
			m_Friends.gameObject.SetActive(false);
			
			m_NoGuild.gameObject.SetActive(false);
			m_NoGuildmates.gameObject.SetActive(false);
			m_Guildmates.gameObject.SetActive(false);
			
		}

		public void Show(ICanParentScale parent, IPreArenaCharacterSlot characterSlotData, List<Mate> mates, PartyInfo partyRoom, List<IPreArenaCharacterSlot> allCharData, UnityAction<IPreArenaCharacterSlot,string> callback)
		{
			
			SetParent(parent);
			m_Mates = mates;
			m_CharacterSlotData = characterSlotData;
			m_Callback = callback;
			m_PartyRoom = partyRoom;
			m_AllCharData = allCharData;
			
			// The new mate list must be stored before the guildmate scroll is rebuilt.
			Hide(false);
			
			SetupGuildmatesScroll();
		}

		public override void Localize()
		{
			m_MainHeader.text = LocalizationManager.GetLocalization("gin_hdr");
			
			m_Friends.Localize("win_friends", null, new[] {"win_conn", "gin_f_ot"});
			m_NoFriends.Localize("win_friends", "gin_f_no", new []{"win_conn", "gin_f_ot"});
			m_NoFriendsOnline.Localize("win_friends", "gin_f_no", new []{"win_conn", "gin_f_ot"});

			m_NoGuild.Localize("win_cht_gm", null, new []{"win_gm_guildcr_hdr"});
			m_NoGuildmates.Localize("win_cht_gm", "gin_g_no");
			m_Guildmates.Localize("win_cht_gm");
		}

		public void OnFriendAdded(FriendData friend)
		{
			// This is set even for friends who are offline or already in the party, so the
			// no-friends panel hides while the list may stay empty.
			m_HaveFriends = true;
			
			if (FriendData.IsFriendOnline(friend.m_Id) && !IsFriendInParty(friend.m_Id))
			{
				m_FriendList.Add(friend);
			}

			SetupFriendsScroll();
		}

		private bool IsFriendInParty(string playerId)
		{
			if (m_PartyRoom != null)
			{
				// A friend who is already a party member, or who sits in another character slot,
				// is not offered for invitation.
				List<PartyMember> members = m_PartyRoom.GetMembers();
				for (int i = 0; i < members.Count; i++)
				{
					if (playerId == members[i].GetPlayerId())
						return true;
				}
			}
			
			if (m_AllCharData != null)
			{
				// ignore the local player
				for (int i = 1; i < m_AllCharData.Count; i++)
				{
					if (m_AllCharData[i].GetPlayerId() == playerId)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Only friends already in the list are updated. A friend who comes online through a change
		/// is not added.
		/// </summary>
		public void OnFriendChanged(FriendData friend)
		{
			int changedIndex = GetFriendIndex(friend);
			if (changedIndex >= 0)
			{
				m_FriendList[changedIndex] = friend;
				SetupFriendsScroll();
			}
		}

		public void OnFriendRemoved(FriendData friend)
		{
			int removedIndex = GetFriendIndex(friend);
			if (removedIndex >= 0)
			{
				m_FriendList.RemoveAt(removedIndex);
				SetupFriendsScroll();
			}
		}
		
		private int GetFriendIndex(FriendData data)
		{
			int i;
			for(i=0;i< m_FriendList.Count;i++)
			{
				// Friends are matched by ordinal id comparison, and -1 is returned when none
				// match.
				if (string.CompareOrdinal(data.m_Id, m_FriendList[i].m_Id) == 0)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Friend request events do not affect this panel.
		/// </summary>
		public void OnFriendRequestChanged(FriendData friend)
		{
		}

		public void OnFriendRequested(FriendData friend)
		{
		}

		public void OnFriendRequestRemoved(FriendData friend)
		{
		}
	}
}
