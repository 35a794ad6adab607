/*
 * Runs the team-assembly screen by linking the friend and enemy invite slot widgets to
 * AssembleTeamService. Awake hooks every slot's selection to an invite popup, gathers the slots
 * into one list and subscribes as the service's client; OnDestroy unsubscribes. Popup choices turn
 * a selected widget into an AssembleTeamSlot (team plus list index) and pass it to the service.
 * The service reports back through the client callbacks with an AssembleTeamSlot, which is mapped
 * back to the same widget to update its state. The parent given to Init is passed to every popup
 * and panel this component opens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DorsaLor.Guild;
using DorsaLor.Info;
using DorsaLor.Network.Chat;

namespace FENNOVO
{
	public sealed class AssembleTeamInfo : MonoBehaviour, IAssembleTeamClient
	{
		/// <summary>
		/// Setting the flag also blocks slot interaction while queued (true makes every slot
		/// non-interactable) and tells the service the new state.
		/// </summary>
		public bool PlayerInQueue
		{
			private get
			{
				return m_PlayerInQueue;
			}
			set
			{
				m_PlayerInQueue = value;
				SetIntractable(!m_PlayerInQueue);
				AssembleTeamService.Instance.SetPlayerQueryState(value);
			}
		}

		/// <summary>
		/// Friend slots are added to m_AllSots before enemy slots; that combined list feeds the
		/// accepted count, the disband reset and the group invite panel.
		/// </summary>
		private void Awake()
		{
			foreach (TeamInviteSlotBase teamInviteSlotBase in this.m_FriendInviteSlots)
			{
				teamInviteSlotBase.m_OnSelect += this.ShowInvitePopup;
				this.m_AllSots.Add(teamInviteSlotBase);
			}
			foreach (TeamInviteSlotBase teamInviteSlotBase2 in this.m_EnemyInviteSlots)
			{
				teamInviteSlotBase2.m_OnSelect += this.ShowInvitePopup;
				this.m_AllSots.Add(teamInviteSlotBase2);
			}
			AssembleTeamService.Instance.Subscribe(this);
		}

		public void Init(ICanParentScale parent, string selectedArena)
		{
			m_Parent = parent;
		}

		/// <summary>
		/// Only the party creator gets this popup. The become-spectator action gets !isSpectator
		/// and the leave action gets isSpectator, so which of them is flagged depends on the
		/// player's current spectator state.
		/// </summary>
		private void ShowSpectratorPopup(RectTransform parent, IPreArenaCharacterSlot slot)
		{
			if (!this.IsPartyCreator())
			{
				return;
			}
			bool isSpectator = AssembleTeamService.Instance.IsPlayerSpectrator();
			GUIManager.m_Instance.PopupPanel.Show(this.m_Parent, parent, new PnlPopup.ActionData[]
			{
				new PnlPopup.ActionData(LocalizationManager.GetLocalization("win_at_bs"), new UnityAction(this.OnBecomeSpectrator), !isSpectator, true),
				new PnlPopup.ActionData(LocalizationManager.GetLocalization("win_at_is"), delegate()
				{
					this.DoShowInvitePanel(slot, new UnityAction<IPreArenaCharacterSlot, string>(this.OnInviteSpectrator));
				}, true, true),
				new PnlPopup.ActionData(LocalizationManager.GetLocalization("win_pa_l"), new UnityAction(this.OnLeave), isSpectator, true)
			});
		}

		private void OnLeave()
		{
			AssembleTeamService.Instance.Leave();
		}

		/// <summary>
		/// An empty or null id does nothing; otherwise the invite panel is hidden before the
		/// spectator invite is sent.
		/// </summary>
		private void OnInviteSpectrator(IPreArenaCharacterSlot slot, string playerId)
		{
			if (string.IsNullOrEmpty(playerId))
			{
				return;
			}
			GUIManager.m_Instance.PnlGroupInvite.Hide(true, false);
			AssembleTeamService.Instance.InviteSpectrator(playerId);
		}

		/// <summary>
		/// The panel invite is flagged by party-creator status, the two chat invites by whether the
		/// service allows that chat type, and invite-by-id passes the developer check as its last
		/// flag; the id input box accepts integers only.
		/// </summary>
		private void ShowInvitePopup(RectTransform parent, IPreArenaCharacterSlot slot)
		{
			GUIManager.m_Instance.PopupPanel.Show(this.m_Parent, parent, new PnlPopup.ActionData[]
			{
				new PnlPopup.ActionData(LocalizationManager.GetLocalization("win_pa_is"), delegate()
				{
					this.ShowInvitePanel(slot);
				}, this.IsPartyCreator(), true),
				new PnlPopup.ActionData(LocalizationManager.GetLocalization("win_pa_ia"), new UnityAction(this.SendInviteToGlobalChat), AssembleTeamService.Instance.CanSendInviteToChat(ChatRoom.ChatType.Global), true),
				new PnlPopup.ActionData(LocalizationManager.GetLocalization("win_pa_ig"), new UnityAction(this.SendInviteToGuildChat), AssembleTeamService.Instance.CanSendInviteToChat(ChatRoom.ChatType.Guild), true),
				new PnlPopup.ActionData(LocalizationManager.GetLocalization("win_pa_ii"), delegate()
				{
					GUIManager.m_Instance.OpenInputBox(delegate(string playerId)
					{
						this.InviteById(playerId, slot);
					}, LocalizationManager.GetLocalization("win_pa_ii"), LocalizationManager.GetLocalization("win_pa_ei"), InputField.ContentType.IntegerNumber);
				}, true, GameManager.GetGameManager().m_LandLord.GetPlayerPrivileges().IsDeveloper())
			});
		}

		/// <summary>
		/// GetSlot throws if the widget is in neither slot list.
		/// </summary>
		private void InviteById(string playerId, IPreArenaCharacterSlot slot)
		{
			AssembleTeamSlot slot2 = this.GetSlot(slot);
			AssembleTeamService.Instance.InvitePlayer(slot2, playerId);
		}

		private void OnBecomeSpectrator()
		{
			GameManager.GetGameManager().m_RequestManager.BecomeASpectator(null);
		}

		private void SendInviteToGuildChat()
		{
			AssembleTeamService.Instance.SendInviteToChat(ChatRoom.ChatType.Guild);
		}

		private void SendInviteToGlobalChat()
		{
			AssembleTeamService.Instance.SendInviteToChat(ChatRoom.ChatType.Global);
		}

		/// <summary>
		/// With no party info this returns false, not an error.
		/// </summary>
		private bool IsPartyCreator()
		{
			PartyInfo partyInfo = GameManager.GetGameManager().m_LandLord.GetPartyInfo();
			return partyInfo != null && GameManager.GetGameManager().m_MyPlayerId == partyInfo.GetCreator();
		}

		private void ShowInvitePanel(IPreArenaCharacterSlot characterSlotData)
		{
			this.DoShowInvitePanel(characterSlotData, new UnityAction<IPreArenaCharacterSlot, string>(this.InviteClick));
		}

		/// <summary>
		/// Builds the invite candidates: guild members other than the local player who are also in
		/// the guild chat room, minus current party members and players already in friend slots. If
		/// chat is not logged in or there is no guild room, the list and party info stay null and
		/// the panel is shown with nulls. Example: guild {self, B, C}, chat has B and C, party has
		/// C, friend slot 1 holds B, so the list ends empty.
		/// </summary>
		private void DoShowInvitePanel(IPreArenaCharacterSlot characterSlotData, UnityAction<IPreArenaCharacterSlot, string> onSelect)
		{
			List<Mate> list = null;
			PartyInfo partyRoomInfo = null;
			if (Chat.GetInstance().IsLogin())
			{
				ChatRoom room = Chat.GetInstance().GetRoom(ChatRoom.ChatType.Guild);
				if (room != null)
				{
					List<GuildMemberInfo> guildMembers = GUIManager.m_MyGameManager.m_LandLord.Guild.GetMembers();
					List<ChatMember> chatMembers = room.GetMembers();
					partyRoomInfo = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo();
					list = new List<Mate>();
					// A guild with only the local player leaves an empty, non-null list.
					if (guildMembers.Count > 1)
					{
						for (int i = 0; i < guildMembers.Count; i++)
						{
							if (!string.Equals(guildMembers[i].GetId(), GUIManager.m_MyGameManager.m_LandLord.PlayerId))
							{
								for (int j = 0; j < chatMembers.Count; j++)
								{
									if (string.Equals(chatMembers[j].GetPlayerId(), guildMembers[i].GetId()))
									{
										string guildId = GUIManager.m_MyGameManager.m_LandLord.Guild.GetGuildId();
										GuildApi.GuildType guildType = GUIManager.m_MyGameManager.m_LandLord.Guild.GetGuildType();
										list.Add(new Mate(chatMembers[j].GetPlayerId(), guildMembers[i].GetName(), guildId, guildType));
										// Stopping at the first chat match adds at most one Mate
										// per guild member, even if the chat lists that id more
										// than once.
										break;
									}
								}
							}
						}
						if (partyRoomInfo != null)
						{
							List<PartyMember> partyMembers = partyRoomInfo.GetMembers();
							for (int k = 0; k < partyMembers.Count; k++)
							{
								// FindIndex runs the lambda right away, so it reads the current k;
								// only the first matching Mate is removed.
								int mateIndex = list.FindIndex((Mate x) => string.Equals(x.m_Id, partyMembers[k].GetPlayerId()));
								if (mateIndex >= 0)
								{
									list.RemoveAt(mateIndex);
								}
							}
						}
						// Starts at index 1, so the player in friend slot 0 is not filtered out
						// here.
						for (int l = 1; l < this.m_FriendInviteSlots.Count; l++)
						{
							int mateIndex = list.FindIndex((Mate x) => string.Equals(x.m_Id, this.m_FriendInviteSlots[l].GetPlayerId()));
							if (mateIndex >= 0)
							{
								list.RemoveAt(mateIndex);
							}
						}
					}
				}
			}
			GUIManager.m_Instance.PnlGroupInvite.Show(this.m_Parent, characterSlotData, list, partyRoomInfo, this.m_AllSots, onSelect);
		}

		/// <summary>
		/// An empty or null id does nothing; the invite is sent before the panel is hidden.
		/// </summary>
		private void InviteClick(IPreArenaCharacterSlot characterSlotData, string playerId)
		{
			if (string.IsNullOrEmpty(playerId))
			{
				return;
			}
			AssembleTeamService.Instance.InvitePlayer(this.GetSlot(characterSlotData), playerId);
			GUIManager.m_Instance.PnlGroupInvite.Hide(true, false);
		}

		/// <summary>
		/// The cast throws if the slot is some other IPreArenaCharacterSlot type. The friend list
		/// is searched first; the list position becomes the slot number, e.g. the third enemy
		/// widget gives (Enemy, 2).
		/// </summary>
		private AssembleTeamSlot GetSlot(IPreArenaCharacterSlot original)
		{
			int slotIndex = this.m_FriendInviteSlots.IndexOf((TeamInviteSlotBase)original);
			if (slotIndex >= 0)
			{
				return new AssembleTeamSlot(AssemblingTeam.Player, slotIndex);
			}
			slotIndex = this.m_EnemyInviteSlots.IndexOf((TeamInviteSlotBase)original);
			if (slotIndex >= 0)
			{
				return new AssembleTeamSlot(AssemblingTeam.Enemy, slotIndex);
			}
			throw new InvalidOperationException("Can't find slot index. Bullshit that shouldn't happen ever");
		}

		/// <summary>
		/// Counts accepted slots across both teams.
		/// </summary>
		public int GetAcceptedPartyMembersCount()
		{
			int acceptedCount = 0;
			foreach (IPreArenaCharacterSlot preArenaCharacterSlot in this.m_AllSots)
			{
				if (preArenaCharacterSlot.IsAccepted())
				{
					acceptedCount++;
				}
			}
			return acceptedCount;
		}

		private void SetIntractable(bool value)
		{
			using (List<TeamInviteSlotBase>.Enumerator enumerator = this.m_FriendInviteSlots.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					TeamInviteSlotBase teamInviteSlotBase = enumerator.Current;
					teamInviteSlotBase.Intractable = value;
				}
			}
			using (List<TeamInviteSlotBase>.Enumerator enumerator2 = this.m_EnemyInviteSlots.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					TeamInviteSlotBase teamInviteSlotBase2 = enumerator2.Current;
					teamInviteSlotBase2.Intractable = value;
				}
			}
		}

		/// <summary>
		/// Service callbacks map the AssembleTeamSlot back to its widget and set that widget's
		/// state.
		/// </summary>
		public void OnClearMemberSlot(AssembleTeamSlot slot)
		{
			TeamInviteSlotBase slot2 = this.GetSlot(slot);
			slot2.SetCanInvite();
		}

		public void OnMemberWait(AssembleTeamSlot slot, string playerId)
		{
			TeamInviteSlotBase slot2 = this.GetSlot(slot);
			slot2.SetConfirmWait(playerId);
		}

		public void OnMemberAccepted(AssembleTeamSlot slot, string playerId, TeamMemberData data)
		{
			TeamInviteSlotBase slot2 = this.GetSlot(slot);
			slot2.SetAccepted(playerId, data);
		}

		/// <summary>
		/// Resets every slot on both teams to the invitable state.
		/// </summary>
		public void OnPartyDisbanded()
		{
			foreach (IPreArenaCharacterSlot preArenaCharacterSlot in this.m_AllSots)
			{
				preArenaCharacterSlot.SetCanInvite();
			}
		}

		public void OnPartyChangeSize(int count)
		{
		}

		public void OnSpectratorCountChange(int count)
		{
		}

		public void OnEnterQueue()
		{
		}

		public void OnPreareToForceQueue(bool value)
		{
		}

		public void OnForceQueueCountdown(int seconds)
		{
		}

		/// <summary>
		/// Reverse of the widget-to-slot lookup. An index outside the list makes the List indexer
		/// throw, and an unknown team throws ArgumentException.
		/// </summary>
		private TeamInviteSlotBase GetSlot(AssembleTeamSlot slot)
		{
			switch (slot.m_Team)
			{
			case AssemblingTeam.Player:
				return this.m_FriendInviteSlots[slot.m_Slot];
			case AssemblingTeam.Enemy:
				return this.m_EnemyInviteSlots[slot.m_Slot];
			default:
				throw new ArgumentException("Wrong team");
			}
		}

		/// <summary>
		/// Stops the service from calling back into a destroyed component.
		/// </summary>
		private void OnDestroy()
		{
			AssembleTeamService.Instance.Unsubscribe(this);
		}

		/// <summary>
		/// The position of a slot in this list is the slot number exchanged with the service for
		/// the Player team.
		/// </summary>
		public List<TeamInviteSlotBase> m_FriendInviteSlots;

		public List<TeamInviteSlotBase> m_EnemyInviteSlots;

		private ICanParentScale m_Parent;

		private bool m_PlayerInQueue;

		/// <summary>
		/// Friend then enemy slots, filled once in Awake.
		/// </summary>
		private readonly List<IPreArenaCharacterSlot> m_AllSots = new List<IPreArenaCharacterSlot>();
	}
}
