/*
 * Runs the train mode from a start station. InitStation spawns one cart for each hex path that
 * begins at this key and sizes the matching finish-point array. PrepareToWork loads damage and
 * timer values for the level and initialises the carts, and the launch calls arm them with delays.
 * Once every cart has arrived, the deciding instance records each cart's team as a byte and
 * launches rockets; the RocketLaunched handler applies the same bytes elsewhere. After
 * c_TimeToMakeDamage seconds, DamageBosses hits the enemy boss of each capturing team, resets the
 * carts and decides whether the game is over. Index i means the same track in the carts, paths,
 * finish points and rocket slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSONExt;

public class Train_StationStart : StationCenterLogic
{
    private int m_HexKey;
    private float c_TimeToMakeDamage;
    private int c_RocketDamage;
    private Train_StationFinish[] m_TrainsFinishPoints;
    protected List<Train_Cart> m_Carts = new List<Train_Cart>();
    private ElementBase m_Spell;
    /// <summary>
    /// Distinct bosses hit in the current damage pass; the list is cleared at the end of the pass.
    /// </summary>
    private List<Team_Boss> m_LastDamagedBosses = new List<Team_Boss>();
    /// <summary>
    /// One boxed byte per cart: 0 for no team, otherwise the team tag the cart held when it
    /// arrived.
    /// </summary>
    private object[] m_RocketLaunchParams;
    /// <summary>
    /// True during DamageBosses, so BossWasKilled leaves the game-over decision to that method.
    /// </summary>
    private bool m_RocketDamaging;

    public int GetArenaIndex()
	{
		return m_HexKey;
	}

	protected override void ApplyNormalLayer()
	{
	}


    public void AddFinishPoint(Train_StationFinish finish)
    {
        // The finish point goes into the slot of the path that ends at its key, lining it up with
        // that path's cart; a finish point with no matching path is ignored.
        for(int i = 0; i < m_TrainsPaths.Count;i++)
        {
            if(m_TrainsPaths[i][m_TrainsPaths[i].Count - 1] == finish.m_Key)
            {
                m_TrainsFinishPoints[i] = finish;
                break;
            }
        }
    }

    public override void PrepareToWork()
    {
        base.PrepareToWork();
        var data = ArenasInfo.GetArenaInfo(m_MyGameManager.GetLevelName()).AsObject;
        c_RocketDamage = (int)data["damage"].AsInt;
        c_TimeToMakeDamage = (float)data["distance"].AsFloat;
        // Sized from the cart count only once; later calls keep the existing array.
        if (m_RocketLaunchParams == null)
			m_RocketLaunchParams = new object[m_Carts.Count];
		
		for (int i = 0; i < m_Carts.Count; i++)
        {
            // Cart i follows path i.
            m_Carts[i].InitCart(m_TrainsPaths[i], m_MyGameManager.m_BuildingManager.m_HexGrid, this);
        }
    }

	public void TrainArrived(Train_Cart train)
	{
		// Only the instance responsible for decisions checks whether all carts have arrived and
		// launches; others launch from the RocketLaunched handler below.
		if(m_MyGameManager.IsResponsibleForDecisions())
		{
			bool allTrainsArrived = true;
			for (int i = 0; i < m_Carts.Count; i++)
			{
				if (m_Carts[i].GetStatus() != TrainStatus.Arrived)
				{
					allTrainsArrived = false;
					break;
				}
			}
			if (allTrainsArrived)
			{
				for (int i = 0; i < m_Carts.Count; i++)
				{
					// Uncaptured carts record 0; e.g. carts held by None, Team1 and Team2 give 0,
					// the Team1 byte and the Team2 byte.
					m_RocketLaunchParams[i] = m_Carts[i].m_CurrentTeam != BaseObject.MobTag.None ? (byte)m_Carts[i].m_CurrentTeam : (byte)0;
				}
				LaunchRockets();
			}
		}
	}

	private void LaunchRockets()
	{
		// Arrived status starts the countdown in UpdateArenaObject, with m_Time holding the
		// seconds left until damage.
		m_Status = TrainStatus.Arrived;
		int team1 = 0;
		int team2 = 0;
		m_Time = c_TimeToMakeDamage;
		for (int i = 0; i < m_Carts.Count; i++)
		{
			if (m_Carts[i].m_CurrentTeam != BaseObject.MobTag.None)
			{
				Team_Boss boss = (m_MyGameManager.m_BuildingManager as BuildingManagerArena).GetEnemyBase(m_Carts[i].m_CurrentTeam) as Team_Boss;
				m_TrainsFinishPoints[i].PrepareAnimationToLaunchRocket(boss.GetLocalPosition(), c_TimeToMakeDamage, m_Carts[i].m_CurrentTeam);
				if (m_Carts[i].m_CurrentTeam == BaseObject.MobTag.Team1)
				{
					team1++;
				}
				else
				{
					// Any captured team other than Team1 is counted as the second team.
					team2++;
				}
			}
		}
		// Scores are announced only when the cart counts differ and the predicted totals agree
		// with which team had more carts; e.g. sent scores 3 and 1 with team1 0 and team2 1 give 3
		// vs 2, so team2 had more carts but team1 still leads and nothing is announced.
		if (team1 != team2)
		{
			ArenaManager.TeamInfo[] teamsInfo = m_MyGameManager.m_ArenaManager.m_TeamsInfo;
			if ((team1 > team2) == ((teamsInfo[0].m_SentScores + team1) > (teamsInfo[1].m_SentScores + team2)))
			{
				Announcer.UpdateScores(teamsInfo[0].m_SentScores + team1, teamsInfo[1].m_SentScores + team2);
			}
		}
	}

	public override void ArenaStarted()
	{
        base.ArenaStarted();
        for (int i = 0; i < m_Carts.Count; i++)
        {
            // Uses c_InitialDelay here, while PrepareAllCartsToLaunch uses c_Delay.
            m_Carts[i].PrepareToLaunch(c_InitialDelay);
        }
    }

	protected override void PrepareAllCartsToLaunch()
	{
		base.PrepareAllCartsToLaunch();
		for (int i = 0; i < m_Carts.Count; i++)
		{
			m_Carts[i].PrepareToLaunch(c_Delay);
		}
	}

	public override JSONClass Serialize(bool save_netid)
    {
        JSONClass data = base.Serialize(save_netid);
        JSONClass station = new JSONClass();
        data["Station"] = station;
        if (m_RocketLaunchParams != null)
        {
            for (int i = 0; i < m_RocketLaunchParams.Length; i++)
            {
                // Null slots are saved as 0, the same as no team.
                station["points"][i].AsInt = m_RocketLaunchParams[i] != null ? (byte)m_RocketLaunchParams[i] : 0;
            }
        }
		return data;
    }

    public override void Deserialize(JSONNode json, bool load_netid)
    {
        base.Deserialize(json, load_netid);
        JSONClass station = json["Station"].AsObject;
        // The loop length comes from the existing array, so PrepareToWork must have created it
        // first.
        for (int i = 0; i < m_RocketLaunchParams.Length; i++)
        {
            m_RocketLaunchParams[i] = ((byte)station["points"][i].AsInt);
        }
    }

    private void DamageBosses()
    {
        byte defence = 0;
        m_RocketDamaging = true;
        for (int i = 0; i < m_RocketLaunchParams.Length; i++)
        {
            // Each non-zero slot names the team whose rocket hit, and damage goes to that team's
            // enemy base.
            byte team = (byte)m_RocketLaunchParams[i];
            if (team != 0)
            {
                int damage = c_RocketDamage;
                Team_Boss eboss = (m_MyGameManager.m_BuildingManager as BuildingManagerArena).GetEnemyBase((BaseObject.MobTag)team) as Team_Boss;
                // The list keeps each boss once, so a boss hit by two rockets is judged only once
                // below.
                if (!m_LastDamagedBosses.Contains(eboss))
                {
                    m_LastDamagedBosses.Add(eboss);
                }
                eboss.DealDamageWithoutChecks(m_Spell, damage, defence);
                m_MyGameManager.m_ArenaManager.ArenaTowerWasDestroyed(eboss);
            }
            // Every cart is reset and every rocket exploded, whether or not its cart was captured.
            m_Carts[i].ResetObject();
            m_TrainsFinishPoints[i].ExplodeRocket();
        }
        PutObjectOnWaiting(c_WaitingTime);
        // Team3 means "no result"; any other value at the end of this method ends the game.
        BaseObject.MobTag winner = BaseObject.MobTag.Team3;//  to have at least one decent check
        switch (m_LastDamagedBosses.Count)
        {
            case 1:
                if (m_LastDamagedBosses[0].HitPoints <= 0)
                {
                    winner = ArenaManager.GetEnemyTag(m_LastDamagedBosses[0].mobTag);
                }
                else
                {
                    m_LastDamagedBosses[0].PlayHitAnimation();
                }
                break;
            case 2:
                if (m_LastDamagedBosses[0].HitPoints <= 0 && m_LastDamagedBosses[1].HitPoints <= 0)
                {
                    // Both bases destroyed gives no winner.
                    winner = BaseObject.MobTag.None;
                }
                else
                {
                    if (m_LastDamagedBosses[0].HitPoints <= 0)
                    {
                        winner = ArenaManager.GetEnemyTag(m_LastDamagedBosses[0].mobTag);
                    }
                    else
                    {
                        m_LastDamagedBosses[0].PlayHitAnimation();
                    }

                    // If only one base is down, its enemy wins; if neither is down, both play hit
                    // animations and the winner stays Team3.
                    if (m_LastDamagedBosses[1].HitPoints <= 0)
                    {
                        winner = ArenaManager.GetEnemyTag(m_LastDamagedBosses[1].mobTag);
                    }
                    else
                    {
                        m_LastDamagedBosses[1].PlayHitAnimation();
                    }
                }
                break;
            default:
                break;
        }
        if (winner != BaseObject.MobTag.Team3)
        {
            m_MyGameManager.m_ArenaManager.GameOverBecauseBossIsDead(winner);
        }
        m_RocketDamaging = false;
        m_LastDamagedBosses.Clear();
    }

    public void BossWasKilled(BaseObject boss)
    {
        // A boss killed outside the rocket pass ends the game at once, and that boss's enemy wins.
        if (!m_RocketDamaging)
        {
            m_MyGameManager.m_ArenaManager.GameOverBecauseBossIsDead(ArenaManager.GetEnemyTag(boss.mobTag));
        }
    }

    

    public override void UpdateArenaObject(float deltaTime)
    {
        base.UpdateArenaObject(deltaTime);
        if (m_Status == TrainStatus.Arrived)
        {
            m_Time -= deltaTime;
            if (m_Time <= 0)
            {
                DamageBosses();
            }
        }
    }

    public override object[] MessageWasReceived(byte cmdId, UnnyNet.MessageInfo info)
    {
        object[] pars = base.MessageWasReceived(cmdId, info);
        switch ((UnnyMessages)cmdId)
        {
            case UnnyMessages.RocketLaunched:
                // The message must carry exactly one value per cart, or it is logged and ignored.
                if (info.m_DataSize == m_RocketLaunchParams.Length)
                {
                    for (int i = 0; i < m_RocketLaunchParams.Length; i++)
                    {
                        m_RocketLaunchParams[i] = (byte)pars[i];
                    }
                    LaunchRockets();
                }
                else
                {
                    Debug.LogError("Wrong parameters in " + (UnnyMessages)cmdId);
                }
                break;
        }
        return pars;
    }

    public void InitStation(HexGridSphereWithSkirts hexGrid, int key, BuildingManager bManager)
    {
        m_HexKey = key;
		// Clearing paths and carts lets InitStation run again without duplicating them.
		m_TrainsPaths.Clear();
		m_Carts.Clear();
		m_Transform.parent = bManager.m_Transform;
        m_Transform.localPosition = bManager.GetPosition(key);
		byte lay = 0;
		m_Transform.localRotation = bManager.GetRotation(key,ref lay);
		for (int i = 0; i < hexGrid.m_AllPaths.Count; i++)
        {
            List<int> path = hexGrid.m_AllPaths[i].m_Path;
            // Only paths that start at this station get a cart.
            if (path[0] == key)
            {
                m_TrainsPaths.Add(path);
                GameObject prefCart = PrefabManager.GetBuildingPrefab(HexGridFlatModel.SpecialPointType.Train_Cart.GetStringFromEnum());
                Transform cartTrm = prefCart.transform;
                // The cart sits under the building manager's transform, beside the station rather
                // than under it.
                cartTrm.parent = m_Transform.parent;
                Train_Cart cart = prefCart.GetComponent<Train_Cart>();
                m_Carts.Add(cart);
                bManager.m_MyGameManager.m_ArenaManager.AddArenaObject(cart, key);
            }
        }
        m_TrainsFinishPoints = new Train_StationFinish[m_TrainsPaths.Count];
        //create spell for damage
        m_Spell = bManager.m_MyGameManager.m_ZeroPlayer.AddSpellWithDamage(c_RocketDamage);
        bManager.AddFlagToCells(key, BuildingManager.c_CellBuilding);
    }

}
