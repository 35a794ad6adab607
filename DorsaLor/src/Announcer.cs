using System;
using System.Collections.Generic;
using UnityEngine;
using DorsaLor;
using DorsaLor.Info;

public partial class Announcer : MonoBehaviour
{
	public enum Type
	{
		Nothing,
		Kill,
		YouWereKilled,
		YouKilled,
		FirstBlood,
		DoubleKill,
		TripleKill,
		Dominating,
		Unstoppable,
		IxvotraGod,
		IxvotraGodYou,
		Ace,
		Welcome,
		TowerDestroyed,
		FlagTaken,
		FlagDropped,
		FlagReturned,
		TeamScore,
		TeamTakesTheLead,
		TeamIncreasesTheLead
	}

	private const Type LastNotImportantMessage = Type.YouKilled;

	[Serializable]
	public struct Announce
	{
		public BaseObject m_Parent;
		public BaseObject m_Victim;
		public HeroType m_ParentHero;
		public HeroType m_VictimHero;
		public Type m_MessageType;
		public bool m_Friend;
		public float m_AddTime;

		public override string ToString()
		{
			return string.Format("Announce(parent = {0} victim = {1} parentHero = {2} victimHero = {3} type = {4} friend = {5} addTime = {6})",
				m_Parent, m_Victim, m_ParentHero, m_VictimHero, m_MessageType, m_Friend, m_AddTime);
		}
	}
}

public partial class Announcer : MonoBehaviour
{
	public AudioClip m_FirstBlood;
	public AudioClip m_DoubleKill;
	public AudioClip m_DoubleKill_Enemy;
	public AudioClip m_TripleKill;
	public AudioClip m_TripleKill_Enemy;
	public AudioClip m_EnemyWasKilled;
	public AudioClip m_AllyWasKilled;
	public AudioClip m_YouWereKilled;
	public AudioClip m_YouKilled;
	public AudioClip m_Dominating;
	public AudioClip m_Dominating_Enemy;
	public AudioClip m_Unstopable;
	public AudioClip m_Unstopable_Enemy;
	public AudioClip m_IxvotraGod;
	public AudioClip m_IxvotraGod_Enemy;
	public AudioClip m_IxvotraGod_You;
	public AudioClip m_TowerDestroyed_Ally;
	public AudioClip m_TowerDestroyed_Enemy;
	public AudioClip m_Ace;
	public AudioClip m_Welcome;
	public AudioClip m_YourFlagTaken;
	public AudioClip m_YourFlagDropped;
	public AudioClip m_YourFlagReturned;
	public AudioClip m_YourTeamScore;
	public AudioClip m_YourTeamTakesTheLead;
	public AudioClip m_YourTeamIncreasesTheLead;
	public AudioClip m_EnemyFlagTaken;
	public AudioClip m_EnemyFlagDropped;
	public AudioClip m_EnemyFlagReturned;
	public AudioClip m_EnemyTeamScore;
	public AudioClip m_EnemyTeamTakesTheLead;
	public AudioClip m_EnemyTeamIncreasesTheLead;

	private const float ANNOUNCE_DELAY = 0.1f;
	private const float ANNOUNCE_SHORT_PERIOD = 1f;
	private const float ANNOUNCE_PERIOD = 3f;

	private static Announcer m_Instance;

	private float m_NextAnnounceTime;

	private DorsaLor.AnnounceMessage m_AnnounceMessage = null;

	public float m_AnnouncesVolume = 1f;
	public FENNOVO.GUICanvasWindow.CanvasType m_Screen = FENNOVO.GUICanvasWindow.CanvasType.Camera1;

	private List<Announce> m_AnnounceList = new List<Announce>();

