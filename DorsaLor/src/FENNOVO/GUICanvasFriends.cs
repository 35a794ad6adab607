/*
 * Shows the player's friends page: incoming friend requests and friends share one recycled scroll
 * list, and the invite button switches between inviting and connecting. OnEnable subscribes this
 * page to the friend service and asks for the list. The service's callbacks then add, replace or
 * remove entries in the two lists, and each change rebuilds the scroll with the combined count.
 * The scroll calls back to fill each visible entry. OnDisable unsubscribes and empties both lists,
 * so every enable starts empty and reloads from the service.
 */
using System.Collections.Generic;
using FENNOVO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DorsaLor;
using DorsaLor.Network.API;


namespace FENNOVO
{
	public sealed class GUICanvasFriends : GUICanvasPage, IFriendServiceClient
	{
		public GameObject m_FacebookGroup;

		[Header("List")]
		public SmartScroll m_FriendsScroll;
		public RectTransform m_Header;
		public Text m_FriendListHeader;

		[Header("Invite")]
		public Text m_InviteDescription;
		public TextButton m_InviteButton;

		List<FriendData> m_Friends = new List<FriendData>();
		List<FriendData> m_Requests = new List<FriendData>();
		IFriendService m_FriendService;
		/// <summary>
		/// Header height, passed to the scroll as its offset whenever it is initialised.
		/// </summary>
		float m_ScrollOffset;

		/// <summary>
		/// Static, so all instances share them; until Localize runs they are null.
		/// </summary>
		static string c_Invite;
		static string c_Connect;


		protected override void UpdateUIAfteScale()
		{
			base.UpdateUIAfteScale();
			m_FriendsScroll.TryInit(GetCanParentScale(), m_ScrollOffset);
		}

		protected override void Awake()
		{
			// Assigned ahead of base.Awake, so the base already sees this page's window type.
			m_WType = WindowType.FriendList;

			base.Awake();

			m_InviteButton.Init();

			m_FriendService = FriendService.GetFriendService();

			m_FriendsScroll.m_OnInitClbck += ScrollStart;
			m_FriendsScroll.m_OnSetupSubscriptionClbck += SetupEntrySubscription;
			m_FriendsScroll.m_OnElementChangeClbck += ScrollElementChange;
			m_FriendsScroll.m_OnScrollMoveClbck += ScrollMove;

			m_ScrollOffset = m_Header.sizeDelta.y;

			GUIEventManager.m_OnSocialBindChangeClbck += OnSocialBindChanged;
			m_InviteButton.m_OnBtnClickClbck += OnInviteFacebookFriends;
		}

		#region Localization

		public override void Localize()
		{
			m_FriendListHeader.text = LocalizationManager.GetLocalization("win_fr_mf");
			m_InviteDescription.text = LocalizationManager.GetLocalization("win_fr_fi");
			c_Invite = LocalizationManager.GetLocalization("win_fr_inv");
			c_Connect = LocalizationManager.GetLocalization("win_conn");
		}

		#endregion

		protected override void OnEnable()
		{
			// Subscribing before the request means any callbacks it triggers reach this page.
			m_FriendService.Subscribe(this);
			m_FriendService.RequestFriendList();
			ShowRequestProgress();
			LocalizeFacebookButton();
		}

		void OnSocialBindChanged()
		{
			LocalizeFacebookButton();
		}

		void OnInviteFacebookFriends(ComplexButton _button)
		{
			if(IxvotraFB.GetSharedFB().IsLoggedIn())
				IxvotraFB.GetSharedFB().InvitieFacebookFriends();
			else
                APIClient.Instance.ShowFBLogin();
		}

		void LocalizeFacebookButton()
		{
			if(IxvotraFB.GetSharedFB().IsLoggedIn())
				m_InviteButton.SetText(c_Invite);
			else
				m_InviteButton.SetText(c_Connect);
		}

		void ShowRequestProgress()
		{
		}

		void HideRequestProgress()
		{
		}

