/*
 * Portal building that queues the player for arenas through the request manager and marks the
 * player's party entry with the pending room type. It also filters the arena table for entries the
 * building level, player level and team size allow, reports the remaining ran-away penalty, and
 * claims a ring of cells around its footprint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorsaLor.Network;

public class BuildingArenaPortal : BuildingBase
{
    public BuildingArenaPortal()
    {
    }
    
    /// <summary>
    /// The "RandomArena" choice is sent as null. The same value reaches the callback, so the queue
    /// entry and room type see null for a random pick.
    /// </summary>
    public void AskForArena(string select)
    {
        if (select != null && select.Equals("RandomArena"))
            select = null;
        
        // Nothing is sent when there is no request manager or it refuses another queue entry.
        if (m_MyGameManager.m_RequestManager != null && m_MyGameManager.m_RequestManager.CanAddToQueue())
            m_MyGameManager.m_RequestManager.AskForArena(select, 
                (BaseRequest request) =>
                {   
                    AskForArenaCallback(select, request);
                }
            );
    }

    public void CancelArena()
    {
        if (m_MyGameManager.m_RequestManager != null && m_MyGameManager.m_RequestManager.CanCancelQueue())
        {
            // The GUI cancel event fires right after the cancel request is sent, without waiting
            // for a reply.
            m_MyGameManager.m_RequestManager.CancelQueue(m_MyGameManager.GetPlayerInfo().CurChar, null);
            GUIEventManager.OnArenaCancel();
        }
    }

    /// <summary>
    /// On success the arena is queued and the party entry is marked as requesting. On failure the
    /// creation failure is reported and the room type is cleared. The GUI request event fires for
    /// every status, including ones handled by neither case.
    /// </summary>
    private void AskForArenaCallback(string sceneName, BaseRequest request)
    {
        switch(request.m_Status)
        {
			case RequestStatus.Success:
				m_MyGameManager.m_RequestManager.PutInQueue(RequestManager.QueueType.Arena, sceneName);
                UpdateRoomType(sceneName, true);
                break;
        
			case RequestStatus.Failed:
                m_MyGameManager.m_RequestManager.CreationFailed();
                UpdateRoomType(sceneName, false);
                break;
        }
        GUIEventManager.OnArenaRequest();
    }

    void UpdateRoomType(string sceneName, bool ok)
    {
        // This only matters for party members. A missing own entry is logged and skipped.
        if (m_MyGameManager.m_LandLord.GetPartyInfo().HasParty(true))
        {
            var me = m_MyGameManager.m_LandLord.GetPartyInfo().GetMe();
            
            if (me == null)
            {
                Debug.LogError("UpdateMyPartyInfo: no my info");
            }
            else
            {
                // A scene name of "Planet_BattleRoyale" gives the battle-royale request type. Any
                // other name, including null for a random arena, gives the plain arena request. A
                // failure always gives NONE.
                Room.RoomType roomType =
                    (ok ? (!string.IsNullOrEmpty(sceneName) && sceneName.Equals("Planet_BattleRoyale")
                            ? Room.RoomType.ARENA_BATTLE_ROYAL_REQUEST
                            : Room.RoomType.ARENA_REQUEST)
                        : Room.RoomType.NONE);
                me.SetRoomType(roomType);
            }
        }
    }

	override protected void ExplodeBuilding()
	{
        BuildingExplosion.ExplodeBuilding(this, 2f, 0f, true);
	}

    public long GetPenaltyTimeLeft()
    {
        // The time since the last run-away is subtracted from the penalty length. A penalty of 600
        // with 200 elapsed leaves 400, and a result of zero or below means the penalty is over.
        return CommonParameters.GetArenaRanAwayPenaltyDuration() - (ServerTime.GetServerTime() - m_MyGameManager.m_LandLord.RanAway);
    }

    public override bool IsPossitionAppropriate(BuildingPosition pos)
    {
        return IsPossitionAppropriateAndPentagonAndAround(pos);
    }

    public override void MarkCells(BuildingPosition pos)
    {
        base.MarkCells(pos);
        // The surrounding cells are marked as building cells too. FreeCells must clear the same
        // ring so that placing and removing the building stay symmetric.
        MarkCellsAround(pos, BuildingManager.c_CellBuilding);
    }

    public override void FreeCells(BuildingPosition pos)
    {
        base.FreeCells(pos);
        FreeCellsAround(pos, BuildingManager.c_CellBuilding);
    }

    public string GetRandomAvailableArena(string charId, string exclude, int count = 0)
    {
        List<string> arenas = GetAvailableArenas(exclude, count);

        // Returns null when no arena passes the filters. Otherwise Random.Range's exclusive upper
        // bound keeps the index within the list.
        if (arenas.Count == 0)
            return null;

        return arenas[UnityEngine.Random.Range(0, arenas.Count)]; 
    }
    public string GetSpecificArenas(string charId, string selected, int count = 0)
    {
        SimpleJSONExt.JSONClass allArenas = ArenasInfo.GetAllArenas();
        // Only the building's working level and the team-size limit are checked here. Unlike
        // GetAvailableArenas, exclude and "levelrequired" are not.
        if (allArenas.ContainsKey(selected))
        {
            SimpleJSONExt.JSONNode arena = allArenas[selected];
            if (GetWorkingLevel() >= arena["l"].AsInt 
                && count <= arena["teamMembers"].AsInt
                )
            {
                return selected;
            }
        }
        return null;
    }
    public List<string> GetAvailableArenas(string exclude = null, int count = 0)
    {
        List<string> arenas = new List<string>();
		SimpleJSONExt.JSONClass allArenas = ArenasInfo.GetAllArenas();
        foreach(var obj in allArenas)
		{
			SimpleJSONExt.JSONNode arena = obj.Value;
            GamePlayer mePlayer = m_MyGameManager.m_MyPlayer;

            // A null exclude matches no key. An arena is kept only when the building level reaches
            // "l", the player level reaches "levelrequired", and count does not exceed
            // "teamMembers".
            if (!string.Equals(exclude, obj.Key)
                && GetWorkingLevel() >= arena["l"].AsInt
                && mePlayer.m_Level >= arena["levelrequired"].AsInt
                && count <= arena["teamMembers"].AsInt
                )
            {
                arenas.Add(obj.Key);
            }
        }
        return arenas;
    }
    
    public override bool IsWalkable()
    {
        return true;
    }
}