	private void Awake()
	{
		m_Instance = this;

		EventManager.m_AnnounceFirstBlood += new Action<GamePlayer, GamePlayer>(PlayFirstBlood);
		EventManager.m_PlayerStreakPlayerGP += new Action<GamePlayer, GamePlayer, int>(PlayerStreakKill);
		EventManager.m_PlayerKillingSpree += new Action<GamePlayer, GamePlayer, int>(PlayerSpreeKill);
		EventManager.m_PlayerKilledPlayerGP += new Action<GamePlayer, GamePlayer, List<GamePlayer>>(PlayerKilledPlayer);
		EventManager.m_PlayerMadeAce += new Action<GamePlayer, GamePlayer>(PlayerMadeAce);

		EventManager.m_PlayerTookTheFlag += new Action<PlayerInfo, ArenaFlag>(PlayerTookTheFlag);
		EventManager.m_PlayerDropTheFlag += new Action<PlayerInfo, ArenaFlag>(PlayerDroppedTheFlag);
		EventManager.m_PlayerCapturedTheFlag += new Action<PlayerInfo, ArenaFlag>(PlayerCapturedTheFlag);
		EventManager.m_PlayerReturnedTheFlag += new Action<PlayerInfo, ArenaFlag>(PlayerReturnedTheFlag);
	}

	private void OnDestroy()
	{
		EventManager.m_AnnounceFirstBlood -= new Action<GamePlayer, GamePlayer>(PlayFirstBlood);
		EventManager.m_PlayerStreakPlayerGP -= new Action<GamePlayer, GamePlayer, int>(PlayerStreakKill);
		EventManager.m_PlayerKillingSpree -= new Action<GamePlayer, GamePlayer, int>(PlayerSpreeKill);
		EventManager.m_PlayerKilledPlayerGP -= new Action<GamePlayer, GamePlayer, List<GamePlayer>>(PlayerKilledPlayer);
		EventManager.m_PlayerMadeAce -= new Action<GamePlayer, GamePlayer>(PlayerMadeAce);

		EventManager.m_PlayerTookTheFlag -= new Action<PlayerInfo, ArenaFlag>(PlayerTookTheFlag);
		EventManager.m_PlayerDropTheFlag -= new Action<PlayerInfo, ArenaFlag>(PlayerDroppedTheFlag);
		EventManager.m_PlayerCapturedTheFlag -= new Action<PlayerInfo, ArenaFlag>(PlayerCapturedTheFlag);
		EventManager.m_PlayerReturnedTheFlag -= new Action<PlayerInfo, ArenaFlag>(PlayerReturnedTheFlag);
	}

	private void Update()
	{
		if (m_AnnounceList.Count > 0)
		{
			Announce announce = m_AnnounceList[0];

			if (IsTimeForNextAnnounce(announce) && IsAnnounceHidden())
			{
				AudioClip clip = GetClipByType(announce.m_MessageType, announce.m_Friend);
				if (clip != null)
				{
					PlanetAmbientSounds.PlayOneSound(clip, m_AnnouncesVolume);
				}
				else
				{
#if UNITY_EDITOR
					Debug.LogError("No annonce clip for message: " + announce.m_MessageType);
#endif
				}

				if (ShowMessage(announce))
				{
					m_NextAnnounceTime = UnnyNet.m_LastRealtime + ANNOUNCE_PERIOD;
				}
				else
				{
					m_NextAnnounceTime = UnnyNet.m_LastRealtime + ANNOUNCE_SHORT_PERIOD;
				}
				m_AnnounceList.RemoveAt(0);
			}
		}
	}

	private void PlayInstant(Type messageType, bool friend)
	{
		AudioClip clip = GetClipByType(messageType, friend);
		PlanetAmbientSounds.PlayOneSound(clip, m_AnnouncesVolume);
	}

	private bool IsFriend(BaseObject obj)
	{
		return GameManager.GetGameManager().IsMyFriend(obj);
	}

	private static bool IsFriend(BaseObject.MobTag objTag)
	{
		return GameManager.GetGameManager().IsMyFriend(GameManager.GetGameManager().m_MyPlayer, objTag);
	}

	private void PlayerTookTheFlag(PlayerInfo pInfo, ArenaFlag flag)
	{
		PlayInstant(Type.FlagTaken, IsFriend(flag.m_FlagTag));
	}

	private void PlayerDroppedTheFlag(PlayerInfo pInfo, ArenaFlag flag)
	{
		PlayInstant(Type.FlagDropped, IsFriend(flag.m_FlagTag));
	}

	private const int LeadScores = 2;