		/// <summary>
		/// Requests fill the first indices and friends follow, numbered from 1. With 2 requests and
		/// 3 friends, indices 0 and 1 show requests with number 0, index 2 shows m_Friends[0] as 1,
		/// and index 4 shows m_Friends[2] as 3.
		/// </summary>
		void ScrollElementChange(GameObject _gobj, int _index)
		{
			FriendPlayerInfo comp = _gobj.GetComponent<FriendPlayerInfo>();
			if (comp != null)
			{
				int requestCount = m_Requests.Count;
				
				if (_index < requestCount)
					comp.SetData(0, m_Requests[_index], FriendPlayerInfo.Type.Request); // do not show numbers in friend requests
				else
					comp.SetData(_index - requestCount + 1, m_Friends[_index - requestCount], FriendPlayerInfo.Type.Friend);
			}
		}

		void ScrollStart()
		{
			m_FriendsScroll.TryInit(GetCanParentScale(), m_ScrollOffset);
			SetupScroll();
		}

		/// <summary>
		/// Hooks each entry's click, accept and decline events to this page; objects without
		/// FriendPlayerInfo are skipped.
		/// </summary>
		void SetupEntrySubscription(GameObject _gobj)
		{
			FriendPlayerInfo comp = _gobj.GetComponent<FriendPlayerInfo>();
			if (comp == null)
				return;
			comp.m_OnMemClickClbck += OpenMemMenu;
			comp.m_OnAcceptClbck += AcceptRequest;
			comp.m_OnDeclineClbck += DeclineRequest;
		}

		void SetupScroll()
		{
			m_FriendsScroll.Setup(m_Friends.Count+m_Requests.Count, PrefabUnsorted.GuiFriendEntry, false);
		}

		void ScrollMove(float _offset)
		{
			// Any scroll movement hides the action bubble that OpenMemMenu anchors to an entry.
			GUIManager.m_Instance.ActionPanel.Hide(true, false);
		}

		/// <summary>
		/// Exact ordinal match on m_Id; returns the first hit or -1.
		/// </summary>
		int FindFriendIndex(string _id, List<FriendData> _friends)
		{
			for (int i = 0; i < _friends.Count; i++)
			{
				if (string.CompareOrdinal(_id, _friends[i].m_Id) == 0)
					return i;
			}
			return -1;
		}

		public void OnFriendAdded(FriendData _friend)
		{
			m_Friends.Add(_friend);
			SetupScroll();
		}

		/// <summary>
		/// Ids not already in the list are ignored, with no rebuild.
		/// </summary>
		public void OnFriendChanged(FriendData _friend)
		{
			int index = FindFriendIndex(_friend.m_Id, m_Friends);
			if (index >= 0)
			{
				m_Friends[index] = _friend;
				SetupScroll();
			}
		}

		public void OnFriendRemoved(FriendData _friend)
		{
			int index = FindFriendIndex(_friend.m_Id, m_Friends);
			if (index >= 0)
			{
				m_Friends.RemoveAt(index);
				SetupScroll();
			}
		}

		public void OnFriendRequested(FriendData _friend)
		{
			m_Requests.Add(_friend);
			SetupScroll();
		}

		public void OnFriendRequestChanged(FriendData _friend)
		{
			int index = FindFriendIndex(_friend.m_Id, m_Requests);
			if (index >= 0)
			{
				m_Requests[index] = _friend;
				SetupScroll();
			}
		}

		public void OnFriendRequestRemoved(FriendData _friend)
		{
			int index = FindFriendIndex(_friend.m_Id, m_Requests);
			if (index >= 0)
			{
				m_Requests.RemoveAt(index);
				SetupScroll();
			}
		}

		protected override void OnDisable()
		{
			m_FriendService.Unsubscribe(this);

			m_Friends.Clear();
			m_Requests.Clear();
		}

		void OpenMemMenu(FriendPlayerInfo _info)
		{
			GUIManager.m_Instance.ActionPanel.ShowActions(_info.m_RTransform, PnlActions.BubbleType.Everywhere,
														_info.PlayerID, _info.m_GuildId, _info.m_GuildType, _info.m_PlayerName.text, true, true);
		}

		void AcceptRequest(FriendPlayerInfo _info)
		{
			// Only tells the service; the lists change solely through the callbacks above.
			m_FriendService.AcceptFriend(_info.PlayerID);
		}

		void DeclineRequest(FriendPlayerInfo _info)
		{
			m_FriendService.DeclineFriend(_info.PlayerID);
		}
	}
}
