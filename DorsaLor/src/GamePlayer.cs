/*
 * Runs one hero character as a Unity component. It keeps its talent scrolls, which are learned,
 * activated and upgraded through server requests, and it builds the spell list that the active
 * talents give. It also handles purchases of skins, chests, subscriptions and guild experience,
 * the inventory slots, the follow camera, touch input and network messages. Most actions check
 * locally, send a request through m_MyGameManager.m_RequestManager and then, in the response
 * callback, update PlayerInfo and ScrollsInfo before UpdateScrolls sorts m_ActiveTalents and
 * rebuilds m_AvailableSpells. InitPlayerInfo has to run first, because it sets m_PlayerId and
 * m_CharacterId, and every GetPlayerInfo lookup depends on them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorsaLor;
using System;
using DorsaLor.Guild;
using DorsaLor.Info;
using DorsaLor.Network.Request.Planet;
using DorsaLor.Scripts;
using FENNOVO;
using UnityEngine.Events;

public class GamePlayer : GameMobBase
{
	public const int CurrentItemsVersion = 3;

	string _CharacterId = "Test_1";

	/// <summary>
	/// Setting the character id also asks the request manager, when one exists, to run
	/// CheckForMyPlayer on this player. The setter reads m_MyGameManager without a null check, so
	/// the manager must be assigned before the first assignment.
	/// </summary>
	public string m_CharacterId
	{
		get
		{
			return _CharacterId;
		}
		set
		{
			_CharacterId = value;

            if (m_MyGameManager.m_RequestManager != null)
            {
                m_MyGameManager.m_RequestManager.CheckForMyPlayer(this);
            }
        }
	}
	/// <summary>
	/// Account id that GetPlayerInfo uses to find the PlayerInfo. InitPlayerInfo derives it from
	/// the character id through GameManager.GetPlayerId before anything else reads player data.
	/// </summary>
	string m_PlayerId = "Test";
	/// <summary>
	/// Unity's serializer skips the three ratings. InitPlayerInfo copies them from PlayerInfo only
	/// when the stored rating is non-null, so otherwise they keep their earlier value.
	/// </summary>
	[System.NonSerialized]public Rating m_PVPRating;
	[System.NonSerialized]public Rating m_PVPNewRating;
	[System.NonSerialized]public Rating m_WorldRating;

	[System.NonSerialized] public HeroType m_HeroType;
	public bool m_IsBot;

    /// <summary>
    /// Inventory slots. PrepareItems allocates this array only in limited-spells mode, and every
    /// item method indexes it directly, so those methods expect that mode.
    /// </summary>
    ItemNewSlot[] m_ItemSlots = null;

    /// <summary>
    /// OnTalentLearned fires from UpgradeScrollFinish and TalentResearchStart from LearnScroll.
    /// OnActiveSpellAdd receives the character id and the spell each time AddActiveSpell runs.
    /// </summary>
    public System.Action<TalentBase> OnTalentLearned;
    public System.Action<RequestStatus> TalentResearchStart;
    public System.Action<string,ElementBase> OnActiveSpellAdd;

    /// <summary>
    /// Crystal cost computed by the most recent TrySpeedUpScroll. ScrollSpeedUpResponse reads it
    /// back for analytics, because the request object does not carry the price.
    /// </summary>
    int m_LastCrystalsForSpeedUp = 0;

    /// <summary>
    /// Handle of the single pending scroll-upgrade timer. It lets a new timer stop the previous
    /// one.
    /// </summary>
    Coroutine m_UpgradeScrollCoroutine = null;

    /// <summary>
    /// Keeps at most one UpgradeScroll coroutine alive per player: starting a timer for any talent
    /// stops the one already running, even if that one was for a different talent.
    /// </summary>
    private void StartUpgradeScrollCoroutine(string charId, TalentBase talent, float time)
    {
        if (m_UpgradeScrollCoroutine != null)
        {
            StopCoroutine(m_UpgradeScrollCoroutine);
        }
        m_UpgradeScrollCoroutine = StartCoroutine(UpgradeScroll(charId, talent, time));
    }

    

    /// <summary>
    /// Runs after the base class has finished the object. It tells the arena manager, spawns the
    /// final death effect under the player's transform and raises the GUI teammate event.
    /// </summary>
    protected override void FullyKillObject()
    {
        base.FullyKillObject();

        // notify arena about
        m_MyGameManager.m_ArenaManager.PlayerWasFullyKilled(this);

        // if we allow ressing, this effect will cover start cooldown effect
        var effect = PrefabManager.GetClientOnlyPrefabCopyLocal(PrefabPlayerClient.DeathFinal_Effect, m_Transform);

        GUIEventManager.OnTeammateFullyKilled(this);
    }
    /// <summary>
    /// Clears any queued spell and gesture first, so nothing queued fires after death, then plays
    /// effects and notifies listeners before the base class kills the object.
    /// </summary>
    public override void KillObject(ushort killTime, bool dropItems)
    {
        PutSpellInQueue(null);

        if (m_MyGameManager.IsPeacefulMode())
        {
            // The resurrection coroutine is hosted on the game manager rather than on this
            // component. Disabling or destroying this player object therefore does not stop it.
            m_MyGameManager.StartCoroutine(RessurectObjectOnMyPlanet());
        }

		PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.Death_Effect, m_Transform);

        m_MyGameManager.m_EventManager.OnPlayerDied(this);
        
        base.KillObject(killTime, dropItems);

        // The spirit buff is added after base.KillObject, so it is applied to the already-dead
        // object.
        BuffSpirit buffSpirit = new BuffSpirit(this);
        AddBuff(buffSpirit);

		// ushort.MaxValue as killTime skips the arena's PlayerDied notification. Every other value
		// reports the death.
		if (killTime != ushort.MaxValue)
		{
			m_MyGameManager.m_ArenaManager.PlayerDied(this);
		}

        // notify arena about
        // this is for defence tournament version
        // < if all team members dies
        if (m_MyGameManager.IsResponsibleForDecisions() && m_MyGameManager.DoPlayersHaveResurrection() && m_TeamMates != null)
        {
            // Only the decision-making side, in modes with resurrection, checks whether the whole
            // team is down. A single living teammate stops the scan early.
            bool atLeastOneTeamMateIsAlive = false;
            for (int q = 0; q < m_TeamMates.Count; q++)
            {
                if (!m_TeamMates[q].IsDead())
                {
                    atLeastOneTeamMateIsAlive = true;
                    break;
                }
            }
            if (!atLeastOneTeamMateIsAlive)
            {
                // kill all the team
                FullyKillObject();
                // When no teammate is alive, this player and each teammate that is dead but not
                // yet fully dead are finished off. Then the arena learns that the team with this
                // mobTag was eliminated.
                for (int q = 0; q < m_TeamMates.Count; q++)
                {
                    if (m_TeamMates[q].IsDead() && !m_TeamMates[q].IsDeadFully())
                    {
                        m_TeamMates[q].FullyKillObject();
                    }
                }
                m_MyGameManager.m_ArenaManager.TeamWasEliminated(mobTag);
            }
        }
    }

    /// <summary>
    /// Clears the active talent list and the player's info object before the base teardown. The
    /// info clear is skipped when GetPlayerInfo returns null, for example when no game manager is
    /// set.
    /// </summary>
    protected override void OnDestroy()
    {
        m_ActiveTalents.Clear();
        var charInfo = GetPlayerInfo();
        if (charInfo != null)
        {
            charInfo.Clear();
        }
        base.OnDestroy();
    }

    public override float GetVisionRadius()
	{
		return CommonParameters.GetCharVisionRadius();
	}

    /// <summary>
    /// The resurrection animation prefab spawns only when animate is true. The base resurrection
    /// runs in either case.
    /// </summary>
    public override void RessurectObject(byte percentage, bool animate = true, bool synch = true)
	{
		base.RessurectObject(percentage, animate, synch);

		if (animate)
		{
			PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.ResurrectionAnimation, m_Transform);
		}
	}

    #region CameraFunctions

    private float _CameraDistance = 1.0f;
	/// <summary>
	/// Scale factor applied to both static camera offsets. CameraListener is notified only when the
	/// value actually changes, compared exactly as floats.
	/// </summary>
	public float m_CameraDistance {
		set {
			if (_CameraDistance != value) {
				_CameraDistance = value;
				CameraListener.DistanceWasChanged();
			}
		}
		get { return _CameraDistance; }
	}

	public Vector3 m_CameraLookAtPoint = Vector3.zero;

	/// <summary>
	/// Static, so every player shares these base camera offsets. GetCameraDistanceUp and
	/// GetCameraDistanceAway multiply them by the per-player m_CameraDistance: at 1.0 they give 50
	/// up and 40 away, and at 0.5 they give 25 and 20.
	/// </summary>
	public static float m_CameraDistanceUp = 50f;
	public static float m_CameraDistanceAway = 40f;
	public float GetCameraDistanceUp()
	{
		return m_CameraDistanceUp * m_CameraDistance;
	}
	public float GetCameraDistanceAway()
	{
		return m_CameraDistanceAway * m_CameraDistance;
	}

    #endregion

    #region Talents-Spells
    /// <summary>
    /// Talents currently in effect, each paired with its scroll. UpdateScrolls keeps the list
    /// sorted by row, and the spell list is rebuilt from it.
    /// </summary>
    public List<ScrollTalent> m_ActiveTalents = new List<ScrollTalent>();
	/// <summary>
	/// Every talent the character knows, active or not. CreateScrollsList rebuilds it from
	/// ScrollsInfo, and LearnScroll appends to it.
	/// </summary>
	public List<TalentBase> m_LearntTalents = new List<TalentBase>();

	public List<ScrollTalent> GetActiveTalents()
	{
		return m_ActiveTalents;
	}

	/// <summary>
	/// Adds a spell outside the talent rebuild and sets this player as its parent. Any later
	/// UpdateSpellsFromTalents call clears it again through ClearAvailableSpells.
	/// </summary>
	public void AddActiveSpell(ElementBase spell)
	{
		m_AvailableSpells.Add(spell);
        spell.m_Parent = this;
        if(OnActiveSpellAdd!=null)
        {
            OnActiveSpellAdd(m_CharacterId, spell);
        }
	}

	/// <summary>
	/// Pairs a new-spell talent with the level of its scroll, so both are collected before any
	/// spell object is requested.
	/// </summary>
	class SpellToLearn
	{
		public TalentNewSpell m_Talent;
		public int m_Level;
	}

	/// <summary>
	/// Rebuilds m_AvailableSpells from the active new-spell talents. Each talent asks SpellManager
	/// for a spell of its type at its scroll's level, and the spell takes the talent's icon and row
	/// as its slot.
	/// </summary>
	private void UpdateSpellsFromTalents()
	{
		ClearAvailableSpells();
		List<SpellToLearn> spellList = new List<SpellToLearn>();
		for (int i = 0; i < m_ActiveTalents.Count; i++)
		{
			ScrollTalent talent = m_ActiveTalents[i];
			var talentType = talent.GetBaseTalent().m_TalentType;
			// Only NewSpell talents produce spells here. Upgrade and passive talents are handled
			// afterwards by UpdateSpellUpgrades.
			if (talentType != TalentType.NewSpell)
				continue;

			var talentNewSpell = talent.GetBaseTalent() as TalentNewSpell;

			if (talentNewSpell != null)
			{
				SpellToLearn spellToLearn = new SpellToLearn();
				spellToLearn.m_Talent = talentNewSpell;
				spellToLearn.m_Level = talent.GetScroll().GetLevel();
				spellList.Add(spellToLearn);
			}
		}

		// Without limited spells, no charge limits are set on talent spells. In limited mode,
		// charges come from the item-slot tables.
		if (!m_MyGameManager.IsLimitedSpells())
		{
			for (short i = 0; i < spellList.Count; i++)
			{
				ActiveSpell active = SpellManager.GetSpell(spellList[i].m_Talent.m_SpellType, spellList[i].m_Level) as ActiveSpell;
				active.m_IcoType = spellList[i].m_Talent.TalentIco;
				active.m_SpellSlot = (byte)spellList[i].m_Talent.m_Row;
				m_AvailableSpells.Add(active);
			}
		}
		else
		{
			for (short i = 0; i < spellList.Count; i++)
			{
				ActiveSpell active = SpellManager.GetSpell(spellList[i].m_Talent.m_SpellType, spellList[i].m_Level) as ActiveSpell;
				active.m_IcoType = spellList[i].m_Talent.TalentIco;
				active.m_SpellSlot = (byte)spellList[i].m_Talent.m_Row;
                // Row 0 spells keep their default charges. A spell in row r uses item slot r + 1,
                // because slot 0 belongs to the food spell: row 2 reads the limit and start count
                // of slot 3.
                if (active.m_SpellSlot != 0)
                {
                    byte slot = (byte)(active.m_SpellSlot + 1);
                    active.MaxSpellCharges = ItemNewManager.GetSpellLimitForSlot(slot);
                    active.SpellChargesCount = ItemNewManager.GetSpellInitCountForSlot(slot);
                }

				m_AvailableSpells.Add(active);
			}
		}

		// be sure that all actives have player as parent
		for (short i = 0; i < m_AvailableSpells.Count; i++)
		{
			m_AvailableSpells[i].m_Parent = this;
		}
		spellList.Clear();
	}

	/// <summary>
	/// Applies the non-spell talents to the freshly built spell list. Upgrade talents change a
	/// spell the player already has and are skipped when no spell of that type exists. Passive
	/// buffs are collected and applied to the player after the loop.
	/// </summary>
	private void UpdateSpellUpgrades()
	{
		List<TalentPassiveBuff> buffs = new List<TalentPassiveBuff>();
		List<TalentPassiveBuff> passiveBuffs = new List<TalentPassiveBuff>();
		for (int i = 0; i < m_ActiveTalents.Count; i++)
		{
			var talent = m_ActiveTalents[i].GetBaseTalent();
			switch (talent.m_TalentType)
			{
				case TalentType.UpgradeSpell:
				{
					// check if person has this spell (actives and passives)
					TalentSpellUpgrade upd = talent as TalentSpellUpgrade;
					if (upd == null)
						break;
					var buildSpell = GetSpellByType(upd.m_SpellType);
					if (buildSpell == null)
						break;
					upd.UpgradeSpell(buildSpell);
					break;
				}
				case TalentType.PassiveBuff:
				{
					//permanent effect
					//needs same behaviour as spell buff
					TalentPassiveBuff talentUpgrade = talent as TalentPassiveBuff;
					if (talentUpgrade == null)
					{
						break;
					}
					passiveBuffs.Add(talentUpgrade);
					buffs.Add(talentUpgrade);
					break;
				}
			}
		}
		for (int i = 0; i < passiveBuffs.Count; i++)
		{
			passiveBuffs[i].ApplyBuffToPlayer(this);
		}
	}

	/// <summary>
	/// Removes the first active talent with the same numeric id and returns. If none matches it
	/// only logs an error, and the list is unchanged.
	/// </summary>
	private void RemoveTalentImmediately(TalentBase talent)
	{
		for (int i = 0; i < m_ActiveTalents.Count; i++)
		{
			// talent was reaserched, so reference is different
			if (m_ActiveTalents[i].GetBaseTalent().m_TalentIntId == talent.m_TalentIntId)
			{
				m_ActiveTalents.RemoveAt(i);
				return;
			}
		}

		// Reached only when no active talent matched the id.
		Debug.LogErrorFormat("RemoveTalentImmediately: {0} is not active", talent.m_TalentIntId);
	}

	/// <summary>
	/// Makes a talent active locally once the server has agreed. An id belonging to another
	/// character is forwarded to that GamePlayer, using the default updateTalents, or silently
	/// dropped if no such player exists.
	/// </summary>
	private void ActivateTalentConfirmed(string charId, TalentBase talent, bool updateTalents = true, bool sync = true)
    {
        if (charId != m_CharacterId)
        {
			GamePlayer bot = m_MyGameManager.GetGamePlayer(charId);
			if(bot == null)
			{
				return;
			}
			bot.ActivateTalentConfirmed(charId, talent);
			return;
        }

		PublicInfo publicInfo = GetPlayerInfo().GetCharacter(charId).GetPublicInfo();
		if (publicInfo == null)
			return;

		ScrollsInfo scrollsInfo = publicInfo.GetScrollsInfo();

		// remove all other talents from this row and get removed talents
		List<TalentBase> removedTalents = new List<TalentBase>();
		// Only one new-spell talent may be active per row. Activating B in row 1 while A is active
		// there removes A from m_ActiveTalents and deactivates A's scroll before B is added.
		if (talent.m_TalentType == TalentType.NewSpell)
		{
	        int salt = talent.m_Row;
	        // Walks backwards so RemoveAt does not shift entries that are still to be visited.
	        for (int i = m_ActiveTalents.Count - 1; i >= 0; i--)
	        {
				var tal = m_ActiveTalents[i].GetBaseTalent();
				if (tal.m_TalentType != TalentType.NewSpell)
					continue;
				if (salt != tal.m_Row)
					continue;
				removedTalents.Add(tal);
				m_ActiveTalents.RemoveAt(i);
	        }

			for (int i = 0; i < removedTalents.Count; i++)
			{
				scrollsInfo.DeactivateScroll(removedTalents[i].m_TalentIntIdStr);
			}
		}

		// The ScrollTalent is built around whatever scroll ScrollsInfo holds for the id, and then
		// the scroll is marked active.
		Scroll newScroll = scrollsInfo.GetScroll(talent.m_TalentIntIdStr);
		m_ActiveTalents.Add(new ScrollTalent(talent, newScroll));
		scrollsInfo.ActivateScroll(talent.m_TalentIntIdStr);

		// The rebuild and the GUI event run only for this player's own character and only when
		// updateTalents is set. LearnScroll's default path passes false here.
		if (updateTalents && charId == m_CharacterId)
		{
			UpdateScrolls();
			GUIEventManager.OnTalentActivate(m_CharacterId, talent);
		}
	}
    /// <summary>
    /// Server callback for ActivateScroll. On success it resolves the talent from the character's
    /// hero type and the short id, then confirms it locally. Failures are ignored here.
    /// </summary>
    private void ActivateTalentResponse(BaseRequest request)
    {
        if (request.m_Status == RequestStatus.Success)
        {
            ActivateScrollRequest actReq = request as ActivateScrollRequest;
            if (actReq != null)
            {
				PublicInfo pubInfo = GetPlayerInfo().GetCharacter(actReq.CharId).GetPublicInfo();
				if (pubInfo == null)
					return;
				TalentBase talent = TalentsManager.GetTalentByShortId(pubInfo.HeroType, actReq.GetTalentId());
                ActivateTalentConfirmed(actReq.CharId, talent);
            }
        }
    }

	/// <summary>
	/// Checks in order that the talent exists, that the character has public info, that the scroll
	/// is known and that it is not already active. With sync it then sends the activation request,
	/// and ActivateTalentResponse later applies it.
	/// </summary>
	public InstanceErrors ActivateScroll(string charId, TalentBase talent, ref int time, bool sync = true)
	{
		if (talent == null)
		{
			return InstanceErrors.TalentIsNull;
		}
		PlayerInfo playerInfo = GetPlayerInfo();

		PublicInfo pubInfo = playerInfo.GetCharacter(charId).GetPublicInfo();
		if (pubInfo == null)
			return InstanceErrors.NoPublicCharInfo;
		ScrollsInfo scrollsInfo = pubInfo.GetScrollsInfo();
		if (!scrollsInfo.IsKnownScroll(talent.m_TalentIntIdStr))
		{
			return InstanceErrors.YouDontKnowThisTalent;
		}
		// the scroll should be not active
		if (scrollsInfo.IsScrollActive(talent.m_TalentIntIdStr))
		{
			return InstanceErrors.TalentIsAlreadyActive;
		}
		// With sync false only the checks run. LearnScroll uses that and then calls
		// ActivateTalentConfirmed itself.
		if (sync)
		{
			m_MyGameManager.m_RequestManager.ActivateScroll(charId, talent.m_TalentIntId, ActivateTalentResponse);
		}
		return InstanceErrors.NoError;
	}

	/// <summary>
	/// Adds a scroll for a talent and returns it through scroll, which is null after any early
	/// exit. Calls for another character id are forwarded to that character's GamePlayer with the
	/// same arguments.
	/// </summary>
	public void LearnScroll(string charId, TalentBase talent, out Scroll scroll, bool updateScrolls = true, bool def = false, bool skipResearch = false)
    {
        if (charId != m_CharacterId)
        {
			GamePlayer bot = m_MyGameManager.GetGamePlayer(charId);
			if (bot == null)
			{
				Debug.LogErrorFormat("LearnTalent: player is null for {0} ", charId);
				scroll = null;
				return;
			}
			bot.LearnScroll(charId, talent, out scroll, updateScrolls, def, skipResearch);
			return;
        }

		PlayerInfo playerInfo = GetPlayerInfo();
		if (playerInfo == null)
		{
			Debug.LogErrorFormat("LearnTalent: player info is null for {0} ", charId);
			scroll = null;
			return;
		}
		PublicInfo pubInfo = playerInfo.GetCharacter(charId).GetPublicInfo();

		if (pubInfo == null)
		{
			Debug.LogErrorFormat("LearnTalent: char info is null for {0} ", charId);
			scroll = null;
			return;
		}
		// The talent is recorded as learnt before the scroll is created. CreateScrollsList later
		// clears and rebuilds this list from ScrollsInfo.
		m_LearntTalents.Add(talent);

		ScrollsInfo scrollsInfo = pubInfo.GetScrollsInfo();

		// first at all we researh 1% for starting talents
		int prc = ((talent.m_TalentType == TalentType.NewSpell) && ((TalentNewSpell)talent).m_SpellType == SpellType.FireShield) ? 5 : 1;

		// The FireShield new-spell talent gets 5 instead of 1 as the second argument to AddScroll.
		// Every scroll starts with a count of 1.
		int count = 1;

		scroll = scrollsInfo.AddScroll(talent.m_TalentIntIdStr, prc, count);

		// With def, the talent is checked without a server request and then activated locally.
		// LearnDefaultTalents relies on this for starting talents.
		if (def)
        {
			int time = 0;
			ActivateScroll(charId, talent, ref time, false);
			ActivateTalentConfirmed(charId, talent, false, true);
		}

		// TalentResearchStart always reports Success here, because no request is involved on this
		// path.
		if (updateScrolls)
		{
			UpdateScrolls();
			if (TalentResearchStart != null)
			{
                TalentResearchStart(RequestStatus.Success);
            }
		}
    }

	/// <summary>
	/// Linear search of m_LearntTalents by numeric id. A null list counts as no match.
	/// </summary>
	public bool isTalentAmongLearnt(int id)
	{
		if (m_LearntTalents == null)
		{
			return false;
		}
		for (int i = 0; i < m_LearntTalents.Count; i++)
		{
			if (m_LearntTalents[i].m_TalentIntId == id)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Waits the given time plus 0.3 before asking to finish the upgrade. While the server clock
	/// says the research is not over, TryUpgradeScrollFinish writes the remaining time back into
	/// time and the loop waits again. Any other result ends the coroutine.
	/// </summary>
	private IEnumerator UpgradeScroll(string charId, TalentBase talent, float time)
    {
        yield return new WaitForSeconds(time + 0.3f);
		InstanceErrors er = TryUpgradeScrollFinish(charId, talent, ref time);
        while (er == InstanceErrors.TalentIsNotLearntYet)
        {
            yield return new WaitForSeconds(time + 0.3f);
			er = TryUpgradeScrollFinish(charId, talent, ref time);
        }
    }

	/// <summary>
	/// Checks the talent, the public info, that the scroll is known and that a learning entry is in
	/// progress. If the finish time is still ahead it reports the remaining time, otherwise it
	/// sends the finish request.
	/// </summary>
	public InstanceErrors TryUpgradeScrollFinish(string charId, TalentBase talent, ref float time)
    {
        if (talent == null)
        {
			return InstanceErrors.TalentIsNull;
        }
		PlayerInfo playerInfo = GetPlayerInfo();

		PublicInfo pubInfo = playerInfo.GetCharacter(charId).GetPublicInfo();
		if (pubInfo == null)
			return InstanceErrors.NoPublicCharInfo;
		ScrollsInfo scrollsInfo = pubInfo.GetScrollsInfo();
		if (!scrollsInfo.IsKnownScroll(talent.m_TalentIntIdStr))
		{
			return InstanceErrors.YouDontKnowThisTalent;
		}

		LearningTalent learningTalent = playerInfo.GetLearningTalent(talent.m_TalentIntId);
		// the scroll should be not active
		if (learningTalent == null || !learningTalent.IsLearning())
		{
			return InstanceErrors.TalentIsAlreadyLearnt;
		}

		// Example: with a finish time of 1000 and a server time of 990, time becomes 10, and the
		// coroutine sleeps 10.3 before retrying.
		if (learningTalent.GetFinishTime() > ServerTime.GetServerTime())
		{
			time = learningTalent.GetFinishTime() - ServerTime.GetServerTime();
			return InstanceErrors.TalentIsNotLearntYet;
		}
        m_MyGameManager.m_RequestManager.UpgradeSrcollFinish(charId, talent.m_TalentIntId, UpgradeFinishResponse);
		return InstanceErrors.NoError;
    }
    /// <summary>
    /// Success applies the finish locally. If the server answers that the research is still
    /// running, the timer is restarted with the server's "time" value, so local and server clocks
    /// are brought back together.
    /// </summary>
    private void UpgradeFinishResponse(BaseRequest request)
    {
        if (request.m_Status == RequestStatus.Success)
        {
            UpgradeScrollFinishRequest actReq = request as UpgradeScrollFinishRequest;
            if (actReq != null)
            {
				PublicInfo pubInfo = GetPlayerInfo().GetCharacter(actReq.CharId).GetPublicInfo();
				if (pubInfo == null)
					return;
				TalentBase talent = TalentsManager.GetTalentByShortId(pubInfo.HeroType, actReq.GetTalentId());
				UpgradeScrollFinish(actReq.CharId, talent, false);
            }
        }
        else if (request.m_Status == RequestStatus.Failed && request.m_Responce["error"].AsInt == (int)InstanceErrors.TalentIsNotLearntYet)
        {
			UpgradeScrollFinishRequest actReq = request as UpgradeScrollFinishRequest;
			if (actReq != null)
			{
				PublicInfo pubInfo = GetPlayerInfo().GetCharacter(actReq.CharId).GetPublicInfo();
				if (pubInfo == null)
					return;
				TalentBase talent = TalentsManager.GetTalentByShortId(pubInfo.HeroType, actReq.GetTalentId());
				StartUpgradeScrollCoroutine(actReq.CharId, talent, (float)request.m_Responce["time"].AsInt);
			}
        }
    }

    /// <summary>
    /// Marks the learnt talent as viewed in PlayerInfo and tells the GUI. It changes only local
    /// state.
    /// </summary>
    public void OnLearntScrollViewed(int id)
    {
        PlayerInfo playerInfo = GetPlayerInfo();
        playerInfo.LearntTalentViewed(id);
        GUIEventManager.OnTalentViewed(id);
    }

    /// <summary>
    /// The local viewed flag is set only after the server confirms it. A failure is logged with the
    /// response and changes nothing.
    /// </summary>
    public void LearntScrollViewed(int id)
    {
        m_MyGameManager.m_RequestManager.LearntScrollViewed(id, (request =>
        {
            if (request.m_Status == RequestStatus.Success)
            {
                OnLearntScrollViewed(id);
            }
            else
            {
                Debug.LogError("LearntScrollViewed: "+request.m_Responce);
            }

        }));
    }

	/// <summary>
	/// Applies a finished upgrade locally. Any missing piece (talent, public info, scroll or
	/// learning entry) silently ends the call before anything changes.
	/// </summary>
	private void UpgradeScrollFinish(string charId, TalentBase talent, bool speedUp = false)
    {
        if (talent == null)
            return;
        PlayerInfo playerInfo = GetPlayerInfo();
		PublicInfo pubInfo = playerInfo.GetCharacter(charId).GetPublicInfo();
		if (pubInfo == null)
			return;
		ScrollsInfo scrollsInfo = pubInfo.GetScrollsInfo();
		Scroll scroll = scrollsInfo.GetScroll(talent.m_TalentIntIdStr);
		if (scroll == null)
			return;

		LearningTalent learningTalent = playerInfo.GetLearningTalent(talent.m_TalentIntId);
		if (learningTalent == null)
            return;
		// Order matters: the learning entry is closed and the scroll upgraded before analytics
		// records the new count and level.
		learningTalent.Learnt();

		scroll.Upgrade();
		AnalyticsEvents.ScrollLearnt(talent.m_TalentIntId, scroll.GetCount(), scroll.GetLevel(), talent.m_Rarity, playerInfo.Magic, playerInfo.Unics, playerInfo.Crystals);

        // Non-spell talents are activated right after learning, through a server request.
        if(talent.m_TalentType!=TalentType.NewSpell)
        {
            int time = 0;
			ActivateScroll(charId, talent, ref time);

		} else
        {
            // check row
            int needToActivate = talent.m_Row;
            bool needToActive = true;
            var knownScrolls = scrollsInfo.GetScrolls();
            foreach(var kpv in knownScrolls)
            {
                if (talent.m_TalentIntIdStr == kpv.Key)
                    continue;
                int currTalentId;
                if(int.TryParse(kpv.Key, out currTalentId))
                {
                    TalentBase currTalent = TalentsManager.GetTalentByShortId(pubInfo.HeroType, currTalentId);
                    if (needToActivate != currTalent.m_Row)
                        continue;
					needToActive = false;
					break;
                }
            }

            if(needToActive)
            {
                //just activate talent
				int time = 0;
				ActivateScroll(charId, talent, ref time);
            }
        }

		// The talent list is rebuilt only for this player's own character. The learned callback
		// and both event notifications fire whichever character finished.
		if (charId == m_CharacterId)
		{
			UpdateScrolls();
		}

		if (OnTalentLearned != null)
		{
			OnTalentLearned(talent);
		}

		m_MyGameManager.m_EventManager.OnResearchFinish(this, talent);
		GUIEventManager.OnTalentResearchEnd(m_CharacterId, talent);
	}

    /// <summary>
    /// Writes the current bundle version into PlayerInfo at once, before the request goes out. The
    /// news flag is set only if the server confirms.
    /// </summary>
    public void UpdateLoginVersion()
    {
        string curVersion = CurrentBundleVersion.version;
        var playerInfo = GetPlayerInfo();
        playerInfo.LastLoginVersion = curVersion;
        m_MyGameManager.m_RequestManager.UpdateLoginVersionRequest(GetPlayerInfo().CurChar, (request) => {
            if (request.m_Status == RequestStatus.Success)
            {
                PlayerPrefsHelper.IsNeedToShowNews = true;
            }
        });
    }

    /// <summary>
    /// Compares the stored last-login version with the current bundle version, dot-separated part
    /// by part, only as far as the shorter of the two reaches. It returns false at the first part
    /// where the stored number is lower: stored "1.2.3" against current "1.3.0" gives equal first
    /// parts and then 2 &lt; 3, so false. int.Parse throws on a part that is not numeric.
    /// </summary>
    public bool LastLoginedWithLastVersion()
    {
        string curVersion = CurrentBundleVersion.version;
        string lastVersion = GetPlayerInfo().LastLoginVersion;
        bool ret = true;
        // The array named curVersionSplited holds the stored last-login version, and
        // lastVersionSplited holds the current bundle version.
        string[] curVersionSplited = lastVersion.Split('.');
        string[] lastVersionSplited = curVersion.Split('.');
        for (int i = 0; i < curVersionSplited.Length && i < lastVersionSplited.Length; i++)
        {
            int firstInt = int.Parse(curVersionSplited[i]);
            int secondInt = int.Parse(lastVersionSplited[i]);
            if (firstInt < secondInt)
            {
                ret = false;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Always false when version checking is disabled. A player with no stored version always needs
    /// an update, and otherwise the result is the negation of LastLoginedWithLastVersion.
    /// </summary>
    public bool NeedToUpdateVersion()
    {
        var versionInfo = CommonParameters.GetCheckVersionInfo();
        if(!versionInfo.Enable)
        {
            return false;
        }
        string lastVersion = GetPlayerInfo().LastLoginVersion;
        bool ret = false;
        if (lastVersion == null)
        {
            ret = true;
        }
        else
        {
            ret = !LastLoginedWithLastVersion();
        }

        return ret;
    }

    /// <summary>
    /// On success the local upgrade is started with the same next-level info the server used. The
    /// GUI research-start event fires for every status, failures included.
    /// </summary>
    private void ScrollUpgradeResponse(BaseRequest request)
    {
        if (request.m_Status == RequestStatus.Success)
        {
            UpgradeScrollRequest actReq = request as UpgradeScrollRequest;
            if (actReq != null)
            {
                PlayerInfo playerInfo = GetPlayerInfo();
                PublicInfo pubInfo = playerInfo.GetCharacter(actReq.CharId).GetPublicInfo();
				if (pubInfo == null)
					return;
				ScrollsInfo scrollsInfo = pubInfo.GetScrollsInfo();

				// The scroll is looked up by the string form of the id, while the talent uses the
				// overload of GetTalentByShortId without a hero type.
				Scroll scroll = scrollsInfo.GetScroll(actReq.GetTalentId().ToString());
                TalentBase talent = TalentsManager.GetTalentByShortId(actReq.GetTalentId());
                if (scroll == null)
                {
                    Debug.LogErrorFormat("ScrollUpgradeResponse: no scroll {0}", actReq.GetTalentId());
                    return;
                }

                CommonParameters.UpgradeScrollInfo upgradeScrollInfo = CommonParameters.GetScrollsInfo().GetUpgradeScrollsInfo().GetScrollInfoForNextLevel(
                    talent.m_Rarity, scroll.GetLevel());
                UpgradeScroll(actReq.CharId, talent, scroll, upgradeScrollInfo);

                // Analytics runs after UpgradeScroll has taken the scrolls, so it records the
                // count left after the upgrade cost.
                AnalyticsEvents.ScrollUpgradeStarted(actReq.GetTalentId(), scroll.GetCount(), scroll.GetLevel(), talent.m_Rarity, upgradeScrollInfo.GetPrice(), upgradeScrollInfo.GetScrolls(), playerInfo.Magic, playerInfo.Unics, playerInfo.Crystals);
            }
        }
        GUIEventManager.OnTalentResearchStart(request.m_Status);
    }

	/// <summary>
	/// Charges the upgrade locally: scrolls from the stack and the resource price from PlayerInfo,
	/// plus a finish time of server time plus the upgrade duration.
	/// </summary>
	private void UpgradeScroll(string charId, TalentBase talent, Scroll scroll, CommonParameters.UpgradeScrollInfo upgradeInfo)
    {
        PlayerInfo landLord = GetPlayerInfo();
		scroll.TakeScrolls(upgradeInfo.GetScrolls());
        landLord.TakeResources(upgradeInfo.GetPrice());
		landLord.StartScrollUpgrading(talent.m_TalentIntId, charId, ServerTime.GetServerTime() + upgradeInfo.GetTime());
        // The completion timer runs only on the player's own planet. Elsewhere the stored finish
        // time stays and CreateScrollsList restarts the timer later.
        if (m_MyGameManager.IsOnMyPlanet())
        {
            StartUpgradeScrollCoroutine(charId, talent, (float)upgradeInfo.GetTime());
        }
    }

	/// <summary>
	/// Client-side checks before the upgrade request: player and character info, a known scroll,
	/// the level cap from the hero's building, next-level info, no other research in progress,
	/// enough scrolls and enough resources. The first failure decides the error.
	/// </summary>
	public InstanceErrors TryUpgradeScroll(string charId, TalentBase talent)
	{
		PlayerInfo landLord = GetPlayerInfo();
		if (landLord == null)
			return InstanceErrors.NoLandlord;
		PublicInfo pubInfo = GetPlayerInfo().GetCharacter(charId).GetPublicInfo();
		if (pubInfo == null)
			return InstanceErrors.NoLandlord;
		ScrollsInfo scrollsInfo = pubInfo.GetScrollsInfo();
		Scroll scroll = scrollsInfo.GetScroll(talent.m_TalentIntIdStr);
		if (scroll == null)
			return InstanceErrors.TalentIsNotLearntYet;

		// The cap depends on the talent's rarity and on the level of the building that matches the
		// hero type. With a cap of 3, a level-3 scroll returns MaxScrollLevelForHeroHouse.
		int maxTalentLevel = CommonParameters.GetScrollsInfo().GetBuildingTalentLevelsInfo().GetMaxTalentLevel(talent.m_Rarity, m_MyGameManager.m_BuildingManager.GetBuilding(BuildingManager.GetBuildingType(pubInfo.HeroType)).m_Level);

		if (maxTalentLevel <= scroll.GetLevel())
			return InstanceErrors.MaxScrollLevelForHeroHouse;

		CommonParameters.UpgradeScrollInfo upgradeScrollInfo = CommonParameters.GetScrollsInfo().GetUpgradeScrollsInfo().GetScrollInfoForNextLevel(talent.m_Rarity, scroll.GetLevel());
		if (upgradeScrollInfo == null)
		{
			Debug.LogErrorFormat("TryUpgradeScroll: no upgrade info for scroll {0} and level {1}", scroll.GetId(), scroll.GetLevel() + 1);
			return InstanceErrors.WrongParameters;
		}

		// Only one research may run at a time per player, not per character.
		if (landLord.IsTalentLearning())
			return InstanceErrors.LearnCurrentTalentFirst;

        if (scroll.GetCount() < upgradeScrollInfo.GetScrolls())
			return InstanceErrors.NotEnoughScrolls;

		if (!landLord.IsResourcesEnough(upgradeScrollInfo.GetPrice()))
			return InstanceErrors.NotEnoughResources;

        m_MyGameManager.m_RequestManager.UpgradeScroll(charId, talent.m_TalentIntId, ScrollUpgradeResponse);
        return InstanceErrors.NoError;
	}

    /// <summary>
    /// Finds the in-progress learning entry for the talent and prices the remaining time in
    /// crystals through CommonParameters.GetPriceForTime. If the player can afford it, the speed-up
    /// request is sent.
    /// </summary>
    public virtual InstanceErrors TrySpeedUpScroll(string charId, TalentBase talent)
    {
		PlayerInfo landLord = GetPlayerInfo();
		if (landLord == null)
			return InstanceErrors.NoLandlord;
		PublicInfo pubInfo = GetPlayerInfo().GetCharacter(charId).GetPublicInfo();
		if (pubInfo == null)
			return InstanceErrors.NoLandlord;
		ScrollsInfo scrollsInfo = pubInfo.GetScrollsInfo();

		if (!scrollsInfo.IsKnownScroll(talent.m_TalentIntIdStr))
		{
			return InstanceErrors.TalentIsNotAvailableYet;
		}

		List<LearningTalent> learningTalents = landLord.GetLearningTalents();
		LearningTalent learningTalent = null;
		for (int q = 0; q < learningTalents.Count; q++)
		{
			if (learningTalents[q].GetTalentId() == talent.m_TalentIntId && learningTalents[q].IsLearning())
			{
				learningTalent = learningTalents[q];
				break;
			}
		}

		if (learningTalent == null)
		{
			return InstanceErrors.TalentIsAlreadyLearnt;
		}

        // The cost is cached because the response handler reports it to analytics.
        int crystals = CommonParameters.GetPriceForTime((int)(learningTalent.GetFinishTime() - ServerTime.GetServerTime()), landLord);
        m_LastCrystalsForSpeedUp = crystals;
        Price price = new Price(PriceType.Crystals, crystals);

        InstanceErrors enoughError = landLord.IsResourcesEnoughWithError(price);
        if (enoughError != InstanceErrors.NoError)
        {
            return enoughError;
        }
        m_MyGameManager.m_RequestManager.SpeedUpScroll(charId, talent.m_TalentIntId, ScrollSpeedUpResponse);
		return InstanceErrors.NoError;
    }
    /// <summary>
    /// On success the research finishes at once through UpgradeScrollFinish, so activation and GUI
    /// updates follow the same path as a normal finish. The GUI speed-up event fires for every
    /// status.
    /// </summary>
    private void ScrollSpeedUpResponse(BaseRequest request)
    {
        if (request.m_Status == RequestStatus.Success)
        {
            SpeedUpScrollRequest actReq = request as SpeedUpScrollRequest;
            if (actReq != null)
            {
				PlayerInfo playerInfo = GetPlayerInfo();
				if (playerInfo == null)
					return;
				PublicInfo pubInfo = playerInfo.GetCharacter(actReq.CharId).GetPublicInfo();
				if (pubInfo == null)
					return;
				TalentBase talent = TalentsManager.GetTalentByShortId(pubInfo.HeroType, actReq.GetTalentId());
                if (talent == null)
                    return;
                AnalyticsEvents.TalentLearnSpeedUp(talent.m_TalentIntId, playerInfo.Magic, playerInfo.Unics, m_LastCrystalsForSpeedUp, playerInfo.Crystals);
                
                UpgradeScrollFinish(actReq.CharId, talent, true);
            }
        }
        GUIEventManager.OnTalentSpeedUpResponse(request.m_Status);
    }

    /// <summary>
    /// Returns null when no game manager is attached. Without an argument it looks up this player's
    /// own account id.
    /// </summary>
    public PlayerInfo GetPlayerInfo(string playerId = null)
    {
        return m_MyGameManager != null ? m_MyGameManager.GetPlayerInfo(playerId ?? m_PlayerId) : null;
    }

    public override bool HasControls()
    {
        return m_InputController != null;
    }

    public override bool CanShowMessagesToPlayer()
    {
        return IsCharacterMine();
    }

    /// <summary>
    /// True when this object is the character the local landlord currently plays. IsPlayerMine
    /// compares account ids instead, so it can be true for another character of the same account.
    /// </summary>
    public override bool IsCharacterMine()
    {
        return m_MyGameManager.m_LandLord != null && m_MyGameManager.m_LandLord.CurChar == m_CharacterId;
    }

    public override bool IsPlayerMine()
    {
        return m_MyGameManager.m_MyPlayerId == m_PlayerId;
    }

    /// <summary>
    /// Swaps the visible model to the active skin. The old model goes back to PrefabsBuffer, and
    /// the new one is parented at zero local offset and rotation.
    /// </summary>
    private void ChangeSkinInRealtime(PublicInfo info)
    {
        var go = PrefabManager.GetInstantiatedCharacter(m_HeroType, info.ActiveSkin);
        PrefabsBuffer.LetPrefabGo(m_RealGameObject, null as GameObject);
        m_RealGameObject = go;
        Transform skinHero = go.transform;
        skinHero.parent = m_Transform;
        skinHero.localPosition = Vector3.zero;
        skinHero.localRotation = Quaternion.identity;
        // The first Animator found in the new model's children becomes the body, so UpdateScripts
        // and ReApplyAnimator must run after this assignment, not before.
        Animator heroAnimator = go.GetComponentInChildren<Animator>();
        m_BodyObject = heroAnimator.transform;
        UpdateScripts();
        m_MobAnimation.ReApplyAnimator();
        RemoveAllAttachedObjects();
        ApplyNormalLayer();
        UpdateSpellsSkin();
    }

    private void CheckInApps()
    {
        m_MyGameManager.m_RequestManager.CheckInApps(null);
    }

    private void CheckLastVersion()
    {
        if (!m_MyGameManager.IsOnMyPlanet())
            return;
        if (NeedToUpdateVersion())
        {
            UpdateLoginVersion();
        }
    }

    /// <summary>
    /// Grants the planet-editor energy login bonus once per UTC refresh day, capped at the energy
    /// maximum.
    /// </summary>
    void CheckDailyPlanetEditorEnergyBonus()
    {
        var info = GetPlayerInfo();
        int currDay = ServerTime.GetCurrentUTCRefreshDay();
        var day = info.BonusesInfo.GetDailyBonusesInfo().GetLastEditorEnergyGivenDay();
        if (day != currDay)
        {
            var currEnergy = info.EditorEnergyMax;
            var currEnergyHave = info.EditorEnergy;
            var showel = CommonParameters.GetPlanetEditorInfo().GetShowelForLogin();
            // Example: max 100, current 95, login bonus 10 gives min(10, max(5, 0)) = 5, so energy
            // becomes 100.
            var needToShowel = Mathf.Min(showel, Mathf.Max(currEnergy - currEnergyHave, 0));
            // The day is recorded only when energy was actually added. With full energy the check
            // repeats on later calls that same day.
            if (needToShowel != 0)
            {
                info.EditorEnergy = currEnergyHave + needToShowel;
                info.BonusesInfo.GetDailyBonusesInfo().UpdateLastEditorEnergyGivenDay(currDay);
            }
        }
    }

    /// <summary>
    /// The daily bonus applies only to the local character and only on its own planet.
    /// </summary>
    private void CheckDailyBonuses()
    {
        if (IsCharacterMine() && m_MyGameManager.IsOnMyPlanet())
        {
            // check energy bonus
            CheckDailyPlanetEditorEnergyBonus();
        }
    }

	/// <summary>
	/// Sets up this player from stored data. Order matters: the player id is derived first so
	/// GetPlayerInfo works, the character id is set next, the local player is registered, and only
	/// then are items, currency defaults, scrolls and ratings loaded.
	/// </summary>
	public void InitPlayerInfo(string characterId, bool afterCreation = false)
	{
        m_PlayerId = GameManager.GetPlayerId(characterId);
        var info = GetPlayerInfo();
		bool isTestMode = false;
		// This assignment goes through the property setter, which also triggers the request
		// manager's CheckForMyPlayer.
		m_CharacterId = characterId;
		UpdateSpellsSkin();
		UpdateAnimationScript();
		// For the local character this becomes the manager's player and landlord, and
		// NetworkViewWasChanged gives it an input controller.
		if (IsCharacterMine())
		{
            m_MyGameManager.m_MyPlayer = this;
            m_MyGameManager.m_LandLord = info;
            NetworkViewWasChanged();
		}

        PrepareItems();
		
        var myPrivateInfo = info.GetPrivateInfo();
        if(myPrivateInfo!=null)
        {
            // Currencies missing from the private data are filled from the init parameters. Values
            // that are present are left alone.
            if (!myPrivateInfo.ContainsKey("Crystals"))
            {
                info.Crystals = CommonParameters.GetInitParams().Crystals;
            }
            if (!myPrivateInfo.ContainsKey("Unics"))
            {
                info.Unics = CommonParameters.GetInitParams().Unicoins;
            }
            if (!myPrivateInfo.ContainsKey("magic"))
            {
                info.Magic = CommonParameters.GetInitParams().Magic;
            }
            // Creates an empty subscription object when none is stored, so the vip end time read
            // next comes from an existing object.
            if (myPrivateInfo["subscription"].AsObject == null)
                myPrivateInfo["subscription"] = new SimpleJSONExt.JSONClass();
            SetSubscriptionTime(myPrivateInfo["subscription"]["vip"].AsLong);
            // Bot players do not load quests.
            if (!(this is GameAIBaseBot))
            {
                info.LoadQuests();
            }
        }

        if (isTestMode)
        {
			GetPlayerInfo().LoadQuests();
			if (m_MyGameManager.m_MyPlayer == this)
			{
				GUIEventManager.OnPlayerInit(this, false);
			}

			info.Crystals = 9999999;
			info.MagicMax = 20000;
            Debug.LogError(">>You are running TEST MODE " + _CharacterId);

			CheckForMOBATutorial();
            return;
        }

		// The scroll list is built before the first UpdateScrolls. OnScrollsChanged is then
		// registered so any later ScrollsInfo change rebuilds both.
		CreateScrollsList(m_CharacterId);
		UpdateScrolls();
		PublicInfo pInfo = GetPlayerInfo().GetCharacter(characterId).GetPublicInfo();
		pInfo.GetScrollsInfo().AddObserver(OnScrollsChanged);

		if (m_MyGameManager.GetPlayerInfo(m_PlayerId).GetPvpRating() != null)
		{
			m_PVPRating = m_MyGameManager.GetPlayerInfo(m_PlayerId).GetPvpRating();
		}
		if (m_MyGameManager.GetPlayerInfo(m_PlayerId).GetWorldRating() != null)
		{
			m_WorldRating = m_MyGameManager.GetPlayerInfo(m_PlayerId).GetWorldRating();
		}

		CheckDailyBonuses();

		if (info.HasCharacter(m_CharacterId))
		{
			if (afterCreation || IsCharacterMine())
			{
                m_MyGameManager.m_EventManager.OnPlayerInit(GetPlayerInfo());
                PlayerLeagueInfo lid = info.GetLeagueInfo();
				ShopParameters.ReInitChests(lid.GetLeague());
				if (afterCreation)
				{
					GUIEventManager.OnPlayerInit(this, true);
				}
				else
				{
					GUIEventManager.OnPlayerInit(m_MyGameManager.m_MyPlayer);
				}
				// The tutorial counts as not done when the quests show the welcome stage, the main
				// house is at level 1 or below and the statistics still flag the tutorial. In that
				// case, or after a name change on the own planet outside creation, the camera
				// moves to the landing zone.
				bool tutNotDone = info.PlayerQuests != null && info.PlayerQuests.IsItAWelcome() && info.MainHouseLevel <= 1 && info.PlayerStatistics != null && info.PlayerStatistics.IsTutorial();
				if ((info.WasNameChanged() && m_MyGameManager.IsOnMyPlanet() && !afterCreation) || tutNotDone)
				{
					InputControllerBuildings.m_Instance.SetCameraToLandingZone(tutNotDone);
				}
				// Party info is refreshed only while a penalty for running away is active and the
				// party check with true passes.
				if (CommonParameters.GetPenaltyTimeLeft(info.RanAway) > 0 && info.GetPartyInfo().HasParty(true))
				{
					m_MyGameManager.UpdatePlayerPartyInfo();
				}
			}
		}
		if (IsCharacterMine())
		{
			GetPlayerInfo().ActivateMyQuests();
			if (m_MyGameManager.IsOnMyPlanet())
			{
				CheckInApps();
				CheckLastVersion();
                // A badge value of 0 means no active badge here, so a random default badge at the
                // player's privilege status is switched on.
                if(info.GetBadgesInfo().GetActive() == 0)
                {
                    var badge = new BadgeData(ShopParameters.GetBadges().GetRandomDefaultId(), (int)info.GetPlayerPrivileges().GetStatus(), 0);
                    GameManager.GetGameManager().SwitchBadge(badge);
				}
				info.GetMyMail().UpdateInformation();
			}
			// Refreshes party information when HasParty(false) is true but HasParty(true) is not.
			if (info.GetPartyInfo().HasParty(false) && !info.GetPartyInfo().HasParty(true))
			{
				info.GetPartyInfo().UpdateInformation();
			}
		}
		// Runs for every player, but CheckForMOBATutorial itself returns early outside the arena
		// and for characters that are not local.
		CheckForMOBATutorial();
	}

	/// <summary>
	/// Observer registered on ScrollsInfo in InitPlayerInfo. It rebuilds the learnt and active
	/// talent lists, then the spells.
	/// </summary>
	public void OnScrollsChanged()
	{
		CreateScrollsList(m_CharacterId);
		UpdateScrolls();
	}

    /// <summary>
    /// In the arena, a local character whose statistics say it still needs the tutorial gets a new
    /// GameObject with a MOBA_Tutorial component.
    /// </summary>
    private void CheckForMOBATutorial()
    {
        if (!m_MyGameManager.IsArena())
            return;
		if (IsCharacterMine())
		{
			bool doINeedTutorial = false;
			doINeedTutorial = GetPlayerInfo().PlayerStatistics.DoINeedArenaTutorial();
			if (doINeedTutorial)
			{
				var go = new GameObject();
				var moba = go.AddComponent<MOBA_Tutorial>();
				moba.PrepareTutorial(m_MyGameManager, this);
			}
		}
    }

    /// <summary>
    /// On success the skin is stored in the current character's Skins with a "t" field holding the
    /// server time, made active, reported to analytics with its shop price and shown at once. The
    /// GUI buy event fires for every status.
    /// </summary>
    private void SkinWasBought(BaseRequest request)
    {
        if (request.m_Status == RequestStatus.Success)
        {
            string skin = (string)request.m_Request["skin"];
            var info = GetPlayerInfo().GetCurrentCharacter().GetPublicInfo();
            var skinReq = new SimpleJSONExt.JSONClass();
            skinReq["t"].AsLong = ServerTime.GetServerTime();
            info.Skins[skin] = skinReq;
            info.ActiveSkin = skin;
            {
                SimpleJSONExt.JSONClass skinParams = ShopParameters.GetSkinParams(m_HeroType.ToString(), skin);
                if (skinParams != null)
                {
                    Price price = Price.PriceFromJson(skinParams, false);
                    AnalyticsEvents.SkinWasBought(skin, price.m_Value, GetPlayerInfo().Crystals, m_MyGameManager.m_BuildingManager.GetMainHouseLevel());
                }
            }
            ChangeSkinInRealtime(info);
        }
        GUIEventManager.OnSkinBuy(request.m_Status);
    }
    /// <summary>
    /// Called once the game is ready after SkinWasChanged has asked for the hero assets, so the
    /// model swap finds the new skin loaded.
    /// </summary>
    private void ChangeSkinWhenAssetsAreLoaded()
    {
        var info = GetPlayerInfo().GetCurrentCharacter().GetPublicInfo();
        ChangeSkinInRealtime(info);
        GUIEventManager.OnSkinChange(RequestStatus.Success);
    }
    /// <summary>
    /// On success the active skin is set, asset loading starts and the swap waits for
    /// AddCallbackWhenGameIsReady. The success GUI event then comes from
    /// ChangeSkinWhenAssetsAreLoaded, while a failure is reported here at once.
    /// </summary>
    private void SkinWasChanged(BaseRequest request)
    {
        if (request.m_Status == RequestStatus.Success)
        {
            var info = GetPlayerInfo().GetCurrentCharacter().GetPublicInfo();
            info.ActiveSkin = (string)request.m_Request["skin"];
            PrefabManager.m_Instance.PrepareHeroAssets(m_HeroType, info.ActiveSkin);
            GameHelper.m_Instance.AddCallbackWhenGameIsReady(ChangeSkinWhenAssetsAreLoaded);
        }
        else
        {
            GUIEventManager.OnSkinChange(request.m_Status);
        }
    }
    public bool DoIHaveSkin(string skinName)
    {
        var info = GetPlayerInfo().GetCurrentCharacter().GetPublicInfo();
        return info.DoIHaveSkin(skinName);
    }

    /// <summary>
    /// An empty ActiveSkin means the default skin is already shown. Otherwise an empty skin name is
    /// sent. Validation reads charId, but the request goes out for the landlord's current
    /// character.
    /// </summary>
    public InstanceErrors SetDefaultSkin(string charId, BaseRequest.EventCallback guiCallback = null)
    {
        var info = GetPlayerInfo().GetCharacter(charId).GetPublicInfo();

        if (string.IsNullOrEmpty(info.ActiveSkin))
        {
            return InstanceErrors.ThisSkinIsAlreadyActive;
        }

        string defaultSkin = string.Empty;
        // Adding callbacks builds a multicast delegate: SkinWasChanged runs first, then
        // guiCallback. A null guiCallback leaves only SkinWasChanged.
        m_MyGameManager.m_RequestManager.ChangeSkinRequest(m_MyGameManager.m_LandLord.CurChar, defaultSkin, SkinWasChanged + guiCallback);
        return InstanceErrors.NoError;
    }

    /// <summary>
    /// An empty name falls back to SetDefaultSkin. Otherwise the requested skin must be owned and
    /// differ from the active one before the request is sent.
    /// </summary>
    public InstanceErrors ChangeSkin(string charId, string skinName, BaseRequest.EventCallback guiCallback = null)
    {
        var info = GetPlayerInfo().GetCharacter(charId).GetPublicInfo();

        if (string.IsNullOrEmpty(skinName))
            return SetDefaultSkin(charId, guiCallback);
        if (string.Equals(info.ActiveSkin, skinName))
            return InstanceErrors.ThisSkinIsAlreadyActive;
        if (!info.DoIHaveSkin(skinName))
            return InstanceErrors.YouDontHaveThisSkin;

        m_MyGameManager.m_RequestManager.ChangeSkinRequest(m_MyGameManager.m_LandLord.CurChar, skinName, SkinWasChanged + guiCallback);
        return InstanceErrors.NoError;
    }

    /// <summary>
    /// Rate-limited per account through the request manager. The request is recorded as sent inside
    /// the response callback, whatever the status, and then guiCallback is forwarded.
    /// </summary>
    public InstanceErrors RedeemPromocode(string code, BaseRequest.EventCallback guiCallback = null)
    {
		if (!m_MyGameManager.m_RequestManager.CanSendRequest(GetPlayerInfo().PlayerId, "RedeemCodeRequest"))
		{
			return InstanceErrors.CantRequestInfoVeryOften;
		}
		m_MyGameManager.m_RequestManager.RedeemCode(code, (BaseRequest request) =>
			{
				m_MyGameManager.m_RequestManager.RequestWasSent(GetPlayerInfo().PlayerId, "RedeemCodeRequest");

				if (guiCallback != null)
				{
					guiCallback(request);
				}
			});
		return InstanceErrors.NoError;
    }

    public InstanceErrors BuyChest(int chestNum)
    {
        return BuyChest(chestNum, 0);
    }

    /// <summary>
    /// Prices the chest for the player's league. The request is sent only if TryToTakeResources
    /// returns NoError, and any other error is returned unchanged.
    /// </summary>
    public InstanceErrors BuyChest(int chestNum, int seed)
    {
        var info = GetPlayerInfo();

        Price price = DropChests.GetPriceForChest(chestNum, info.GetLeagueInfo().GetLeague());
        InstanceErrors enoughError = info.TryToTakeResources(price);

        if (enoughError != InstanceErrors.NoError)
        {
            return enoughError;
        }

        m_MyGameManager.m_RequestManager.BuyChest(info.CurChar, chestNum, BuyChestResponse);
        return InstanceErrors.NoError;
    }

    /// <summary>
    /// On success the drop is built from the response's "drop" object and granted. Analytics
    /// recomputes the price from the landlord's league, and the GUI and event listeners are
    /// notified. Failures produce no callback here.
    /// </summary>
    private void BuyChestResponse(BaseRequest request)
    {
        if (request.m_Status == RequestStatus.Success)
        {
            var info = GetPlayerInfo();
            // player should already have request
            BuyChestRequest req = request as BuyChestRequest;
            DropChests.DropInfo drop = new DropChests.DropInfo(request.m_Responce["drop"].AsObject);
            info.GiveChestDrop(drop);
            int number = req.GetChestNumber();
			int price = DropChests.GetPriceForChest(number, FENNOVO.GUIManager.m_MyGameManager.m_LandLord.GetLeagueInfo().GetLeague()).m_Value;
			AnalyticsEvents.ChestWasBought("Chest" + number, GameManager.GetGameManager().m_BuildingManager.m_MainHouse.m_Level, price, info.Crystals);
            GUIEventManager.OnBuyChest(number, drop);
            EventManager.OnChestGotten(GetPlayerInfo());
        }
    }

	/// <summary>
	/// The new crystal total is shown only after the arena tutorial is complete.
	/// </summary>
	private void OnStonesTransfered(BaseRequest request)
	{
		if (request.m_Status == RequestStatus.Success && GetPlayerInfo().PlayerStatistics.IsArenaTutorialComplete())
		{
			int newStones = request.m_Responce["Crystals"].AsInt;
			GUIEventManager.OnStonesTransferd(newStones);
		}
	}

    /// <summary>
    /// Buys guild bonus experience for crystals, capped by the rank's daily limit. The amount and
    /// price go into the out values before the crystals check, so a caller sees them even on
    /// NotEnoughCrystals.
    /// </summary>
    public InstanceErrors BuyGuildExp(out int experience, out int price, BaseRequest.EventCallback guiCallback = null)
    {
		experience = 0;
		price = 0;
		CommonParameters.GuildsInfo gInfo = CommonParameters.GetGuildsInfo();
		PlayerInfo playerInfo = GetPlayerInfo();
		GuildMemberInfo mInfo = playerInfo.Guild.GetMyInfo();

        int currDailyBonusExp = mInfo.GetExpInfo().GetExpInfo().GetDailyExp().GetBonusExp();
		CommonParameters.GuildsInfo.GuildRankInfo rank = gInfo.GetRank(mInfo.GetRank());
        if (rank.GetMaxExpToBuyPerDay() <= currDailyBonusExp)
            return InstanceErrors.MaxGuildDailyBonusExp;

        // Example: daily cap 500 with 450 already bought leaves 50. A rank bonus of 100 is cut to
        // 50, and the price is GetPriceForExperience(50).
        int leftDailyBonusExp = rank.GetMaxExpToBuyPerDay() - currDailyBonusExp;
        int takeDailBonusExpFormRank = rank.GetBonusExp();
        if (takeDailBonusExpFormRank > leftDailyBonusExp)
            takeDailBonusExpFormRank = leftDailyBonusExp;

        int needCrystals = CommonParameters.GetPriceForExperience(takeDailBonusExpFormRank);

        experience = takeDailBonusExpFormRank;
        price = needCrystals;
        // When the player can afford it, crystals are taken and experience is credited locally
        // before the server is asked. ExpBought only forwards the response to the GUI.
        if (playerInfo.Crystals < needCrystals)
            return InstanceErrors.NotEnoughCrystals;

        int expToTake = takeDailBonusExpFormRank;
        playerInfo.TakeCrystals(needCrystals); //first of all we will take the resource then only increase our exp ( if server failed to update our data we'll loss resource)
        int bonusExpGained = expToTake;
        mInfo.BonusExpGained(playerInfo, expToTake);

        m_MyGameManager.m_RequestManager.BuyGuildExpRequest(m_MyGameManager.m_MyPlayer.GetPlayerInfo().CurChar, ExpBought);

        playerInfo.Guild.BonusExpGained(bonusExpGained);
		return InstanceErrors.NoError;
    }
    private void ExpBought(BaseRequest request)
    {
        GUIEventManager.OnExperienceBuy(request);
    }

	/// <summary>
	/// Checks run in order: not already owned, skin present in the shop parameters for this hero
	/// type, resources available. Then the purchase request is sent for the local player's current
	/// character.
	/// </summary>
	public InstanceErrors BuySkin(string charId, string skinName, BaseRequest.EventCallback guiCallback = null)
	{
		PlayerInfo info = GetPlayerInfo();

		PublicInfo pubInfo = info.GetCharacter(charId).GetPublicInfo();

		string heroStr = StringBuffer.GetStringFromEnum(pubInfo.HeroType);

		if (pubInfo.DoIHaveSkin(skinName))
			return InstanceErrors.YouAlreadyHaveThisSkin;

		SimpleJSONExt.JSONClass skinParams = ShopParameters.GetSkinParams(heroStr, skinName);
		if (skinParams == null)
			return InstanceErrors.NoSuchSkin;

		Price price = Price.PriceFromJson(skinParams, false);

		InstanceErrors enoughError = info.TryToTakeResources(price);

		if (enoughError != InstanceErrors.NoError)
			return enoughError;

		m_MyGameManager.m_RequestManager.BuySkinRequest(m_MyGameManager.m_MyPlayer.GetPlayerInfo().CurChar, skinName, SkinWasBought + guiCallback);
		return InstanceErrors.NoError;
	}

    

	/// <summary>
	/// Learns each default talent of the hero type that ScrollsInfo does not know yet, without
	/// rebuilding and with local activation through LearnScroll's def path.
	/// </summary>
	void LearnDefaultTalents(string charId)
	{
		PlayerInfo playerInfo = GetPlayerInfo();

		PublicInfo pubInfo = playerInfo.GetCharacter(charId).GetPublicInfo();

		ScrollsInfo scrollsInfo = pubInfo.GetScrollsInfo();

		List<TalentBase> talents = TalentsManager.GetDefaultTalents(m_HeroType);
		for (int i = 0; i < talents.Count; i++)
		{
			if (scrollsInfo.IsKnownScroll(talents[i].m_TalentIntIdStr))
				continue;
			Scroll scroll;
			LearnScroll(charId, talents[i], out scroll, false, true, false);
			if (scroll == null)
			{
				Debug.LogErrorFormat("CreateScrollsList for {0} => scroll for talent {1} is null", charId, talents[i].m_TalentIntId);
			}
		}

	}

	/// <summary>
	/// Rebuilds m_LearntTalents and m_ActiveTalents from the character's scrolls. On the own planet
	/// it also makes sure every talent row has an active talent and restarts timers for research
	/// still running.
	/// </summary>
	public void CreateScrollsList(string charId)
	{
		PlayerInfo playerInfo = GetPlayerInfo();
		PublicInfo pubInfo = playerInfo.GetCharacter(charId).GetPublicInfo();
		ScrollsInfo scrollsInfo = pubInfo.GetScrollsInfo();
		Dictionary<string, Scroll> scrolls = scrollsInfo.GetScrolls();

		LearnDefaultTalents(charId); // scrolsInfo has already learnt them on server, but first time playing - the list will be empty on this step
		m_ActiveTalents.Clear();
		m_LearntTalents.Clear();
		// Keys that are not integers and ids with no talent for this hero type are skipped. A
		// scroll is active only when ScrollsInfo says so.
		foreach (KeyValuePair<string, Scroll> pairIdScroll in scrolls)
		{
			int talentId;
			if (int.TryParse(pairIdScroll.Key, out talentId))
			{
				TalentBase talent = TalentsManager.GetTalentByShortId(m_HeroType, talentId);
				
				if (talent == null)
				{
                    continue;
				}

				m_LearntTalents.Add(talent);
				if (scrollsInfo.IsScrollActive(pairIdScroll.Value.GetId()))
				{
					m_ActiveTalents.Add(new ScrollTalent(talent, pairIdScroll.Value));
				}
			}
		}

		// Row filling and timer restarts happen only on the player's own planet.
		if (m_MyGameManager.IsOnMyPlanet())
		{
			Dictionary<int, List<TalentBase>> allTalents = TalentsManager.GetTalentsBySlot(m_HeroType);
			foreach (KeyValuePair<int, List<TalentBase>> slot in allTalents)
			{
				bool isActiveSlot = false;
				for (int i = 0; i < m_ActiveTalents.Count; i++)
				{
					if (m_ActiveTalents[i].GetBaseTalent().m_Row == slot.Key)
					{
						isActiveSlot = true;
						break;
					}
				}

				// A row with nothing active gets a random learnt talent of that row, activated
				// through a server request. Rows with no learnt talent are logged and left empty.
				if (!isActiveSlot)
				{
					List<TalentBase> talents = m_LearntTalents.FindAll(t => t.m_Row == slot.Key);
                    if (talents.Count == 0)
                    {
                        Debug.LogError("buged slot: " + m_CharacterId + ", " + slot.Key);
                        continue;
                    }
					int time = 0;
					ActivateScroll(m_CharacterId, talents[UnityEngine.Random.Range(0, talents.Count)], ref time, true);
				}
			}

			// Each research in progress restarts a timer for its remaining time, but
			// StartUpgradeScrollCoroutine keeps only one coroutine, so each iteration replaces the
			// timer started before it.
			List<LearningTalent> learningTalents = playerInfo.GetLearningTalents();
			if (learningTalents.Count > 0)
			{
				for (int i = 0; i < learningTalents.Count; i++)
				{
					if (learningTalents[i].IsLearning())
					{
						TalentBase talent = TalentsManager.GetTalentByShortId(m_HeroType, learningTalents[i].GetTalentId());
						if (talent != null)
						{
							StartUpgradeScrollCoroutine(charId, talent, (float)(learningTalents[i].GetFinishTime() - ServerTime.GetServerTime()));
						}
					}
				}
			}
		}
	}
	#endregion


	public List<GamePlayer> m_TeamMates;

	/// <summary>
	/// Keeps a reference to the given list, not a copy, then asks each listed mate to append this
	/// player to its own m_TeamMates, which must already be set.
	/// </summary>
	public void AddTeamMates(List<GamePlayer> team)
	{
		m_TeamMates = team;
		for (int i = 0; i < m_TeamMates.Count; i++)
		{
			m_TeamMates[i].AddTeamMate(this);
		}
	}

	void AddTeamMate(GamePlayer mate)
	{
		m_TeamMates.Add(mate);
	}

	#region Actions
	public UnityAction m_OnTryToEatCallback;

	/// <summary>
	/// At full hit points it only shows the localized full-life message. Otherwise it casts the
	/// food spell at the player's position. The try-to-eat callback fires in both cases.
	/// </summary>
	public void EatFood()
    {
        if (MaxHitPoints == HitPoints)
        {
            // show error "Full life points" ("scm_hpf")
            GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("scm_hpf"));
        }
        else
        {
            SpellFood spell = GetSpellByType(SpellType.Food) as SpellFood;
            if (spell != null)
            {
                spell.CreateSpell(GetLocalPosition());
            }
        }
        if (m_OnTryToEatCallback != null)
        {
            m_OnTryToEatCallback();
        }
    }

    /// <summary>
    /// Only works when UpdateSpellsAndCharacteristics created a return-to-ship spell, which happens
    /// in the arena when players have no teleport.
    /// </summary>
    public void TeleportToBase()
    {
        if (m_ReturnToShip != null)
        {
            m_ReturnToShip.CreateSpell(GetLocalPosition());
        }
    }

    private SpellTeleport m_Teleport = null;
    private SpellReturnToShip m_ReturnToShip = null;
    private SpellResurrection m_Resurrection = null;
    
    public SpellResurrection GetResurrection()
    {
        return m_Resurrection;
    }

    public SpellTeleport GetTeleport()
    {
        return m_Teleport;
    }
    /// <summary>
    /// Order matters: characteristics first, then the talent spells, which clear the list, then
    /// upgrades on those spells, then the utility spells. Later entries in m_AvailableSpells are
    /// checked first by CheckForGesture.
    /// </summary>
    public void UpdateSpellsAndCharacteristics()
    {
        UpdateMobCharacteristics();
        UpdateSpellsFromTalents();
        UpdateSpellUpgrades();
        // Food gets no charge limit when spells are unlimited. In limited mode it uses item slot
        // 0, which UpdateSpellsFromTalents keeps free of talent spells.
        SpellFood food = SpellManager.GetSpell(SpellType.Food) as SpellFood;
        if (food != null)
        {
            m_AvailableSpells.Add(food);
            food.m_Parent = this;
            if (!m_MyGameManager.IsLimitedSpells())
            {
                food.MaxSpellCharges = 0;
            }
            else
            {
                food.MaxSpellCharges = ItemNewManager.GetSpellLimitForSlot(0);
                food.SpellChargesCount = ItemNewManager.GetSpellInitCountForSlot(0);
            }
        }
        // Teleport and return-to-ship never appear together: return-to-ship is created only in the
        // arena, and only when the mode grants no teleport.
        if (m_MyGameManager.DoPlayersHaveTeleport())
        {
            ElementBase teleport = SpellManager.GetSpell(SpellType.Teleport);
            if(teleport!=null)
            {
                m_AvailableSpells.Add(teleport);
                teleport.m_Parent = this;
                m_Teleport = teleport as SpellTeleport;
            }
        }
        else if (m_MyGameManager.IsArena())
        {
            SpellReturnToShip spell = new SpellReturnToShip(CommonParameters.GetPlanetAttackReturningTime());
            m_AvailableSpells.Add(spell);
            spell.m_Parent = this;
            m_ReturnToShip = spell;
        }

        if (m_MyGameManager.DoPlayersHaveResurrection())
        {
            ElementBase resurrect = SpellManager.GetSpell(SpellType.Resurrection);
            if (resurrect != null)
            {
                m_AvailableSpells.Add(resurrect);
                resurrect.m_Parent = this;
                m_Resurrection = resurrect as SpellResurrection;
            }
        }

        // Every rebuild adds a new dance spell, and then the element solver prepares effects for
        // the finished list.
        SpellDance spellDance = new SpellDance();
        m_AvailableSpells.Add(spellDance);
        spellDance.m_Parent = this;
        ElementsSolver.PrepareEffectForPlayer(this);
    }

    /// <summary>
    /// Sorts active talents by row before the rebuild, so spells are created in row order.
    /// List.Sort is not stable, so talents in the same row keep no fixed order.
    /// </summary>
    public void UpdateScrolls()
    {
		m_ActiveTalents.Sort(delegate(ScrollTalent x, ScrollTalent y) { return x.GetBaseTalent().m_Row.CompareTo(y.GetBaseTalent().m_Row); });        
		UpdateSpellsAndCharacteristics();

	}
	#endregion
	#region SpiritArmor

	/// <summary>
	/// After the base update, armor, resistance and both penetration values are overwritten with
	/// the hero type's base values. Hit points are then recomputed.
	/// </summary>
	public override void UpdateMobCharacteristics()
	{
		base.UpdateMobCharacteristics();
		m_Characteristics
			.m_Characteristics[(byte)CharacteristicType.Armor] = CommonParameters.GetBaseArmor(m_HeroType);
		m_Characteristics
			.m_Characteristics[(byte)CharacteristicType.Resistance] = CommonParameters.GetBaseResistance(m_HeroType);

		m_Characteristics
			.m_Characteristics[(byte)CharacteristicType.ArmorPenetration] = CommonParameters.GetBaseArmorPenetration(m_HeroType);
		m_Characteristics
			.m_Characteristics[(byte)CharacteristicType.SpellPenetration] = CommonParameters.GetBaseSpellPenetration(m_HeroType);
		MobCharacteristicsWereChanged();
	}

    /// <summary>
    /// Recomputes hit points, which GamePlayer derives only from the hero type's base value.
    /// </summary>
    public void MobCharacteristicsWereChanged()
    {
        UpdateHitPoints();
    }


    #endregion
    #region Input

	public InputController m_InputController;

	public Transform cameraTransform;

	/// <summary>
	/// Static rate for camera blending, shared by all players. SetInputActive sets it to 0.6 for
	/// tutorial transitions and to 3 otherwise.
	/// </summary>
	static float SmoothAnimationSpeed = 3.0f;
	private Vector3 m_SmoothPosition = Vector3.zero;

	/// <summary>
	/// Spell and gesture waiting until the spell is usable. UpdateObject fires them and clears
	/// both.
	/// </summary>
	private ElementBase m_SpellInQueue;
	private GameGestures.GestureTouch m_GestureInQueue;
	private const float RotationSpeed = 600f;

	/// <summary>
	/// Control counts only when the input controller is enabled and the camera blend has finished,
	/// that is when m_SmoothCamera is at least 0.99.
	/// </summary>
	public bool CanControl()
	{
		return m_InputController != null && m_InputController.enabled && m_SmoothCamera >= 0.99f;
	}

	public bool m_LockPlayer = false;
	/// <summary>
	/// Sets the input active.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	public void SetInputActive(bool active, bool smooth = false, bool tutorial = false)
	{
		if (active && cameraTransform != null)
		{
            // Picks a right vector that is horizontal relative to the player's up axis. When the
            // camera looks almost along that axis (|dot| > 0.9) the cross product would be close
            // to zero, so the camera's own right vector is used instead.
            if (m_MyGameManager.CanChangeOrientationOfAPlayer())
            {
                Vector3 vVec = (m_Transform.position - cameraTransform.position).normalized;
                Vector3 vRight;

                float dot = Vector3.Dot(-vVec, m_Transform.up);
                if (Mathf.Abs(dot) > 0.9f)
                {
                    vRight = cameraTransform.right;
                }
                else
                {
                    vRight = Vector3.Cross(m_Transform.up, vVec).normalized;
                }
                // The two vectors passed to SetOrientation are diagonals of forward and right,
                // each 45 degrees between them.
                Vector3 vForw = -Vector3.Cross(m_Transform.up, vRight);

                SetOrientation((vRight + vForw).normalized, (vForw - vRight).normalized);
            }

            // Without smoothing the camera is marked as arrived and camera-move listeners fire at
            // once. With smoothing the blend restarts from the camera's current position.
            if (!smooth)
            {
				m_SmoothCamera = 1.0f;
                OnCameraMove();
			}
			else
			{
				SmoothAnimationSpeed = tutorial ? 0.6f : 3.0f;
				SmoothCamera();
			}
		}

		// Input is switched only while m_SmoothCamera is at least -0.1. SmoothCamera sets it to 0,
		// so a blend in progress does not block this.
		if (m_InputController != null && m_SmoothCamera >= -0.1f)
		{
			m_InputController.enabled = active;
			m_MoveVector = Vector3.zero;
		}


	}

	/// <summary>
	/// Restarts the camera blend from the camera's current position. ApplyCameraPosition advances
	/// the blend from 0 towards 1.
	/// </summary>
	public void SmoothCamera()
	{
		m_SmoothCamera = 0.0f;
		m_SmoothPosition = cameraTransform.position;
	}

	/// <summary>
	/// A spell with a gesture is refused, and the queue cleared, for a tap gesture, when the
	/// spell's GetTimeLeft is 3 or more, or when it lacks charges. A null spell simply clears the
	/// queue.
	/// </summary>
	public override void PutSpellInQueue(ElementBase spell, GameGestures.GestureTouch gesture = null)
	{
		if (spell != null && gesture != null)
		{
			if (gesture.type == GameGestures.GestureType.Tap || spell.GetTimeLeft() >= 3f)
			{
				PutSpellInQueue(null);
				return;
			}
			if (!spell.IsEnoughCharges())
			{
				PutSpellInQueue(null);
				return;
			}
		}
		m_SpellInQueue = spell;
		// Any earlier, different gesture is removed before being replaced, so at most one queued
		// gesture stays alive.
		if (m_GestureInQueue != null && gesture != m_GestureInQueue)
		{
			m_GestureInQueue.RemoveGesture();
		}
		m_GestureInQueue = gesture;
	}

	/// <summary>
	/// Rotates the orientation vectors by an angle given in degrees. With 180, cos is -1 and sin is
	/// about 0, so the vectors passed become -m_VectorRight and -m_VectorForward.
	/// </summary>
	public void RotateCameraHalfTurn(float angle = 180)
	{
		angle *= Mathf.Deg2Rad;
		float cosa = Mathf.Cos(angle);
		float sina = Mathf.Sin(angle);

		Vector3 forw = m_VectorRight * cosa + m_VectorForward * sina;
		Vector3 right = -m_VectorRight * sina + m_VectorForward * cosa;

		SetOrientation(forw, right);
	}

    /// <summary>
    /// Forces to rotate camera and move player.
    /// </summary>
    /// <param name="angle">Angle.</param>
    public void RotateCamera(float angle)
	{
        // Same rotation as RotateCameraHalfTurn, but only when the arena manager allows camera
        // control. InputControllerChanged registers it as the rotation listener.
        if (m_MyGameManager.m_ArenaManager.CanControlCamera())
        {
            angle *= Mathf.Deg2Rad;
            float cosa = Mathf.Cos(angle);
            float sina = Mathf.Sin(angle);

            Vector3 forw = m_VectorRight * cosa + m_VectorForward * sina;
            Vector3 right = -m_VectorRight * sina + m_VectorForward * cosa;

            SetOrientation(forw, right);
		}
    }

    #endregion

    #region Defines

    /// <summary>
    /// The event manager is told whether the cast happened away from the own planet. The GUI hears
    /// about it only for the local character.
    /// </summary>
    public override void SpellWasUsed(ElementBase spell)
	{
		base.SpellWasUsed(spell);

		EventManager.OnSpellWasUsed(this, spell, !m_MyGameManager.IsOnMyPlanet());

		if (IsCharacterMine())
		{
			GUIEventManager.OnSpellUse(spell);
		}
	}

	/// <summary>
	/// Damage events are skipped when nothing was dealt or while on the own planet.
	/// </summary>
	protected override void OnDealDamage(BaseObject target, ElementBase spell, int damage, byte flag)
	{
		base.OnDealDamage(target, spell, damage, flag);
		if (damage == 0 || m_MyGameManager.IsOnMyPlanet())
		{
			return;
		}
		m_MyGameManager.m_EventManager.OnPlayerMadeDamage(this, damage, target);
	}

	/// <summary>
	/// The base class may change damage through the ref argument. The adjusted value is reported
	/// and returned, and zero or own-planet damage is not reported.
	/// </summary>
	public override int DamageMob(ElementBase spell, ref byte flag, ref int damage)
	{
		base.DamageMob(spell, ref flag, ref damage);
		if (damage == 0 || m_MyGameManager.IsOnMyPlanet())
		{
			return damage;
		}
		m_MyGameManager.m_EventManager.OnPlayerReceivedDamage(this, damage, spell);
		return damage;
	}

    protected override void OnDealHeal(BaseObject target, ElementBase spell, int value, byte flag)
    {
        base.OnDealHeal(target, spell, value, flag);
        if (value == 0 || m_MyGameManager.IsOnMyPlanet())
        {
            return;
        }
        m_MyGameManager.m_EventManager.OnPlayerMadeHeal(this, value, target);
    }

    /// <summary>
    /// Reports the heal as adjusted by the base class, crediting the spell's parent, unless it is
    /// zero or happens on the own planet.
    /// </summary>
    public override int AddHitPoints(ElementBase spell, ref byte flag, ref int hpValue, bool canBeChanged = true)
    {
        base.AddHitPoints(spell, ref flag, ref hpValue, canBeChanged);
        if (hpValue == 0 || m_MyGameManager.IsOnMyPlanet())
        {
            return hpValue;
        }
        EventManager.OnPlayerReceivedHeal(GetPlayerInfo(), hpValue, spell.m_Parent);

        return hpValue;
    }

    /// <summary>
    /// Client request for the cemetery. The receiving side handles ClientAskedForCemetery in
    /// ApplyMessage through CAFC.
    /// </summary>
    public void AskForCemetry()
	{
		m_MyGameManager.SendRPCToServer(this, UnnyMessages.ClientAskedForCemetery);
	}

    public override string GetSkinForModel()
    {
        PlayerInfo info = GetPlayerInfo();
        if (info != null)
        {
            CharacterInfo pl = info.GetCharacter(m_CharacterId);
            if (pl != null && pl.GetPublicInfo() != null)
            {
                string skin = pl.GetPublicInfo().ActiveSkin;
                if (!string.IsNullOrEmpty(skin))
                    return skin;
            }
        }
        return null;
    }

    /// <summary>
    /// Cached spell skin name, refreshed by UpdateSpellsSkin during init and skin changes, and
    /// returned by GetSkinForSpells.
    /// </summary>
    string m_SavedSpellsSkin;

    /// <summary>
    /// Uses the shop's spell skin for the hero and model skin. If there is none, it falls back to
    /// the hero's default spell assets.
    /// </summary>
    void UpdateSpellsSkin()
    {
        m_SavedSpellsSkin = ShopParameters.GetSpellsSkin(m_HeroType, GetSkinForModel());
        if (m_SavedSpellsSkin == null)
        {
            m_SavedSpellsSkin = StringBuffer.GetHeroAssetsForSpells(m_HeroType);
        }
    }

    public override string GetSkinForSpells()
    {
        return m_SavedSpellsSkin;
    }

    #endregion

    #region Actions

    #region Subscription

    /// <summary>
    /// Cached flag. SetSubscriptionTime can only turn it on, and IsSubscriptionAvailable turns it
    /// off once the end time has passed.
    /// </summary>
    bool m_IsSubscriptionActive;
	public long m_SubscriptionEndTime;
	public EventManager.EventWithNoParameters m_SubscriptionEndedEvent;

	public EventManager.EventWithNoParameters m_BonusTimeEndedEvent;

	public long m_BonusEndTime_Honor;


	/// <summary>
	/// Time left on the honor bonus, clamped at zero.
	/// </summary>
	public long GetBonusTimeLeft_Honor()
	{
		return (long)Mathf.Max(0, m_BonusEndTime_Honor - ServerTime.GetServerTime());
	}

    /// <summary>
    /// Reads the cached flag, which this method does not refresh, and does not clamp the
    /// difference.
    /// </summary>
    public long GetSubscriptionTimeLeft()
    {
		if (!m_IsSubscriptionActive)
			return 0;
        return m_SubscriptionEndTime - ServerTime.GetServerTime();
    }

    public bool IsBonusAvailable_Honor(long serverTime)
	{
		return m_BonusEndTime_Honor > serverTime;
	}

	/// <summary>
	/// The first call that finds an active subscription expired clears the flag, fires
	/// m_SubscriptionEndedEvent once and drops the handler, so a later expiry needs it registered
	/// again.
	/// </summary>
	public bool IsSubscriptionAvailable(long serverTime)
    {
        if (m_IsSubscriptionActive)
        {
            m_IsSubscriptionActive = m_SubscriptionEndTime > serverTime;
            if (!m_IsSubscriptionActive && m_SubscriptionEndedEvent != null)
            {
                m_SubscriptionEndedEvent();
                m_SubscriptionEndedEvent = null;
            }
        }
        return m_IsSubscriptionActive;
    }

    /// <summary>
    /// Stores the end time. It sets the flag only when it was off, so an already active flag stays
    /// on until IsSubscriptionAvailable sees the expiry.
    /// </summary>
    public void SetSubscriptionTime(long time)
    {
        m_SubscriptionEndTime = time;
        if (!m_IsSubscriptionActive)
        {
            m_IsSubscriptionActive = m_SubscriptionEndTime > ServerTime.GetServerTime();
        }
		
    }

    /// <summary>
    /// Extends from the later of now and the current end. If the end is 100 past now and the period
    /// lasts 3600, the new end is now plus 3700.
    /// </summary>
    void ConfirmBuySubscription(CommonParameters.SubsPeriod period)
    {
        long newTime = ServerTime.GetServerTime();
        if (m_SubscriptionEndTime > newTime)
        {
            newTime = m_SubscriptionEndTime;
        }
        newTime += CommonParameters.GetSubsDuration(period);
        SetSubscriptionTime(newTime);
    }

    /// <summary>
    /// The crystal total is taken from the response before the status is checked. The period is
    /// parsed from the request's "time" field.
    /// </summary>
    void BuySubscriptionResponse(BaseRequest request)
    {
		GetPlayerInfo().Crystals = request.m_Responce["Crystals"].AsInt;
        if (request.m_Status == RequestStatus.Success)
        {
            string time = (string) request.m_Request["time"];
            var period = EnumHelper.ParseEnum<CommonParameters.SubsPeriod>(time);
            ConfirmBuySubscription(period);
        }
    }

    /// <summary>
    /// Sends the purchase only when TryToCrystals-style check TryToTakeCrystals returns NoError.
    /// That same result is returned in every case.
    /// </summary>
    public InstanceErrors BuySubscription(CommonParameters.SubsPeriod period)
    {
        int price = CommonParameters.GetSubsPrice(period);
        InstanceErrors enought = GetPlayerInfo().TryToTakeCrystals(price);
        if (enought == InstanceErrors.NoError)
        {
            m_MyGameManager.m_RequestManager.BuySubscription(period, BuySubscriptionResponse);
        }
        return enought;
    }

    #endregion

    /// <summary>
    /// Using any spell other than the base spell marks the base spell as used at the current
    /// network server time.
    /// </summary>
    public override void SetCooldownOnMainSpell(ElementBase spell)
    {
        ElementBase baseSpell = GetBaseSpell();
        if (baseSpell != null && baseSpell != spell)
        {
            baseSpell.SetSpellUsedTime(UnnyNet.m_ServerTime);
        }
    }

    public ElementBase GetBaseSpell()
    {
        return GetSpellByType(SpellManager.GetBaseSpellType(m_HeroType));
    }



    /// <summary>
    /// Both methods only send an RPC to the server. Arena effects come back through network
    /// messages.
    /// </summary>
    public void PortalWasUsed(short from, short destination)
    {
        m_MyGameManager.SendRPCToServer(this, UnnyMessages.Teleport, from, destination);
    }

    public void PressTriggerWasUsed(ushort netId)
    {
        m_MyGameManager.SendRPCToServer(this, UnnyMessages.ActiveItemWasUsed, netId);
    }

    private void Teleport2(ScenePortal portal)
    {
        m_Transform.position = portal.m_Transform.position;
    }

    /// <summary>
    /// Moves to the arena object at the destination index, but only if it exists and is an active
    /// ScenePortal.
    /// </summary>
    private void Teleport(short destination)
    {
        List<ArenaObject> allAO = m_MyGameManager.m_ArenaManager.GetAllArenaObjects();
        if (allAO == null || allAO.Count <= destination)
            return;
        ScenePortal portal = allAO[destination] as ScenePortal;
        if (portal == null || !portal.IsActive())
            return;
        Teleport2(portal);
    }

    /// <summary>
    /// Both indexes must be active portals, and the player must be within 20 units of the source
    /// portal. Then the player is placed at the target and all connections get ClientLetTeleport2.
    /// </summary>
    protected void UsePortal(short from, short destination)
    {
        List<ArenaObject> allAO = m_MyGameManager.m_ArenaManager.GetAllArenaObjects();
        if (allAO == null || allAO.Count <= destination || allAO.Count <= from)
            return;
        ScenePortal portalFrom = allAO[from] as ScenePortal;
        if (portalFrom == null || !portalFrom.IsActive())
            return;

        ScenePortal portalTo = allAO[destination] as ScenePortal;
        if (portalTo == null || !portalTo.IsActive())
            return;

        // or check aabb
        if (Vector3.Distance(portalFrom.m_Transform.position, m_Transform.position) >= 20f)
        {
            return;
        }
        Teleport2(portalTo);
        m_MyGameManager.SendRPCToAllConnection(this, UnnyMessages.ClientLetTeleport2, destination);
    }

    /// <summary>
    /// Falls back to the localized "NoName" text when the stored player name is empty.
    /// </summary>
    public override string GetName()
    {
        string name = GetPlayerInfo().m_PlayerName;
        if (string.IsNullOrEmpty(name))
            return LocalizationManager.GetLocalization("NoName");
        return name;
    }

    #endregion

    #region Items
    /// <summary>
    /// Item slots exist only in limited-spells mode, sized by CommonParameters.GetDefaultItemSlots.
    /// Otherwise m_ItemSlots stays null and DeserializeItems skips its work.
    /// </summary>
    void PrepareItems()
    {
        if (m_MyGameManager.IsLimitedSpells())
        {
            m_ItemSlots = new ItemNewSlot[CommonParameters.GetDefaultItemSlots()];
        }
    }

    public ItemNewSlot[] GetItems()
    {
        return m_ItemSlots;
    }

    public ItemNewSlot[] GetAllItems()
    {
        return m_ItemSlots;
    }

    /// <summary>
    /// Same logic as TryToTakeItem without changing anything: a stack of the same item with room,
    /// or any empty slot, means the item fits.
    /// </summary>
    public InstanceErrors CanTakeItem(ItemNewSlot itemSlot)
    {
        for (int i = 0; i < m_ItemSlots.Length; i++)
        {
            if (m_ItemSlots[i] != null)
            {
                if (m_ItemSlots[i].m_Item == itemSlot.m_Item)
                {
                    // Room is the smaller of the incoming count and what is left below the item's
                    // stack limit. With a limit of 10, 7 held and 5 incoming, that gives 3.
                    int maxCanTake = Mathf.Min((int)itemSlot.m_StacksCount, itemSlot.m_Item.m_MaxStacksCount - (int)m_ItemSlots[i].m_StacksCount);
                    if (maxCanTake != 0)
                        return InstanceErrors.NoError;
                }
            }
        }

        int slot = FindEmptySlotIndex();
        if (slot > -1)
        {
            return InstanceErrors.NoError;
        }
        return InstanceErrors.InventoryIsFull;
    }

    /// <summary>
    /// Index of the first null slot, or -1 when every slot is taken.
    /// </summary>
    int FindEmptySlotIndex()
    {
        for (int i = 0; i < m_ItemSlots.Length; i++)
        {
            if (m_ItemSlots[i] == null)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns how many stacks of the item the first slot already holding it could still take. It
    /// looks at that slot only and returns 0 when no slot holds the item.
    /// </summary>
    public int GetItemStacks(ItemNewSlot itemSlot)
    {
        for (int i = 0; i < m_ItemSlots.Length; i++)
        {
            if (m_ItemSlots[i] != null)
            {
                if (m_ItemSlots[i].m_Item == itemSlot.m_Item)
                {
                    int maxCanTake = Mathf.Min((int)itemSlot.m_StacksCount, itemSlot.m_Item.m_MaxStacksCount - (int)m_ItemSlots[i].m_StacksCount);
                    return maxCanTake;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Merges the incoming stacks into the first slot of the same item that has room, or else puts
    /// the slot object itself into the first empty slot.
    /// </summary>
    public InstanceErrors TryToTakeItem(ItemNewSlot itemSlot)
    {
        for (int i = 0; i < m_ItemSlots.Length; i++)
        {
            if (m_ItemSlots[i] != null)
            {
                if (m_ItemSlots[i].m_Item == itemSlot.m_Item)
                {
                    // Example: limit 10, held 7, incoming 5 moves 3, leaving 2 in itemSlot and 10
                    // in the held slot.
                    int maxCanTake = Mathf.Min((int)itemSlot.m_StacksCount, itemSlot.m_Item.m_MaxStacksCount - (int)m_ItemSlots[i].m_StacksCount);
                    if (maxCanTake != 0)
                    {
                        itemSlot.m_StacksCount -= (ushort)maxCanTake;
                        m_ItemSlots[i].m_StacksCount += (ushort)maxCanTake;
                        GUIEventManager.OnSlotItemNumberChg(m_ItemSlots[i], i);
                        // The remainder is handled by a recursive call, which skips the now full
                        // stack. Its result is not checked, so NoError is returned once any stacks
                        // were moved, and whatever finds no place stays counted in itemSlot.
                        if (itemSlot.m_StacksCount != 0)
                        {
                            TryToTakeItem(itemSlot);
                        }
                        return InstanceErrors.NoError;
                    }
                }
            }
        }

        int slot = FindEmptySlotIndex();
        if (slot > -1)
        {
            m_ItemSlots[slot] = itemSlot;
            GUIEventManager.OnSlotItemAdd(m_ItemSlots[slot], slot);
            return InstanceErrors.NoError;
        }
        return InstanceErrors.InventoryIsFull;
    }

    /// <summary>
    /// Activates the item in a slot and clears the slot once its stacks reach zero. The GUI event
    /// is raised after that, so it receives null for an emptied slot.
    /// </summary>
    public InstanceErrors ActivateSlotItem(int number)
    {
        if (m_ItemSlots[number] != null)
        {
            var er = m_ItemSlots[number].ActivateItem(this);
            if (m_ItemSlots[number].m_StacksCount == 0)
            {
                m_ItemSlots[number] = null;
            }
            GUIEventManager.OnnItemActivated(m_ItemSlots[number], number);
            return er;
        }
        return InstanceErrors.NoItemInSlot;
    }

    /// <summary>
    /// Items need the ability at index 0. Without it the result is YouDontHaveStarSpell.
    /// </summary>
    public InstanceErrors CanPlayerActivateItems()
    {
        bool cantBeUsed = !CanUseAbility((byte)0);
        return cantBeUsed? InstanceErrors.YouDontHaveStarSpell : InstanceErrors.NoError;
    }

    /// <summary>
    /// Same as the one-argument overload, but passes the key and rotation through to ActivateItem.
    /// </summary>
    public InstanceErrors ActivateSlotItem(int number, int key, byte rotation)
    {
        if (m_ItemSlots[number] != null)
        {
            var er = m_ItemSlots[number].ActivateItem(this, key, rotation);
            if (m_ItemSlots[number].m_StacksCount == 0)
            {
                m_ItemSlots[number] = null;
            }
            GUIEventManager.OnnItemActivated(m_ItemSlots[number], number);
            return er;
        }
        return InstanceErrors.NoItemInSlot;
    }

	/// <summary>
	/// The GUI wait indicator is closed for every status. The slot named by the request's "slot"
	/// field is activated only on success.
	/// </summary>
	public void ActivateItemRequestCallback(BaseRequest request)
	{
		GUIEventManager.OnActivateItemWaitFinish();
		if (request.m_Status == RequestStatus.Success)
		{
			ActivateSlotItem(request.m_Request["slot"].AsInt);
		}
	}

    /// <summary>
    /// Leaves the activation decision to the item itself. An empty slot reports SlotIsEmpty.
    /// </summary>
    public InstanceErrors TryToActivateSlotItem(int number)
    {
        if (m_ItemSlots[number] != null)
        {
            return m_ItemSlots[number].m_Item.PlayerIsTryingToActivateItem(this, number);
        }
        return InstanceErrors.SlotIsEmpty;
    }

    public void SITOff(byte slot)
    {
    }

    public void SIPOn(byte slot, SimpleJSONExt.JSONClass json)
    {
    }

    /// <summary>
    /// Syncs slots with the JSON "items" object, keyed by slot index as a string.
    /// </summary>
    public void DeserializeItems(SimpleJSONExt.JSONNode json)
    {
        if (m_ItemSlots == null)
            return;
        SimpleJSONExt.JSONClass items = json["items"].AsObject;
        for (int i = 0; i < m_ItemSlots.Length; i++)
        {
            // For example {"0":{"item_id":7,"count":3}} sets slot 0 to three stacks of item 7. A
            // slot that already holds the same item only has its count replaced.
            string key = i.ToString();
            if (items.ContainsKey(key))
            {
                SimpleJSONExt.JSONNode itemJson = items[key];
                int itemId = itemJson["item_id"].AsInt;
                ushort count = (ushort)itemJson["count"].AsInt;
                if (m_ItemSlots[i] == null || m_ItemSlots[i].GetItemId() != itemId)
                {
                    m_ItemSlots[i] = new ItemNewSlot(itemId, count);
                }
                else
                {
                    m_ItemSlots[i].m_StacksCount = count;
                }
            }
            else if (m_ItemSlots[i] != null)
            {
                // A slot missing from the JSON is emptied.
                m_ItemSlots[i] = null;
            }
        }
    }

    /// <summary>
    /// On the own planet the local character keeps its current position and ignores the one in the
    /// data. Items are synced in both cases.
    /// </summary>
    public override void Deserialize(SimpleJSONExt.JSONNode json)
    {
        if (m_MyGameManager.IsOnMyPlanet() && IsCharacterMine())
        {
            // keep own position on own planet
            Vector3 position = m_Transform.position;
            base.Deserialize(json);
            m_Transform.position = position;
        }
        else
        {
            base.Deserialize(json);
        }
        DeserializeItems(json);
    }
    #endregion

    #region UnnyNet

    /// <summary>
    /// Minimum gap between spell-cast error messages. The timestamp is static, so all players share
    /// one throttle.
    /// </summary>
    const float MessagesCooldown = 2f;
    static float m_LastMessageTime;

    protected override void UpdateMobAnimationScript()
	{

	}

    /// <summary>
    /// Adds the animation component that matches the hero type to the body object, with
    /// MobAnimation for any other type, and links it back to the hero type and this player.
    /// </summary>
    protected override void UpdateAnimationScript()
    {
        GameObject bodyGO = m_BodyObject.gameObject;
        switch (m_HeroType)
        {
            case HeroType.Destruction:
                m_MobAnimation = bodyGO.AddComponent<DestructionAnimation>();
                break;
            case HeroType.Electric:
                m_MobAnimation = bodyGO.AddComponent<ElectricAnimation>();
                break;
            case HeroType.Frost:
                m_MobAnimation = bodyGO.AddComponent<FrostAnimation>();
                break;
            case HeroType.Monk:
                m_MobAnimation = bodyGO.AddComponent<MonkAnimation>();
                break;
            case HeroType.Blood:
                m_MobAnimation = bodyGO.AddComponent<BloodAnimation>();
                break;
            case HeroType.Ninja:
                m_MobAnimation = bodyGO.AddComponent<NinjaAnimation>();
                break;
            case HeroType.Archer:
                m_MobAnimation = bodyGO.AddComponent<ArcherAnimation>();
                break;
            case HeroType.Warrior:
                m_MobAnimation = bodyGO.AddComponent<WarriorAnimation>();
                break;
            case HeroType.Mage:
                m_MobAnimation = bodyGO.AddComponent<MageAnimation>();
                break;
            case HeroType.Druid:
                m_MobAnimation = bodyGO.AddComponent<DruidAnimation>();
                break;
            default:
                m_MobAnimation = bodyGO.AddComponent<MobAnimation>();
                break;
        }
        m_MobAnimation.m_HeroType = m_HeroType;
        m_MobAnimation.m_MobBase = this;
    }

	/// <summary>
	/// Server-side handling of a cemetery request. Spamming clients and living players are ignored.
	/// </summary>
	protected void CAFC()
	{
        if (IsClientSpamming())
        {
            return;
        }

		if (IsDead())
		{
            RessurectionAngel angel;
            // Deathmatch picks a random resurrection angel. Other modes use the angel closest to
            // this player.
            if (m_MyGameManager.IsDeathMatch())
            {
                angel = m_MyGameManager.GetRandomAngel();
            }
            else
            {
                angel = m_MyGameManager.GetClosestAngel(this);
            }
            if (angel != null)
            {
                // Random offset on the XZ plane with a radius between 1 and 2, so respawned
                // players do not stack on the same point.
                float angle = UnityEngine.Random.value * 2f * Mathf.PI;
                float radius = UnityEngine.Random.value + 1f;
                Vector3 rndDisplacement = (Vector3.right * Mathf.Cos(angle) + Vector3.forward * Mathf.Sin(angle)) * radius;

                // The target is expressed relative to the game manager's transform before the move
                // is applied and broadcast.
                ForceMovePlayer(angel.m_Transform.position - m_MyGameManager.m_Transform.position + rndDisplacement);
            }
		}
	}

    /// <summary>
    /// Resurrects locally and broadcasts the position as a Vector3Short, sequenced, with the server
    /// time. Receivers run ServerResurrectInPosition through ApplyMessage.
    /// </summary>
    public void ResurrectInPosition(Vector3 position)
    {
        ServerResurrectInPosition(position);
        Vector3Short castPos = new Vector3Short(position);
        m_MyGameManager.SendSequencedRPCToAllConnection(this, UnnyMessages.ServerRessurectObjectInPosition, UnnyNet.m_ServerTime, castPos);
    }

    /// <summary>
    /// Moves first, then resurrects at 100 percent with animation and with synch false, so the
    /// resurrection is not sent on again.
    /// </summary>
    void ServerResurrectInPosition(Vector3 position)
    {
        PlayerWasMoved(position);
        RessurectObject(100, true, false);
    }

	/// <summary>
	/// Moves locally, then sends the packed position to every connection as ServerMovePlayer, which
	/// receivers apply through SMvPly.
	/// </summary>
	public void ForceMovePlayer(Vector3 position)
	{
        PlayerWasMoved(position);
		Vector3Short castPos = new Vector3Short(position);
		m_MyGameManager.SendSequencedRPCToAllConnection(this, UnnyMessages.ServerMovePlayer, castPos);
	}

    public void SendPickUpActiveItemMessageToClients(uint id)
	{
		m_MyGameManager.SendRPCToAllConnection(this, UnnyMessages.ServerPickUpActiveItem, id);
	} 

	public void SendPickUpItemMessageToClients(short slot, uint id)
	{
		m_MyGameManager.SendRPCToAllConnection(this, UnnyMessages.ServerPickUpItem, slot, id);
	}

    public void SendPickUpItemMessageToClientsWithRandomParams(short slot, uint id, ushort levelRequired, byte value)
    {
        m_MyGameManager.SendRPCToAllConnection(this, UnnyMessages.ServerPickUpItem, slot, id, levelRequired, value);
    }

	public short GivePlayerItem(ItemBase item)
    {
        return 0;
    }

    protected void SGPI(int itemId, short slot)
    {
    }

    protected void SPUAItm(uint id)
    {
    }

    protected void SPUItm(short slot, uint id)
    {
    }

    protected void SPUItm(short slot, uint id, ushort requiredLevel, byte value)
    {
    }

    public void DropFlagFromClient()
    {
        m_MyGameManager.SendRPCToServer(this, UnnyMessages.ClientDropFlag);
    }

    /// <summary>
    /// Dead errors are never shown. Other errors reach the GUI only for the local character and at
    /// most once per MessagesCooldown.
    /// </summary>
    public override void SEr(byte errorCode)
    {
        ErrorType error = (ErrorType)errorCode;
        if (error == ErrorType.Dead)
            return;
        if (IsCharacterMine() && UnnyNet.m_LastRealtime - m_LastMessageTime > MessagesCooldown)
        {
            GUIEventManager.OnSpellCastError(error);
            m_LastMessageTime = UnnyNet.m_LastRealtime;
        }
    }

    /// <summary>
    /// The effect spawns at this transform and is then reparented to the model, with its world
    /// position kept.
    /// </summary>
    public void ShowAchievementEffect()
    {
        GameObject effect = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.AchieveEffect, transform);
        effect.transform.SetParent(m_RealGameObject.transform, true);
    }

    /// <summary>
    /// After the base handling, each known message checks its argument count and types before
    /// dispatching. A mismatch is logged and ignored.
    /// </summary>
    public override void ApplyMessage(byte cmdId, UnnyNet.MessageInfo info, object[] arg)
    {
        base.ApplyMessage(cmdId, info, arg);
        UnnyMessages message = (UnnyMessages)cmdId;
        switch (message)
        {
            case UnnyMessages.ServerItemTakeOff:
                if (info.m_DataSize == 1 && arg[0] is byte)
                    SITOff((byte)arg[0]);
                else
                    Debug.LogError("Wrong parameters in " + message);
                break;
            case UnnyMessages.ServerItemPutOn:
                if (info.m_DataSize == 2 && arg[0] is byte && arg[1] is SimpleJSONExt.JSONClass)
                    SIPOn((byte)arg[0], (SimpleJSONExt.JSONClass)arg[1]);
                else
                    Debug.LogError("Wrong parameters in " + message);
                break;
            case UnnyMessages.ServerMovePlayer:
                if (info.m_DataSize == 1 && arg[0] is Vector3Short)
                    SMvPly((Vector3Short)arg[0]);
                else
                    Debug.LogError("Wrong parameters in " + message);
                break;
            case UnnyMessages.ServerRessurectObjectInPosition:
                if (info.m_DataSize == 2 && arg[0] is ushort && arg[1] is Vector3Short)
                    ServerResurrectInPosition(((Vector3Short)arg[1]).GetFloatVector());
                else
                    Debug.LogError("Wrong parameters in " + message);
                break;
            case UnnyMessages.ServerPickUpActiveItem:
                if (info.m_DataSize == 1 && arg[0] is uint)
                    SPUAItm((uint)arg[0]);
                else
                    Debug.LogError("Wrong parameters in " + message);
                break;
            case UnnyMessages.ServerPickUpItem:
                // ServerPickUpItem comes in two forms: two arguments (slot and id), or four with
                // the required level and a value byte.
                if (info.m_DataSize == 2)
                {
                    if (arg[0] is short && arg[1] is uint)
                        SPUItm((short)arg[0], (uint)arg[1]);
                    else
                        Debug.LogError("Wrong parameters in " + message);
                }
                else if (info.m_DataSize == 4)
                {
                    if (arg[0] is short && arg[1] is uint && arg[2] is ushort && arg[3] is byte)
                        SPUItm((short)arg[0], (uint)arg[1], (ushort)arg[2], (byte)arg[3]);
                    else
                        Debug.LogError(">Wrong parameters in " + message);
                }
                break;
            case UnnyMessages.ServerGivePlayerItem:
                if (info.m_DataSize == 2 && arg[0] is int && arg[1] is short)
                    SGPI((int)arg[0], (short)arg[1]);
                else
                    Debug.LogError("Wrong parameters in " + message);
                break;
            case UnnyMessages.ServerTeleport:
                if (info.m_DataSize == 1 && arg[0] is short)
                    Teleport((short)arg[0]);
                else
                    Debug.LogError("Wrong parameters in " + message);
                break;
            case UnnyMessages.ServerUpdateGuildInfo:
                if (info.m_DataSize == 1 && arg[0] is SimpleJSONExt.JSONClass)
                    GetPlayerInfo().GuildInfoWasReceived((SimpleJSONExt.JSONClass)arg[0]);
                else
                    Debug.LogError("Wrong parameters in " + message);
                break;
            case UnnyMessages.ClientAskedForCemetery:
                CAFC();
                break;
        }
    }

    #endregion

    #region SimpleMove
    /// <summary>
    /// After the base penalty, the player is moved to the given position, which also resets the
    /// movement buffer and updates the camera.
    /// </summary>
    protected override void PunishCheater(float duration, Vector3 moveToPos, string reason)
	{
		base.PunishCheater(duration, moveToPos, reason);
		PlayerWasMoved(moveToPos);
	}

    protected override void AddWallBreakToAnalytics()
    {
        base.AddWallBreakToAnalytics();
        m_WallBreaksCount++;
    }

	public int m_WallBreaksCount;

    /// <summary>
    /// Counts suspected speed hacks and tracks the smallest and largest distance reported.
    /// </summary>
    protected override void AddSpeedHackToAnalytics(float sumDistance)
    {
        base.AddSpeedHackToAnalytics(sumDistance);
        m_SpeedHacksCount++;
        if(sumDistance> m_MaxSpeedHack)
        {
            m_MaxSpeedHack = sumDistance;
        }
        if (sumDistance < m_MinSpeedHack)
        {
            m_MinSpeedHack = sumDistance;
        }
    }

    /// <summary>
    /// The minimum starts at float.MaxValue and the maximum at float.MinValue, so the first sample
    /// replaces both.
    /// </summary>
    public int m_SpeedHacksCount = 0;
    public float m_MinSpeedHack = float.MaxValue;
    public float m_MaxSpeedHack = float.MinValue;
#endregion

	protected void SMvPly(Vector3Short point)
	{
		PlayerWasMoved(point.GetFloatVector());
	}

    /// <summary>
    /// The movement buffer is reset only if the position was accepted. The camera is reapplied in
    /// either case.
    /// </summary>
    public void PlayerWasMoved(Vector3 pos)
    {
        if (TryToSetLocalPosition(pos))
        {
			ResetBufferState();
		}

		ApplyCameraPosition();
	}

	#region Camera

	/// <summary>
	/// Camera position: the look-at point, raised along the player's up axis and pulled back
	/// against the facing direction. With the default distances that is 50 up and 40 back.
	/// </summary>
	public Vector3 GetCameraPosition()
	{
		Vector3 vec = GetCameraLookAtPoint();
		vec += m_Transform.up * GetCameraDistanceUp();
		vec -= GetCameraDistanceAway() * GetCameraForwardVector();
		return vec;
	}

	public Vector3 GetCameraForwardVector()
	{
		return GetFaceForwardVector();
	}

	/// <summary>
	/// Tilts the facing direction towards up by atan2(away, up). For 40 and 50 that is about 38.7
	/// degrees, giving roughly 0.78 forward and 0.62 up before normalizing.
	/// </summary>
	public Vector3 GetCameraUpVector()
	{
		float angle = Mathf.Atan2(GetCameraDistanceAway(), GetCameraDistanceUp());
		 return (GetCameraForwardVector() * Mathf.Cos(angle) + Mathf.Sin(angle) * m_Transform.up).normalized;
	}

	/// <summary>
	/// Offsets the player's local position by m_CameraLookAtPoint, with x along facing, y along up
	/// and z along right.
	/// </summary>
	public Vector3 GetCameraLookAtPoint()
	{
		Vector3 lookPoint = m_Transform.localPosition + GetFaceForwardVector() * m_CameraLookAtPoint.x
												  + m_Transform.up * m_CameraLookAtPoint.y
												  + GetFaceRightVector() * m_CameraLookAtPoint.z;
		return lookPoint;
	}

	/// <summary>
	/// Looks from GetCameraPosition towards the look-at point, using the same tilted up vector that
	/// GetCameraUpVector computes.
	/// </summary>
	public Quaternion GetCameraRotation()
	{
		Quaternion rot = new Quaternion();
		{
			float angle = Mathf.Atan2(GetCameraDistanceAway(), GetCameraDistanceUp());
			float sina = Mathf.Cos(angle);
			Vector3 camUp = GetCameraForwardVector() * sina + Mathf.Sin(angle) * m_Transform.up;
			camUp.Normalize();
			rot.SetLookRotation(GetCameraLookAtPoint() - GetCameraPosition(), camUp);
		}
		return rot;
	}
	#endregion

	#region Stats


	public void AddCharacteristic(CharacteristicType type, int value)
	{
		Debug.LogError("It shouldn't be here!");
	}

    /// <summary>
    /// Maximum hit points come only from the hero type's base value. Characteristics do not change
    /// them here.
    /// </summary>
    protected override void UpdateHitPoints()
    {
        MaxHitPoints = CommonParameters.GetBaseHitpoints(m_HeroType);
    }

    #endregion

    #region Frame

    /// <summary>
    /// On the decision side, in resurrection modes, a dead player whose resurrection time has run
    /// out is fully killed.
    /// </summary>
    public override void UpdateObject(float deltaTime)
    {
        if (m_MyGameManager.IsResponsibleForDecisions() && m_MyGameManager.DoPlayersHaveResurrection())
        {
            if(IsDead() && !IsDeadFully())
            {
                float left = GetTimeToRessurectionLeft();
                if (left <= 0)
                {
                    // resurrection is over
                    FullyKillObject();
                }
            }
        }

		// Joystick movement is read only with input enabled and the player unlocked. A deflection
		// below 0.03 on both axes is ignored.
		if (m_InputController != null && m_InputController.enabled && !m_LockPlayer)
		{
			float forward = 0, right = 0;
			ushort rotation = 0;

			m_MoveVector = Vector3.zero;
			
			if (m_InputController.m_JoysticMove.touchId != -1 && CanMove())
			{
				forward = m_InputController.m_JoysticMove.deltaMove.y;
				right = m_InputController.m_JoysticMove.deltaMove.x;

				if (Mathf.Abs(forward) >= 0.03f || Mathf.Abs(right) >= 0.03f)
				{
					m_MoveVector =	  (m_VectorForward + m_VectorRight) * forward
									+ (m_VectorRight  - m_VectorForward) * right;
					
					m_MoveVector = m_MoveVector.normalized * GetCurrentVelocity();

					// atan2 plus pi maps the joystick direction to 0 to 2pi, which is then scaled
					// to 0 to 32767. Stick straight up, (0,1), gives 1.5pi, which becomes 24575.
					float angle = Mathf.Atan2(m_InputController.m_JoysticMove.deltaMove.y, m_InputController.m_JoysticMove.deltaMove.x) + Mathf.PI;
					rotation = (ushort)(angle / 2 / Mathf.PI * 32767f);
					// The top bit is set on the 15-bit angle before GetMoveVector turns it into
					// the movement vector. 24575 becomes 57343.
					rotation |= 0x8000;

					m_MoveVector = GetMoveVector(rotation);
				}
			}
		}

        // checks for dead rotation
        m_MyGameManager.m_ArenaManager.CanDeadWalking(this);


        base.UpdateObject(deltaTime);

        ApplyCameraPosition();

		// After the base update and the camera, a queued spell fires once it can be used and is
		// ready. Then the queue is cleared and the gesture removed.
		if (m_SpellInQueue != null && m_SpellInQueue.CanUseAbility() && m_SpellInQueue.IsSpellReady())
		{
			m_SpellInQueue.CheckGesture(m_GestureInQueue);
			m_SpellInQueue = null;
			if (m_GestureInQueue != null)
			{
				m_GestureInQueue.RemoveGesture();
			}
		}
    }

    public override bool IsPaused()
    {
        return m_MyGameManager.m_Paused;
    }

	/// <summary>
	/// Advances the camera blend on the stored camera transform and keeps the returned progress.
	/// </summary>
	public void ApplyCameraAnyway()
	{
		m_SmoothCamera = ApplyCameraPosition(cameraTransform, m_SmoothCamera, m_SmoothPosition);
	}

    /// <summary>
    /// Camera blend progress. Values of 0.99 or more mean the camera is locked to the player.
    /// SmoothCamera resets it to 0.
    /// </summary>
    float m_SmoothCamera = 1.0f;

    /// <summary>
    /// Snaps to the target once smooth reaches 0.99. Otherwise it advances smooth and places the
    /// camera between the saved start and the target, with spherical blending on sphere physics and
    /// linear blending elsewhere.
    /// </summary>
    public float ApplyCameraPosition(Transform camTrm, float smooth, Vector3 smoothPos)
    {
        float delta = UnnyNet.m_LastDeltaTime;
        Vector3 pos = GetCameraPosition();
        Vector3 up = GetCameraUpVector();
        Vector3 lookAt = GetCameraLookAtPoint();

        if (smooth >= 0.99f)
        {
            camTrm.localPosition = pos;
            camTrm.LookAt(lookAt, up);
        }
        else
        {
            // Progress slows as it grows: at a rate of 3 and a delta of 0.02, 0 becomes 0.06 and
            // then about 0.117. The frame that crosses 0.99 also fires OnCameraMove.
            smooth += delta * SmoothAnimationSpeed / (1 + smooth);
            if (smooth >= 0.99f)
            {
                camTrm.localPosition = pos;
                camTrm.LookAt(lookAt, up);

                OnCameraMove();
            }
            else
            {
                if (m_MyGameManager.m_PhysicsManager.IsSpherePhysics())
                {
                    camTrm.localPosition = Vector3.Slerp(smoothPos, pos, smooth);
                }
                else
                {
                    camTrm.localPosition = Vector3.Lerp(smoothPos, pos, smooth);
                }

                Quaternion cameraRotation = new Quaternion();
                cameraRotation.SetLookRotation((lookAt - camTrm.localPosition).normalized, up);

                // Rotation blends by at least 0.8 of the way each frame, so it settles faster than
                // the position.
                camTrm.rotation = Quaternion.Lerp(camTrm.rotation, cameraRotation, Mathf.Max(0.8f, smooth));
            }
        }
        return smooth;
    }

	/// <summary>
	/// Listeners notified whenever the camera finishes arriving, through OnCameraMove.
	/// </summary>
	private event CameraMove m_OnCameraMoveClbck;
	public void AddCameraMoveListener(CameraMove ev)
	{
		m_OnCameraMoveClbck += ev;
	}

	public void RemoveCameraMoveListener(CameraMove ev)
	{
		m_OnCameraMoveClbck -= ev;
	}

	private void OnCameraMove()
	{
		if (m_OnCameraMoveClbck != null)
		{
			m_OnCameraMoveClbck();
		}

		CameraListener.DistanceWasChanged();
	}

	/// <summary>
	/// Screen point 1.5 units above the player along its up axis, taken from the tracked camera.
	/// </summary>
	public Vector2 m_ScreenPointOfPlayer
	{
		get
		{
			return CameraTracker.m_Camera.WorldToScreenPoint(m_Transform.position + m_Transform.up * 1.5f);
		}
	}

	/// <summary>
	/// Updates the camera only for a player with enabled input and a camera. It stops during a
	/// pause other than a tutorial pause, and when the arena manager is controlling the camera
	/// itself.
	/// </summary>
	private void ApplyCameraPosition()
	{
		if (m_InputController != null && m_InputController.enabled && cameraTransform != null)
		{
            if (m_MyGameManager.m_Paused && !m_MyGameManager.m_TutorialPaused)
                return;
            if (m_MyGameManager.m_ArenaManager.ControlCameraForPlayer(this))
            {
                return;
            }
            
            ApplyCameraAnyway();
		}
	}
	#endregion

	#region Input

    /// <summary>
    /// Gesture callback for the input controller. A locked or dead player returns true without
    /// passing the gesture to any spell.
    /// </summary>
    protected virtual bool CheckForGesture(GameGestures.GestureTouch gesture)
	{
        if (m_LockPlayer || IsDead())
        {
            return true;
        }
		// Every spell gets to look at the gesture as an additional gesture first.
		for (int i = 0; i < m_AvailableSpells.Count; i++)
		{
			m_AvailableSpells[i].CheckAdditionalGesture(gesture);
		}

		// Then spells are tried from the end of the list, and the first that accepts the gesture
		// stops the loop, so later-added spells take priority.
		for (int i = m_AvailableSpells.Count - 1; i >= 0; i--)
		{
			if (m_AvailableSpells[i].CheckGesture(gesture))
				break;
		}
		// Returns true only if no spell is queued after handling the gesture.
		return m_SpellInQueue == null;
	}

    public void EnableControl()
	{
		m_InputController.enabled = true;
	}

	/// <summary>
	/// Besides disabling input, ends WSAD input, cancels auto-attack on focus spells and stops
	/// movement and rigidbody velocity.
	/// </summary>
	public void DisableControl()
	{
		m_InputController.enabled = false;
		m_InputController.ForceEndWSAD();
        for (int i = 0; i < m_AvailableSpells.Count; i++)
        {
            if (m_AvailableSpells[i] is ISpellFocus)
            {
                (m_AvailableSpells[i] as ISpellFocus).CancelAutoAttack();
            }
        }
        m_MoveVector = Vector3.zero;
        if (m_RigidBody != null)
		{
			m_RigidBody.velocity = Vector3.zero;
		}
    }

	/// <summary>
	/// Needs both the controller and the tracked camera. It takes the tracked camera's transform
	/// when none is set, registers the gesture and rotation callbacks, and keeps input off in
	/// planet building.
	/// </summary>
	public void InputControllerChanged()
	{
		if (m_InputController != null && CameraTracker.m_Camera != null)
		{
			if (!cameraTransform) {
				cameraTransform = CameraTracker.m_CameraTrm;
			}

            m_InputController.m_OnGestureClbck = CheckForGesture;
            m_InputController.AddRotationListener(RotateCamera);
            if (m_MyGameManager.IsPlanetBuilding())
            {
                m_InputController.enabled = false;
            }
		}
	}

	#endregion
	#region Utils

	/// <summary>
	/// Speed is the hero's base speed times 1 + x, and in planet attack or building the guild
	/// movement bonus is applied on top. Base 5, x 0.2 and a 10 percent bonus give 5 × 1.2 × 1.1 =
	/// 6.6. A player without a guild uses guild level 0.
	/// </summary>
	public override void SetNormMovVel(float x)
	{
		m_NormalMovementVelocity = (CommonParameters.GetCharSpeed(m_HeroType) * (1f + x));
        if (m_MyGameManager.IsPlanetAttack() || (m_MyGameManager.IsPlanetBuilding() && GetPlayerInfo() != null))
        {
            // add speed bonus from guilds
            m_NormalMovementVelocity = m_NormalMovementVelocity * (1f + CommonParameters.GetGuildsInfo().GetBonusesInfo().GetSummaryBonus(CommonParameters.GuildsInfo.GuildBonusesInfo.GuildBonusInfo.GuildBonus.PlanetMovementSpeed, GetPlayerInfo().Guild != null ? GetPlayerInfo().Guild.GetLevel() : 0) / 100f);
        }
	}

    /// <summary>
    /// Same as SetNormMovVel with x set to zero.
    /// </summary>
    public override void ResetNormMovVel()
    {
        m_NormalMovementVelocity = CommonParameters.GetCharSpeed(m_HeroType);
        if (m_MyGameManager.IsPlanetAttack() || (m_MyGameManager.IsPlanetBuilding() && GetPlayerInfo() != null))
        {
            // add speed bonus from guilds
			m_NormalMovementVelocity = m_NormalMovementVelocity * (1f + CommonParameters.GetGuildsInfo().GetBonusesInfo().GetSummaryBonus(CommonParameters.GuildsInfo.GuildBonusesInfo.GuildBonusInfo.GuildBonus.PlanetMovementSpeed, GetPlayerInfo().Guild != null ? GetPlayerInfo().Guild.GetLevel() : 0) / 100f);
        }
    }

    #endregion

	/// <summary>
	/// The local character gets an input controller once, with its camera set up, plus the
	/// planet-attack view when that mode applies. Other characters lose their controller, and on
	/// the own planet their rigidbody is frozen.
	/// </summary>
	public virtual void NetworkViewWasChanged()
	{
		if (IsCharacterMine())
		{
			if (m_InputController == null)
			{
				m_InputController = gameObject.AddComponent<InputController>();
				InputControllerChanged();
                m_MyGameManager.m_BuildingManager.ApplyInitialCamera(this);
				ApplyCameraPosition();
				CameraListener.DistanceWasChanged();
                if (m_MyGameManager.IsPlanetAttack())
                {
                    m_MyGameManager.RotateCameraToPlayer(true);
                    m_MyGameManager.m_BuildingManager.ShowBarsForAllBuildings();

					GUIManager.m_Instance.ChangeGUIToPlanetAttackWalkMode(true);

                }
            }
		}
		else
		{
			if (m_InputController != null)
			{
				Destroy(m_InputController);
				m_InputController = null;
			}
            if (m_MyGameManager.IsOnMyPlanet())
            {
                m_RigidBody.constraints = RigidbodyConstraints.FreezeAll;

            }
		}
	}

	/// <summary>
	/// Reports the kill, with the killer and the supporting players, to the event manager.
	/// </summary>
	protected override void SObjectWasKilledByPlayer(GamePlayer player, List<GamePlayer> supList)
	{
		m_MyGameManager.m_EventManager.OnPlayerKilledPlayer(player, this, supList);
	}
}