	private void PlayerCapturedTheFlag(PlayerInfo pInfo, ArenaFlag flag)
	{
		ArenaManager.TeamInfo[] teamsInfo = flag.m_MyGameManager.m_ArenaManager.m_TeamsInfo;
		if (teamsInfo[ArenaManager.GetEnemyTagOrder(flag.m_FlagTag)].m_SentScores -
		 	teamsInfo[ArenaManager.GetFriendTagOrder(flag.m_FlagTag)].m_SentScores < LeadScores)
		{
			PlayInstant(Type.TeamScore, !IsFriend(flag.m_FlagTag));
		}
		else
		{
			PlayInstant(Type.TeamIncreasesTheLead, !IsFriend(flag.m_FlagTag));
		}
	}

	private void PlayerReturnedTheFlag(PlayerInfo pInfo, ArenaFlag flag)
	{
		PlayInstant(Type.FlagReturned, IsFriend(flag.m_FlagTag));
	}

	public static void UpdateScores(int scores1, int scores2)
	{
		if (scores1 != scores2)
		{
			BaseObject.MobTag teamWithLead = scores1 > scores2 ? BaseObject.MobTag.Team1 : BaseObject.MobTag.Team2;
			if (Mathf.Abs(scores1 - scores2) <= LeadScores)
			{
				m_Instance.PlayInstant(Type.TeamTakesTheLead, IsFriend(teamWithLead));
			}
			else
			{
				m_Instance.PlayInstant(Type.TeamIncreasesTheLead, IsFriend(teamWithLead));
			}
		}
	}

	private bool IsTimeForNextAnnounce(Announce announce)
	{
		return announce.m_AddTime + ANNOUNCE_DELAY <= UnnyNet.m_LastRealtime && m_NextAnnounceTime <= UnnyNet.m_LastRealtime;
	}

	private bool IsAnnounceHidden()
	{
		return m_AnnounceMessage != null ? m_AnnounceMessage.IsHidden : true;
	}

	private bool ShowMessage(Announce announce)
	{
		if (m_AnnounceMessage == null)
		{
			GameObject prefab = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.BattleAnnounce) as GameObject;
			if (prefab != null)
			{
				GameObject parentGO = Instantiate(prefab);
				if (FENNOVO.GUIManager.m_Instance == null)
				{
					return false;
				}
				RectTransform parentRT = FENNOVO.GUIManager.m_Instance.GetCanvasRTrsByType(m_Screen);
				if (parentRT == null)
				{
					return false;
				}

				parentGO.transform.SetParent(parentRT, false);
				m_AnnounceMessage = parentGO.GetComponent<DorsaLor.AnnounceMessage>();
			}
			else
			{
				return false;
			}
		}

		return m_AnnounceMessage.Show(announce);
	}

	private void AddAnnounce(BaseObject parent, BaseObject victim, Type type)
	{
		for (int i = m_AnnounceList.Count - 1; i >= 0; i--) // look for the same and remove (remove in reverse order to avoid shifting elements)
		{
			if (m_AnnounceList[i].m_Parent == parent)
			{
				if (type <= LastNotImportantMessage || (type == Type.DoubleKill && m_AnnounceList[i].m_MessageType == Type.TripleKill))
				{
					return; // don't replace triple kill with double
				}

				if (m_AnnounceList[i].m_MessageType > LastNotImportantMessage)
				{
					if (type == Type.TripleKill && m_AnnounceList[i].m_MessageType == Type.DoubleKill)
					{
						m_AnnounceList.RemoveAt(i); // replace double kill with triple
					}
				}
				else
				{
					m_AnnounceList.RemoveAt(i);
				}
			}
		}

		Announce a = new Announce();
		a.m_Parent = parent;
		a.m_Victim = victim;
		a.m_ParentHero = GetHeroType(parent);
		a.m_VictimHero = GetHeroType(victim);
		a.m_AddTime = UnnyNet.m_LastRealtime;
		a.m_MessageType = type;
		a.m_Friend = parent == null ? true : IsFriend(parent);

		m_AnnounceList.Add(a);
	}

	private HeroType GetHeroType(BaseObject obj)
	{
		GamePlayer gamePlayerObj = obj as GamePlayer;
		if (gamePlayerObj != null)
		{
			return gamePlayerObj.m_HeroType;
		}
		return HeroType.Count;
	}

	private AudioClip GetClipByType(Type type, bool friend = true)
	{
		switch (type)
		{
			case Type.FirstBlood:
				return m_FirstBlood;
			case Type.DoubleKill:
				return friend ? m_DoubleKill : m_DoubleKill_Enemy;
			case Type.TripleKill:
				return friend ? m_TripleKill : m_TripleKill_Enemy;
			case Type.Kill:
				return friend ? m_EnemyWasKilled : m_AllyWasKilled;
			case Type.YouWereKilled:
				return m_YouWereKilled;
			case Type.YouKilled:
				return m_YouKilled;
			case Type.Dominating:
				return friend ? m_Dominating : m_Dominating_Enemy;
			case Type.Unstoppable:
				return friend ? m_Unstopable : m_Unstopable_Enemy;
			case Type.IxvotraGod:
				return friend ? m_IxvotraGod : m_IxvotraGod_Enemy;
			case Type.IxvotraGodYou:
				return m_IxvotraGod_You;
			case Type.Ace:
				return m_Ace;
			case Type.Welcome:
				return m_Welcome;
			case Type.TowerDestroyed:
				return friend ? m_TowerDestroyed_Enemy : m_TowerDestroyed_Ally;
			case Type.FlagTaken:
				return friend ? m_YourFlagTaken : m_EnemyFlagTaken;
			case Type.FlagDropped:
				return friend ? m_YourFlagDropped : m_EnemyFlagDropped;
			case Type.FlagReturned:
				return friend ? m_YourFlagReturned : m_EnemyFlagReturned;
			case Type.TeamScore:
				return friend ? m_YourTeamScore : m_EnemyTeamScore;
			case Type.TeamTakesTheLead:
				return friend ? m_YourTeamTakesTheLead : m_EnemyTeamTakesTheLead;
			case Type.TeamIncreasesTheLead:
				return friend ? m_YourTeamIncreasesTheLead : m_EnemyTeamIncreasesTheLead;
			default:
				return null;
		}
	}

	private void PlayFirstBlood(GamePlayer parent, GamePlayer victim)
	{
		AddAnnounce(parent, victim, Type.FirstBlood);
	}

	private void PlayDoubleKill(GamePlayer parent, GamePlayer victim)
	{
		AddAnnounce(parent, victim, Type.DoubleKill);
	}

	private void PlayTripleKill(GamePlayer parent, GamePlayer victim)
	{
		AddAnnounce(parent, victim, Type.TripleKill);
	}

	private void PlayerStreakKill(GamePlayer parent, GamePlayer victim, int streak)
	{
		if (streak == 2)
		{
			PlayDoubleKill(parent, victim);
		}
		else
		{
			PlayTripleKill(parent, victim);
		}
	}

	private void PlayerMadeAce(GamePlayer parent, GamePlayer victim)
	{
		AddAnnounce(parent, victim, Type.Ace);
	}

	public static void PlayerDestroyedTower(BaseObject parent)
	{
		m_Instance.AddAnnounce(parent, null, Type.TowerDestroyed);
	}

	private void PlayerSpreeKill(GamePlayer parent, GamePlayer victim, int spree)
	{
		if (spree == CommonParameters.GetDominatingKills())
		{
			AddAnnounce(parent, victim, Type.Dominating);
		}
		else
		if (spree == CommonParameters.GetUnstopableKills())
		{
			AddAnnounce(parent, victim, Type.Unstoppable);
		}
		else
		if (spree == CommonParameters.GetUnnyGodKills())
		{
			if (GameManager.GetGameManager().m_MyPlayer == parent)
			{
				AddAnnounce(parent, null, Type.IxvotraGodYou);
			}
			else
			{
				AddAnnounce(parent, victim, Type.IxvotraGod);
			}
		}
	}

	private void PlayerKilledPlayer(GamePlayer parent, GamePlayer victim, List<GamePlayer> supList)
	{
		if (GameManager.GetGameManager().m_MyPlayer == parent)
		{
			AddAnnounce(parent, null, Type.YouKilled);
		}
		else
		if (GameManager.GetGameManager().m_MyPlayer == victim)
		{
			AddAnnounce(parent, null, Type.YouWereKilled);
		}
		else
		if (parent.m_MyGameManager.CanPlayAllAnnounces())
		{
			AddAnnounce(parent, victim, Type.Kill);
		}
	}

	public static void PlayWelcomeSound()
	{
		m_Instance.AddAnnounce(null, null, Type.Welcome);
	}
}
