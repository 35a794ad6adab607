/*
 * Runs one arena match: who is connected, the team scores, the arena objects, respawning, kill
 * statistics and the end-of-match result. A full server snapshot goes through SPlrLst, which
 * checks the game mode, rebuilds players, arena objects, teams and world objects in that order,
 * and then notifies map-info listeners. Kills, flag captures, building losses and team
 * eliminations change TeamInfo scores. When a win condition is met, the instance responsible for
 * decisions calls SendWinMessage, which broadcasts the result and applies it locally through
 * SWnnr. SWnnr moves the camera before GameComplete shows the results. PrepareArena must run
 * first: it sets m_MyGameManager and subscribes the handlers that OnDestroy removes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENNOVO;
using SimpleJSONExt;
using UnityEngine;
using DorsaLor.Info;
using DorsaLor.Mobs.Welrora;
using DorsaLor.Mobs.Welrora.Messages;
using Random = UnityEngine.Random;

/// <summary>
/// Unity component. Awake builds the respawn lists and the graph and bot managers, and Start sizes
/// the team array. PrepareArena, UpdateArena and the network entry points drive everything after
/// that.
/// </summary>
public class ArenaManager : MonoBehaviour
{
    protected const int SkinsCountForGatesAndWalls = 1;

    protected const int SkinsCountForMainBase = 1;

    protected const int SkinsCountForTowers = 2;

    protected const int SkinsCountForBosses = 3;

    protected const int SkinsCountForTurtles = 3;

    /// <summary>
    /// Minimum number of same-team players using the Premium skin before GetArenaSkinForMobs
    /// returns Premium for that team's mobs.
    /// </summary>
    protected const int SkinsCountForMobs = 3;

    /// <summary>
    /// Lower bound, in seconds of elapsed arena time, of the window in which the welcome
    /// announcement may play; UpdateArena requires duration to be strictly greater than this.
    /// </summary>
    private const int WelcomePhaseDelay = 1;

    /// <summary>
    /// Upper bound of the welcome window. A client that first updates after 20 elapsed seconds
    /// never hears the announcement, because the check fails and m_WelcomePhaseWasSaid stays false.
    /// </summary>
    private const int WelcomePhaseDelayMax = 20;

    /// <summary>
    /// Once the local player's total arena wins reach this count, a win also starts
    /// WaitForNotifications. A third win is the first to do so.
    /// </summary>
    private const int ArenaVictoriesCountForPushes = 3;

    /// <summary>
    /// Filled from the arena info "delay" field in PrepareArena; it is left unchanged when the
    /// level has no arena info.
    /// </summary>
    public float m_FullDeathTime;

    protected GraphManager m_GraphManager;

    protected BotMessageManager m_BotMessageManager;

    protected List<ArenaObject> m_ArenaObjects = new List<ArenaObject>();

    protected List<TerritoryFlag> m_TerritoryFlags;

    public const string RespawnTag = "RespawnTeam";

    /// <summary>
    /// Rolling counter behind ApplyShortId. It starts at 0, so the first id handed out is 1.
    /// </summary>
    private byte m_ShortId;

    /// <summary>
    /// Copied from the snapshot "obstacles" value in SPlrLst.
    /// </summary>
    public long m_EnvironmentGenerationTime;

    /// <summary>
    /// Server time at which the match begins. It is set from the snapshot "time" field or by
    /// StartArenaTimeCalculation, and every elapsed-time or time-left query is measured against it.
    /// </summary>
    public long m_ArenaStartTime;

    /// <summary>
    /// Set by StartArenaTimeCalculation and cleared by StopArenaTimeCalculation. UpdateArena checks
    /// it only for the planet-attack landing logic.
    /// </summary>
    private bool m_ArenaStarted;

    /// <summary>
    /// Total match length. GetTimeLeft subtracts elapsed time from it. For planet attacks it is
    /// replaced by the request manager's value when timing starts.
    /// </summary>
    public int m_ArenaDuration;

    protected GameManager m_MyGameManager;

    /// <summary>
    /// One entry per team, indexed by team tag minus one (Team1 at 0, Team2 at 1). Start allocates
    /// it with m_TeamsCount entries, and SPlrLst reallocates it when the server reports a different
    /// team count.
    /// </summary>
    public TeamInfo[] m_TeamsInfo;

    /// <summary>
    /// Added to the current server time by StartArenaTimeCalculation, so the match officially
    /// starts this many time units later.
    /// </summary>
    public int m_ArenaStartDelay;

    private const int KillTimeForMultiply = 10;

    /// <summary>
    /// Running count of fully killed players. It is seeded from the snapshot "number" field and
    /// stamped onto each PlayersInfo as a placement in PlayerWasFullyKilled.
    /// </summary>
    private int m_DeathNumber;

    /// <summary>
    /// Incremented by TeamWasEliminated. When only one team is left uneliminated, the winner is
    /// decided.
    /// </summary>
    private int m_EliminatedTeamsCount;

    /// <summary>
    /// Sum of kills across teams. It is recomputed from team totals on each snapshot. While it is
    /// zero, the next kill is announced as first blood.
    /// </summary>
    private int m_TotalKills;

    private List<MapBuff> m_Buffs = new List<MapBuff>();

    public ArenaMode m_ArenaMode;

    /// <summary>
    /// Marked NonSerialized so Unity never stores the runtime list in the scene. Its order changes
    /// with SortPlayersByKills and SortConnected, so indexes are not stable between calls.
    /// </summary>
    [NonSerialized] public List<PlayersInfo> m_ConnectedPlayers = new List<PlayersInfo>();

    /// <summary>
    /// One list of positions per team, indexed by tag minus one. Awake allocates 21 empty lists,
    /// and subclasses fill them through PrepareRespPoints.
    /// </summary>
    public List<Vector3>[] m_RespawnPoints;

    private const float c_ScoreSpeed = 0.2f;

    private const float c_ScrIncSpd = 2f;

    /// <summary>
    /// Set once a result is being shown. UpdateArena, GameComplete and PlanetAttackEnded all return
    /// early while it is true, so end-of-match work runs at most once.
    /// </summary>
    public bool m_GameOver;

    /// <summary>
    /// Ensures the welcome announcement plays at most once per component lifetime.
    /// </summary>
    private bool m_WelcomePhaseWasSaid;

    /// <summary>
    /// Result for the local view, decided in SWnnr before GameComplete reads it.
    /// GameCompleteBattleRoyale downgrades FlawlessVictory to Won.
    /// </summary>
    private ArenaResult m_ArenaResult;

    /// <summary>
    /// Set when the local player is fully killed in battle royale. It prevents a second results
    /// window when the match later completes.
    /// </summary>
    private bool m_LostRoyaleAlready;

    public int m_MaxPlayers = 4;

    public int m_TeamsCount = 2;

    /// <summary>
    /// Score needed to win. It is compared against flag captures, elemental points and, in
    /// free-for-all, a single player's kill count.
    /// </summary>
    public int m_MaxScores = 1;

    /// <summary>
    /// True while the victory camera animation runs. CanDeadWalking then stops dead players from
    /// panning the camera.
    /// </summary>
    private bool m_AnimateCameraToBase;

    /// <summary>
    /// Camera travel speed for the victory pan in units per second. It is also reused as the
    /// post-victory wait divisor (10 / 5 = 2 seconds) and as the score awarded per killed
    /// elemental.
    /// </summary>
    private const float CameraMaximumSpeed = 10f;

    /// <summary>
    /// Cap on the victory pan length in seconds, however far the camera has to travel.
    /// </summary>
    private const float MaximumAnimDuration = 3f;

    /// <summary>
    /// During this many seconds after death, the dead player's camera pan speed ramps up linearly
    /// from zero.
    /// </summary>
    private const float DeadCameraSlowTime = 2f;

    /// <summary>
    /// Full pan speed for a dead player's camera once the ramp-up period has passed.
    /// </summary>
    private const float DeadCameraSpeed = 20f;

    public delegate void EventMapInfoWasLoaded();

    /// <summary>
    /// Per team (index tag minus one), a map from skin tag to the number of players wearing it. It
    /// is built while the first snapshot creates avatars.
    /// </summary>
    protected Dictionary<string, int>[] m_ModelsPerSkin;

    /// <summary>
    /// Multicast delegate invoked at the end of every SPlrLst through OnMapInfoLoaded.
    /// </summary>
    private EventMapInfoWasLoaded m_MapInfoWasLoaded;

    public float m_MobaRotationAngle;

    public Vector2 m_TranslateTest;

    /// <summary>
    /// ServerMessageArena casts incoming message bytes straight to this enum, so the declaration
    /// order fixes the wire values: OnMyWay is 0, Help is 3, Count is 4 and ALERT_InvaderNearby is
    /// 5.
    /// </summary>
    public enum ClientArenaMessageType
    {
        OnMyWay,
        Danger,
        AttackThePoint,
        Help,
        Count,
        ALERT_InvaderNearby
    }

    /// <summary>
    /// Stays true until the first successful player snapshot has counted skins and applied arena
    /// skins. Battle royale turns it off without counting.
    /// </summary>
    private bool m_CalculateModelsCount = true;

    public bool IsTeamDeathMatch()
    {
        return m_ArenaMode == ArenaMode.TeamDeathMatch;
    }

    public bool IsBattleRoyale()
    {
        return m_ArenaMode == ArenaMode.BattleRoyale;
    }

    public List<MapBuff> GetMapBuffs()
    {
        return m_Buffs;
    }

    public List<ArenaObject> GetAllArenaObjects()
    {
        return m_ArenaObjects;
    }

    /// <summary>
    /// Hands out ids from 1 to 255 in turn and wraps back to 1 after 255, so 0 is never returned.
    /// </summary>
    private byte ApplyShortId()
    {
        if (m_ShortId == 255)
        {
            m_ShortId = 1;
        }
        else
        {
            m_ShortId++;
        }

        return m_ShortId;
    }

    /// <summary>
    /// Remaining seconds, for example duration 180, start 1000 and now 1100 gives 80. The value
    /// goes negative once the match overruns, and UpdateArena treats anything below 1 as expired.
    /// </summary>
    public int GetTimeLeft()
    {
        return (int)(m_ArenaDuration - (ServerTime.GetServerTime() - m_ArenaStartTime));
    }

    /// <summary>
    /// Elapsed time since m_ArenaStartTime. Despite the name, it is negative while the arena is
    /// still waiting to start.
    /// </summary>
    public int GetArenaDuration()
    {
        return (int)(ServerTime.GetServerTime() - m_ArenaStartTime);
    }

    /// <summary>
    /// Delays the notification offer by four seconds so it does not appear together with the
    /// results window.
    /// </summary>
    private IEnumerator WaitForNotifications()
    {
        yield return new WaitForSeconds(4f);
        IxvotraNotifications.TryToOfferNotifications();
    }

    /// <summary>
    /// Number of top places counted as winners: 2 when exactly six players are connected, otherwise
    /// 3.
    /// </summary>
    public int GetWinnersCount()
    {
        int count = m_ConnectedPlayers.Count;
        if (count == 6)
        {
            return 2;
        }

        return 3;
    }

    /// <summary>
    /// The coroutine runs on the game manager rather than on this component, so it keeps going even
    /// if this component is disabled.
    /// </summary>
    public void MapWasFullyInitialized()
    {
        m_MyGameManager.StartCoroutine(WaitForHexesToInit(manager: m_MyGameManager));
    }

    /// <summary>
    /// Uses the same count as the winners, so the bottom group is as large as the top group.
    /// </summary>
    private int GetLosersCount()
    {
        return GetWinnersCount();
    }

    /// <summary>
    /// Positions are zero-based; with six players, positions 0 and 1 win.
    /// </summary>
    private bool DidPlayerAtPositionWin(int pos)
    {
        return pos < GetWinnersCount();
    }

    /// <summary>
    /// With six players and two losers, positions 4 and 5 lose (4 &gt;= 6 - 2).
    /// </summary>
    private bool DidPlayerAtPositionLose(int pos)
    {
        return pos >= m_ConnectedPlayers.Count - GetLosersCount();
    }

    /// <summary>
    /// Gives the arena energy reward without going over the cap. For example, max 10, current 7 and
    /// a reward of 5 give min(5, 3) = 3. A full or over-full bar gives 0 because the needed amount
    /// is clamped at zero.
    /// </summary>
    public static int GiveEnergyForArena(PlayerInfo pinfo)
    {
        if (pinfo == null)
        {
            return 0;
        }

        int editorEnergyMax = pinfo.EditorEnergyMax;
        int editorEnergy = pinfo.EditorEnergy;
        int energyGiveAmount = CommonParameters.GetPlanetEditorInfo().GetShowelForArena();
        int energyNeeded = Mathf.Max(a: editorEnergyMax - editorEnergy, b: 0);
        return Math.Min(val1: energyGiveAmount, val2: energyNeeded);
    }

    /// <summary>
    /// Battle-royale ending. It sets m_GameOver, and if the local player has not already been shown
    /// a loss, it opens the results window with the current result.
    /// </summary>
    private void GameCompleteBattleRoyale(BaseObject.MobTag winner, int duration)
    {
        Debug.LogWarning(message: ">>GameCompleteBattleRoyale " + winner + ": m_GameOver " + m_GameOver);
        if (m_GameOver)
        {
            return;
        }

        m_GameOver = true;
        if (!m_LostRoyaleAlready)
        {
            // Battle royale has no flawless result, so a flawless victory is reported as a plain
            // win.
            if (m_ArenaResult == ArenaResult.FlawlessVictory)
            {
                m_ArenaResult = ArenaResult.Won;
            }

            GUIManager.m_Instance.OpenArenaComplete(results: m_ArenaResult,
                name: m_MyGameManager.GetLevelName(), duration: duration);
            BackgroundMusic.StopMusic(immediately: false);
        }
    }

    public ArenaResult GetArenaResult()
    {
        return m_ArenaResult;
    }

    /// <summary>
    /// Leaving a battle royale that has not finished marks it over here, which stops a later
    /// completion from opening a results window.
    /// </summary>
    public bool DoINeedToLeaveInsteadOfReturn()
    {
        if (IsBattleRoyale() && !m_GameOver)
        {
            m_GameOver = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Team-mode ending. It stops UI bars and buffs, raises the local player's win, draw or loss
    /// events, computes new PVP ratings from team averages, sorts players by team and opens the
    /// results window. Battle royale is routed to its own handler before the m_GameOver guard.
    /// </summary>
    private void GameComplete(BaseObject.MobTag winner, int duration)
    {
        if (IsBattleRoyale())
        {
            GameCompleteBattleRoyale(winner: winner, duration: duration);
            return;
        }

        if (m_GameOver)
        {
            return;
        }

        m_MyGameManager.TurnOffAllBars();
        m_GameOver = true;
        // All buffs are removed from every object so timers and effects do not keep running behind
        // the results screen.
        foreach (var obje in m_MyGameManager.m_AllObjects)
        {
            obje.Value.RemoveAllBuffs();
        }

        var myPl = m_MyGameManager.m_MyPlayer;
        if (myPl != null)
        {
            PlayerInfo pi = myPl.GetPlayerInfo();
            switch (m_ArenaResult)
            {
                case ArenaResult.Draw:
                    EventManager.OnArenaDraw(player: pi);
                    break;
                case ArenaResult.Won:
                case ArenaResult.FlawlessVictory:
                    EventManager.OnArenaWin(player: pi, heroType: myPl.m_HeroType,
                        flawless: m_ArenaResult == ArenaResult.FlawlessVictory);
                    // GetArenaWins is read after OnArenaWin, so it sees whatever that event
                    // handler has recorded.
                    if (pi.PlayerStatistics.GetArenaWins() >= ArenaVictoriesCountForPushes)
                    {
                        StartCoroutine(routine: WaitForNotifications());
                    }

                    break;
                case ArenaResult.Lost:
                    EventManager.OnArenaLose(player: pi, heroType: myPl.m_HeroType);
                    break;
            }
        }

        // Averages the current PVP rating of each team's avatars. Players without an avatar and
        // tags other than Team1 or Team2 are ignored.
        float ratingOfTeam1 = 0;
        float ratingOfTeam2 = 0;
        short countOfTeam1 = 0;
        short countOfTeam2 = 0;
        foreach (var connectedPlayer in m_ConnectedPlayers)
        {
            if (connectedPlayer.avatar == null)
            {
                continue;
            }

            switch (connectedPlayer.avatar.mobTag)
            {
                case BaseObject.MobTag.Team1:
                    {
                        ratingOfTeam1 += connectedPlayer.avatar.m_PVPRating.m_R;
                        ++countOfTeam1;
                        break;
                    }
                case BaseObject.MobTag.Team2:
                    {
                        ratingOfTeam2 += connectedPlayer.avatar.m_PVPRating.m_R;
                        ++countOfTeam2;
                        break;
                    }
            }
        }

        if (countOfTeam1 != 0)
        {
            ratingOfTeam1 /= countOfTeam1;
        }
        else
        {
            // Reached only when Team1 has no rated players. ratingOfTeam1 is still 0 here, so this
            // works out to Team2's average and Team1's opponents are rated against their own
            // level.
            ratingOfTeam1 = (ratingOfTeam2 + ratingOfTeam1) / (countOfTeam1 + countOfTeam2);
        }

        if (countOfTeam2 != 0)
        {
            ratingOfTeam2 /= countOfTeam2;
        }
        else
        {
            // Team1's value has already been averaged above, so an empty Team2 takes Team1's
            // average.
            ratingOfTeam2 = ratingOfTeam1;
        }

        foreach (var connectedPlayer in m_ConnectedPlayers)
        {
            if (connectedPlayer.avatar == null)
            {
                continue;
            }

            // Each player's opponent strength is the other team's average. Any tag other than
            // Team1 is treated as facing Team1.
            float extraRating;
            if (connectedPlayer.avatar.mobTag == BaseObject.MobTag.Team1)
            {
                extraRating = ratingOfTeam2;
            }
            else
            {
                extraRating = ratingOfTeam1;
            }

            // The new rating starts as a copy, so m_PVPRating keeps the pre-match value for
            // display. On a draw (winner None) the copy is left unchanged.
            connectedPlayer.avatar.m_PVPNewRating = new Rating(original: connectedPlayer.avatar.m_PVPRating);
            if (winner != BaseObject.MobTag.None)
            {
                connectedPlayer.avatar.m_PVPNewRating.UpdateRaiting(opponentR: extraRating,
                    won: connectedPlayer.avatar.mobTag == winner);
            }
        }

        // Players are grouped by team before the results window reads the list.
        SortConnected();
        GUIManager.m_Instance.OpenArenaComplete(results: m_ArenaResult,
            name: m_MyGameManager.GetLevelName(), duration: duration);
        BackgroundMusic.StopMusic(immediately: false);
    }

    private void SortConnected()
    {
        m_ConnectedPlayers.Sort(comparison: CompareTeam);
    }

    /// <summary>
    /// Comparison for SortConnected: null entries sort first, and others sort by descending team
    /// tag, so Team2 entries precede Team1.
    /// </summary>
    private static int CompareTeam(PlayersInfo pl1, PlayersInfo pl2)
    {
        if (pl1 == null)
        {
            if (pl2 == null)
            {
                return 0;
            }

            return -1;
        }

        if (pl2 == null)
        {
            return 1;
        }

        int retVal = pl2.m_MobTag.CompareTo(target: pl1.m_MobTag);
        if (retVal == 0)
        {
            return 1;
        }

        return retVal;
    }

    /// <summary>
    /// Builds, per team, a count of non-bot players for each guild id, then returns how many share
    /// the given player's guild in the player's team. A non-bot player counts themself. When the
    /// player has no guild, or the guild is not found, it returns 1.
    /// </summary>
    public int GetGuildMembersCount(PlayersInfo player)
    {
        var dict = new Dictionary<int, Dictionary<string, int>>();
        for (int i = 0; i < m_ConnectedPlayers.Count; ++i)
        {
            var connectedPlayer = m_ConnectedPlayers[index: i];
            int team = (int)connectedPlayer.m_MobTag;
            if (!dict.ContainsKey(key: team))
            {
                dict.Add(key: team, value: new Dictionary<string, int>());
            }

            if (connectedPlayer.m_IsBot)
            {
                continue;
            }

            if (connectedPlayer.m_PlayerInfo.Guild == null)
            {
                continue;
            }

            if (!dict[key: team].ContainsKey(key: connectedPlayer.m_PlayerInfo.Guild.GetGuildId()))
            {
                dict[key: team].Add(key: connectedPlayer.m_PlayerInfo.Guild.GetGuildId(), value: 1);
            }
            else
            {
                ++dict[key: team][key: connectedPlayer.m_PlayerInfo.Guild.GetGuildId()];
            }
        }

        if (dict.ContainsKey(key: (int)player.m_MobTag) && player.m_PlayerInfo.Guild != null &&
            dict[key: (int)player.m_MobTag].ContainsKey(key: player.m_PlayerInfo.Guild.GetGuildId()))
        {
            return dict[key: (int)player.m_MobTag][key: player.m_PlayerInfo.Guild.GetGuildId()];
        }

        return 1;
    }

    /// <summary>
    /// Counts other non-bot players on the same team who share the player's guild or appear in the
    /// player's party. A teammate who matches both is counted once, because the party check runs
    /// only when the guild check fails.
    /// </summary>
    public int GetGuildAndPartyMatesCount(PlayersInfo player)
    {
        int count = 0;
        for (int i = 0; i < m_ConnectedPlayers.Count; ++i)
        {
            var connectedPlayer = m_ConnectedPlayers[index: i];

            if (string.Equals(a: connectedPlayer.m_PlayerInfo.PlayerId, b: player.m_PlayerInfo.PlayerId))
            {
                continue;
            }

            if (connectedPlayer.m_IsBot)
            {
                continue;
            }

            if (connectedPlayer.m_MobTag != player.m_MobTag)
            {
                continue;
            }

            if (connectedPlayer.m_PlayerInfo.Guild != null && player.m_PlayerInfo.Guild != null &&
                string.Equals(a: connectedPlayer.m_PlayerInfo.Guild.GetGuildId(),
                    b: player.m_PlayerInfo.Guild.GetGuildId()))
            {
                ++count;
            }
            else
            {
                // The party list comes from the player being scored, not from the teammate, so
                // this checks whether the teammate is in the player's party.
                var partyInfo = player.m_PlayerInfo.GetPartyInfo();
                if (partyInfo.HasParty())
                {
                    List<PartyMember> members = partyInfo.GetMembers();
                    for (int j = 0; j < members.Count; ++j)
                    {
                        if (string.Equals(a: members[index: j].GetPlayerId(),
                            b: connectedPlayer.m_PlayerInfo.PlayerId))
                        {
                            ++count;
                        }
                    }
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Any nonzero star count counts as a win; zero stars is a loss.
    /// </summary>
    public static bool PlanetWinner(int starCount)
    {
        return starCount != 0;
    }

    /// <summary>
    /// Ends a planet attack once: it disables input and bars, fires win or loss events, tops up
    /// editor energy on a win, updates both planets' ratings, reports stolen magic and analytics,
    /// and opens the attack-complete window.
    /// </summary>
    public void PlanetAttackEnded(int duration, int stolenMagic, float progress, byte starsCount)
    {
        if (m_GameOver)
        {
            return;
        }

        m_GameOver = true;
        Debug.LogWarning(message: "Stolen = " + stolenMagic + " ? " + starsCount);
        var player = m_MyGameManager.m_MyPlayer;
        player.SetInputActive(active: false);
        m_MyGameManager.TurnOffAllBars();
        PlayerInfo pi = player.GetPlayerInfo();
        bool winner = PlanetWinner(starCount: starsCount);
        float moveProgress = progress;
        if (winner)
        {
            // Three stars is reported as the full-completion win.
            EventManager.OnPlanetAttackWin(player: pi, heroType: player.m_HeroType, perc100: starsCount == 3);
            int editorEnergyMax = pi.EditorEnergyMax;
            int editorEnergy = pi.EditorEnergy;
            // Same capped top-up as GiveEnergyForArena but with the invasion reward. The energy is
            // written only when something is actually added.
            int energyGiveAmount = CommonParameters.GetPlanetEditorInfo().GetShowelForInvasion();
            int energyNeeded = Mathf.Max(a: editorEnergyMax - editorEnergy, b: 0);
            int energyGet = Math.Min(val1: energyGiveAmount, val2: energyNeeded);
            if (energyGet != 0)
            {
                pi.EditorEnergy = editorEnergy + energyGet;
            }
        }
        else
        {
            EventManager.OnPlanetAttackLose(player: pi, heroType: player.m_HeroType);
        }

        var anotherPlanet = m_MyGameManager.m_BuildingManager.m_AttackInfo.m_TargetRating;
        var myPlanet = m_MyGameManager.m_BuildingManager.m_AttackInfo.m_MyRating;
        float old = myPlanet.m_R;
        // Rating weight comes from attack progress: a win at 0.8 progress uses 0.8, and a loss at
        // 0.3 progress uses 0.7.
        float onePlus = winner ? moveProgress : 1 - moveProgress;
        myPlanet.UpdateRaiting(opponentR: anotherPlanet.m_R, won: winner, koeff: onePlus);
        // The target planet's update runs after myPlanet has changed, so it reads myPlanet's new
        // rating rather than the pre-attack one.
        anotherPlanet.UpdateRaiting(opponentR: myPlanet.m_R, won: !winner, koeff: onePlus);

        if (stolenMagic != 0)
        {
            EventManager.OnPlanetAttackSteal(player: pi, heroType: player.m_HeroType, type: PriceType.Magic,
                amount: stolenMagic);
        }

        AnalyticsEvents.AttackComplete(hero: player.m_HeroType,
            progress: ElementBase.RoundFloatPercentage(value: moveProgress), stars: starsCount,
            duration: GetArenaDuration(), stolen: stolenMagic);
        // The window shows the rating change as the difference from the value saved before the
        // update, truncated to an int.
        GUIManager.m_Instance.OpenPlanetAttackComplete(raiting: (int)(myPlanet.m_R - old), won: winner,
            stolenMagic: stolenMagic, progress: progress, starsCount: starsCount);
    }

    /// <summary>
    /// Seconds a dead arena player waits before respawning. Subclasses may override it per player.
    /// </summary>
    protected virtual float GetResurrectionTime(PlayersInfo info)
    {
        return 10;
    }

    /// <summary>
    /// Picks uniformly from the player's team list (tag minus one). The integer Random.Range
    /// excludes its upper bound, so every index is valid; an empty list for that team cannot
    /// provide a point.
    /// </summary>
    public virtual Vector3 GetRandomRespawnPoint(BaseObject player)
    {
        var respawnPoints = m_RespawnPoints[(int)player.mobTag - 1];
        return respawnPoints[Random.Range(0, respawnPoints.Count)];
    }

    /// <summary>
    /// Per-frame arena logic, which does nothing after the game is over. In non-battle-royale
    /// arenas and dungeons it respawns players, ticks arena objects and plays the welcome sound. In
    /// planet attacks it handles the end of the countdown.
    /// </summary>
    public virtual void UpdateArena(float deltaTime)
    {
        if (m_GameOver)
        {
            return;
        }

        if (m_MyGameManager != null && m_MyGameManager.IsArenaOrDungeon() && !IsBattleRoyale())
        {
            // Only the deciding instance respawns players, so the move and resurrection happen
            // once and then replicate.
            if (m_MyGameManager.IsResponsibleForDecisions())
            {
                for (int i = 0; i < m_ConnectedPlayers.Count; ++i)
                {
                    if (m_ConnectedPlayers[index: i].avatar != null && m_ConnectedPlayers[index: i].avatar.IsDead())
                    {
                        float time = GetResurrectionTime(info: m_ConnectedPlayers[index: i]);
                        float left = Mathf.Max(a: 0,
                            b: time - BaseNetwork.GetTimePassedSince(time: m_ConnectedPlayers[index: i].m_LastDeathTime));
                        // Waiting time is measured from m_LastDeathTime, which PlayerDied sets.
                        // Once the wait reaches zero, the avatar is moved to a team spawn point
                        // and then revived at full health.
                        if (left <= 0)
                        {
                            m_ConnectedPlayers[index: i]
                                .avatar.ForceMovePlayer(position: GetRandomRespawnPoint(player: m_ConnectedPlayers[index: i]
                                    .avatar));
                            m_ConnectedPlayers[index: i].avatar.RessurectObject(percentage: 100);
                        }
                    }
                }
            }

            for (int i = 0; i < m_ArenaObjects.Count; ++i)
            {
                m_ArenaObjects[index: i].UpdateArenaObject(deltaTime: deltaTime);
            }

            float duration = GetArenaDuration();
            if (!m_WelcomePhaseWasSaid && duration > WelcomePhaseDelay && duration < WelcomePhaseDelayMax)
            {
                m_WelcomePhaseWasSaid = true;
                Announcer.PlayWelcomeSound();
            }
        }

        // When the planet-attack countdown runs out, a client with no player yet lands at the
        // origin, and one with a player starts the attack if input allows it.
        if (m_MyGameManager.IsPlanetAttack() && m_ArenaStarted)
        {
            if (m_MyGameManager.m_MyPlayer == null && m_MyGameManager.m_RequestManager != null &&
                m_MyGameManager.m_RequestManager.CanLandOrCancel() &&
                InputControllerBuildings.m_Instance != null)
            {
                if (GetTimeLeft() < 1)
                {
                    InputControllerBuildings.m_Instance.LandAtPosition(new Vector2());
                }
            }
            else if (GetTimeLeft() < 1 && InputControllerBuildings.m_Instance != null &&
                     InputControllerBuildings.m_Instance.CanStartAttack() &&
                     m_MyGameManager.m_RequestManager.CanLandOrCancel())
            {
                m_MyGameManager.m_RequestManager.AttackPlanetStarted();
            }
        }
    }

    private void ForceVictory(BaseObject.MobTag team)
    {
        SendWinMessage(index: (byte)team);
    }

    /// <summary>
    /// Ends an arena early on scores: the team with more sent scores wins, and equal scores, or
    /// fewer than two teams, give a draw. Nothing happens outside arena mode.
    /// </summary>
    public void ForceEndArena()
    {
        if (m_MyGameManager.IsArena())
        {
            if (m_TeamsInfo.Length >= 2)
            {
                if (m_TeamsInfo[0].m_SentScores == m_TeamsInfo[1].m_SentScores)
                {
                    ForceVictory(team: BaseObject.MobTag.None);
                }
                else if (m_TeamsInfo[0].m_SentScores > m_TeamsInfo[1].m_SentScores)
                {
                    ForceVictory(team: BaseObject.MobTag.Team1);
                }
                else
                {
                    ForceVictory(team: BaseObject.MobTag.Team2);
                }
            }
            else
            {
                ForceVictory(team: BaseObject.MobTag.None);
            }
        }
    }

    /// <summary>
    /// Duration is elapsed server time since start. The team byte and duration are broadcast as
    /// message 9 and applied locally straight away, so the sender does not wait for its own
    /// message.
    /// </summary>
    private void SendWinMessage(byte index)
    {
        int duration = (int)(ServerTime.GetServerTime() - m_ArenaStartTime);
        m_MyGameManager.SendRPCToAllConnection(item: m_MyGameManager, message: 9,
            args: new object[] { index, duration });
        SWnnr(ind: index, duration: duration);
    }

    /// <summary>
    /// Removes the handlers added in PrepareArena. The plague-zone pair is removed only in battle
    /// royale, matching the condition under which it was added.
    /// </summary>
    private void OnDestroy()
    {
        if (m_MyGameManager != null)
        {
            m_MyGameManager.m_EventManager.m_GamePlayerKilledGamePlayer -= AddMurder;
            m_MyGameManager.m_EventManager.m_GamePlayerMadeDamage -= AddDamageForStat;
            m_MyGameManager.m_EventManager.m_GamePlayerMadeHeal -= AddHealForStat;
            if (m_ArenaMode == ArenaMode.BattleRoyale)
            {
                m_MyGameManager.m_EventManager.m_OnAddInfectedPlagueZone -= OnAddInfectedPlagueZone;
                m_MyGameManager.m_EventManager.m_OnAddInProgressPlagueZone -= OnAddInProgressPlagueZone;
            }
        }
    }

    /// <summary>
    /// Zero-based array index of a team: Team1 gives 0 and Team2 gives 1.
    /// </summary>
    public static int GetFriendTagOrder(BaseObject.MobTag tag)
    {
        return (int)tag - 1;
    }

    /// <summary>
    /// Index of the opposing team: Team1 gives 1 and Team2 gives 0.
    /// </summary>
    public static int GetEnemyTagOrder(BaseObject.MobTag tag)
    {
        return 2 - (int)tag;
    }

    /// <summary>
    /// Swaps between the two teams, with Team1 and Team2 as 1 and 2 as the index arithmetic here
    /// expects, so Team1 maps to Team2 and back.
    /// </summary>
    public static BaseObject.MobTag GetEnemyTag(BaseObject.MobTag tag)
    {
        return (BaseObject.MobTag)(3 - (int)tag);
    }

    /// <summary>
    /// A destroyed tower scores one point for the team opposing its owner, both in the float score
    /// and in the sent integer score. Capture-the-flag ignores tower losses.
    /// </summary>
    public void ArenaTowerWasDestroyed(BaseObject basePoint)
    {
        if (m_ArenaMode != ArenaMode.CaptureTheFlag)
        {
            int indexForScore = GetEnemyTagOrder(tag: basePoint.mobTag);
            ++m_TeamsInfo[indexForScore].m_Scores;
            ++m_TeamsInfo[indexForScore].m_SentScores;
        }
    }

    /// <summary>
    /// Losing a base also scores like a tower. Then the deciding instance declares the opposing
    /// team the winner.
    /// </summary>
    public void ArenaBaseWasDestroyed(BaseObject basePoint)
    {
        ArenaTowerWasDestroyed(basePoint: basePoint);
        if (m_MyGameManager.IsResponsibleForDecisions())
        {
            SendWinMessage(index: (byte)GetEnemyTag(tag: basePoint.mobTag));
        }
    }

    public void GameOverBecauseBossIsDead(BaseObject.MobTag winner)
    {
        if (m_MyGameManager.IsResponsibleForDecisions())
        {
            SendWinMessage(index: (byte)winner);
        }
    }

    /// <summary>
    /// Applies a match result received by broadcast or sent locally. None means a draw. In battle
    /// royale, a winning tag equal to the local player's tag is a win and anything else is a loss.
    /// In team modes, a win where the losing team never scored becomes FlawlessVictory. With no
    /// local player, the view is treated as the winner's.
    /// </summary>
    public void SWnnr(byte ind, int duration)
    {
        if (m_MyGameManager == null)
        {
            return;
        }

        var team = (BaseObject.MobTag)ind;
        if (team == BaseObject.MobTag.None)
        {
            m_ArenaResult = ArenaResult.Draw;
        }
        else if (IsBattleRoyale())
        {
            if (m_MyGameManager.m_MyPlayer == null)
            {
                m_ArenaResult = ArenaResult.Won;
            }
            else
            {
                m_ArenaResult =
                    (team == m_MyGameManager.m_MyPlayer.mobTag ? ArenaResult.Won : ArenaResult.Lost);
            }
        }
        else
        {
            if (m_MyGameManager.m_MyPlayer == null)
            {
                // Flawless means the beaten team's sent score is still zero. For example, Team1
                // wins while Team2 has 0, giving FlawlessVictory.
                m_ArenaResult = m_TeamsInfo[GetEnemyTagOrder(tag: team)].m_SentScores == 0
                    ? ArenaResult.FlawlessVictory
                    : ArenaResult.Won;
            }
            else
            {
                m_ArenaResult = (team == m_MyGameManager.m_MyPlayer.mobTag
                    ? m_TeamsInfo[GetEnemyTagOrder(tag: team)].m_SentScores == 0
                        ? ArenaResult.FlawlessVictory
                        : ArenaResult.Won
                    : ArenaResult.Lost);
            }
        }

        // Input is disabled before the animation so the player cannot move during the victory pan.
        DeactivatePlayer(off: true);
        StartCoroutine(routine: AnimateToBaseBeforeShowingVictory(victoryTeam: team, duration: duration));
    }

    /// <summary>
    /// In team modes with a winner, pans the camera to the point of victory, completes the game,
    /// plays the base destruction and waits. Draws and battle royale complete immediately.
    /// </summary>
    private IEnumerator AnimateToBaseBeforeShowingVictory(BaseObject.MobTag victoryTeam, int duration)
    {
        if (victoryTeam != BaseObject.MobTag.None && !IsBattleRoyale())
        {
            Vector3 pos = Vector3.zero;
            BuildingBase baseToAnimate = null;
            if (m_ArenaMode == ArenaMode.CaptureTheFlag)
            {
                var flag = GetArenaFlag(team: victoryTeam);
                FlagTurtle flagTurtle = null;
                // Looks for the turtle carrying the winning team's flag. If none matches, the last
                // FlagTurtle seen is used, and with no turtles the position stays at zero.
                foreach (ArenaObject obj in m_ArenaObjects)
                {
                    if (obj is FlagTurtle)
                    {
                        flagTurtle = obj as FlagTurtle;
                        if (flagTurtle.m_Flag == flag)
                        {
                            break;
                        }
                    }
                }

                if (flagTurtle != null)
                {
                    pos = flagTurtle.m_RoadMoving.GetStartPoint();
                    // The very large delay keeps the turtle from launching while the results are
                    // shown.
                    flagTurtle.PrepareToLaunch(delay: 9999);
                }
            }
            else
            {
                // GetEnemyBase is asked with the winning team, and its result is the base the
                // camera pans to.
                baseToAnimate = (m_MyGameManager.m_BuildingManager as BuildingManagerArena).GetEnemyBase(team: victoryTeam);
                pos = baseToAnimate.GetLocalPosition();
            }

            var myPl = m_MyGameManager.m_MyPlayer;
            if (myPl != null)
            {
                m_AnimateCameraToBase = true;
                Vector3 diff = pos - myPl.GetCameraLookAtPoint();
                float dist = diff.magnitude;
                // Pan time is distance over speed, capped at 3 seconds. For example, 15 units
                // takes 1.5 seconds and 50 units takes 3 seconds.
                float dur = Mathf.Min(a: dist / CameraMaximumSpeed, b: MaximumAnimDuration);
                var cTransf = CameraTracker.m_CameraTrm;
                Vector3 originalCameraPos = cTransf.localPosition;
                float t = 0;

                bool q = true;
                while (q)
                {
                    t += Time.deltaTime;
                    float n = t / dur;
                    if (n >= 1)
                    {
                        n = 1;
                        q = false;
                    }

                    // Ease-in-out curve: sin runs from -1 to 1 as n goes from 0 to 1, so move goes
                    // smoothly from 0 to 1, passing 0.5 at the midpoint.
                    float move = (Mathf.Sin(f: n * Mathf.PI - Mathf.PI / 2) + 1) / 2;
                    cTransf.localPosition = originalCameraPos + diff * move;
                    yield return PrefabManager.Coroutine_WaitForEndOfFrame;
                }
            }

            // Results open only after the camera arrives, and the base destruction effect plays
            // after that.
            GameComplete(winner: victoryTeam, duration: duration);
            yield return PrefabManager.Coroutine_WaitForSeconds;
            var mobaB = baseToAnimate as MOBA_MainBase;
            if (mobaB != null)
            {
                mobaB.PlayVictoryDestruction();
            }

            // Waits 10 / 5 = 2 seconds before allowing dead-walking again.
            yield return new WaitForSeconds(seconds: CameraMaximumSpeed / 5);

            m_AnimateCameraToBase = false;
        }
        else
        {
            GameComplete(winner: victoryTeam, duration: duration);
        }
    }

    /// <summary>
    /// Clears the move vector so the avatar does not keep drifting on its last input, then enables
    /// or disables the input controller.
    /// </summary>
    private void DeactivatePlayer(bool off = true)
    {
        if (m_MyGameManager.m_MyPlayer != null)
        {
            var btn = m_MyGameManager.m_MyPlayer.m_InputController;
            if (btn != null)
            {
                m_MyGameManager.m_MyPlayer.m_MoveVector = Vector3.zero;
                if (off)
                {
                    btn.enabled = false;
                }
                else
                {
                    btn.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Applies a territory-control update for a zero-based team index. The GUI gets color 0 for the
    /// local team and 1 otherwise, and only when a local player exists.
    /// </summary>
    public void ServerUpdateTerrotoryControlInfo(byte ind, byte flags, ushort scr)
    {
        m_TeamsInfo[ind].m_TerritoryFlags = flags;
        m_TeamsInfo[ind].m_Scores = scr;
        if (m_MyGameManager.m_MyPlayer != null)
        {
            var isMyTeam = m_MyGameManager.m_MyPlayer.mobTag == (BaseObject.MobTag)(ind + 1);
            GUIEventManager.OnArenaScoresAdd(colorNum: isMyTeam ? 0 : 1, scr: scr);
        }
    }

    /// <summary>
    /// Returns the existing entry for this name, or creates one with the given short id and no
    /// avatar.
    /// </summary>
    public PlayersInfo SPlrCon(byte shortId, string name)
    {
        PlayersInfo pi = GetPlayerInfo(charId: name);
        if (pi == null)
        {
            pi = new PlayersInfo()
            {
                avatar = null,
                m_CharId = name,
                m_ShortId = shortId
            };

            AddPlayer(info: pi);
        }

        return pi;
    }

    /// <summary>
    /// Every call assigns a fresh short id, even to an existing entry, and clears its avatar.
    /// AddPlayer then skips the duplicate list insert.
    /// </summary>
    public void AddConnectedPlayerForPlanet(string charId = null)
    {
        PlayersInfo pi = GetPlayerInfo(charId: charId);
        if (pi == null)
        {
            pi = new PlayersInfo()
            {
                m_CharId = charId,
            };
        }
        
        pi.avatar = null;
        pi.m_ShortId = ApplyShortId();

        AddPlayer(info: pi);
    }

    /// <summary>
    /// Inserts only if no entry with the same char id exists. The statistics sort and GUI
    /// notification still run for a duplicate.
    /// </summary>
    public void AddPlayer(PlayersInfo info)
    {
        var old = GetPlayerInfo(charId: info.m_CharId);
        if (old == null)
        {
            m_ConnectedPlayers.Add(item: info);
        }

        if (GameManager.GetGameManager().IsShowStatistics())
        {
            SortPlayersByKills();
            GUIEventManager.OnPlayersInfoAdd(pinfo: info);
        }
    }

    /// <summary>
    /// Kills and destroys the avatar's game object, if any, before removing the player from the
    /// list.
    /// </summary>
    private void ClearPlayersObjects(PlayersInfo info)
    {
        if (info.avatar != null)
        {
            info.avatar.KillObject(UnnyNet.m_ServerTime, false);

            Destroy(obj: info.avatar.gameObject);
        }

        RemovePlayer(info: info);
    }

    private void RemovePlayer(PlayersInfo info)
    {
        Debug.LogError(message: ">RemovePlayer");
        m_ConnectedPlayers.Remove(item: info);
        if (GameManager.GetGameManager().IsShowStatistics())
        {
            GUIEventManager.OnPlayersInfoRemove(pinfo: info);
        }
    }

    /// <summary>
    /// Stops after the first match. ClearPlayersObjects removes the entry from m_ConnectedPlayers,
    /// and continuing the foreach after that change would throw.
    /// </summary>
    public void SPlrDis(byte shortId)
    {
        foreach (var info in m_ConnectedPlayers)
        {
            if (info.m_ShortId == shortId)
            {
                ClearPlayersObjects(info: info);
                break;
            }
        }
    }

    /// <summary>
    /// Uses the same 3 - tag swap as GetEnemyTag to find the opposing team's flag.
    /// </summary>
    public ArenaFlag GetEnemyArenaFlag(BaseObject.MobTag team)
    {
        return GetArenaFlag(team: (BaseObject.MobTag)(3 - (int)team));
    }

    public ArenaFlag GetArenaFlag(BaseObject.MobTag team)
    {
        foreach (ArenaObject obj in m_ArenaObjects)
        {
            if (obj is ArenaFlag)
            {
                var flag = obj as ArenaFlag;
                if (flag.m_FlagTag == team)
                {
                    return flag;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Allocates one empty skin-count map per team. It must run before AddSkinInCalculations, which
    /// indexes these maps.
    /// </summary>
    public void PrepareModelSkinsCalculations()
    {
        m_ModelsPerSkin = new Dictionary<string, int>[m_TeamsCount];
        for (var i = 0; i < m_ModelsPerSkin.Length; i++)
        {
            m_ModelsPerSkin[i] = new Dictionary<string, int>();
        }
    }

    /// <summary>
    /// Counts a non-default skin toward the owner's team. The tag is the segment after the first
    /// underscore, so "X_Premium_Y" counts as Premium. Every counted skin name must contain an
    /// underscore.
    /// </summary>
    public void AddSkinInCalculations(string skin, BaseObject.MobTag mobTag)
    {
        if (!string.IsNullOrEmpty(value: skin) && !string.Equals(a: skin, b: "DefaultSkin") &&
            mobTag <= BaseObject.MobTag.Team2)
        {
            string skinTag = skin.Split('_')[1];
            int teamNumber = (int)mobTag - 1;
            if (m_ModelsPerSkin[teamNumber].ContainsKey(key: skinTag))
            {
                ++m_ModelsPerSkin[teamNumber][key: skinTag];
            }
            else
            {
                m_ModelsPerSkin[teamNumber][key: skinTag] = 1;
            }
        }
    }

    /// <summary>
    /// Returns Premium when at least SkinsCountForMobs players on the team wear it. Otherwise it
    /// returns null and no team skin is applied.
    /// </summary>
    public string GetArenaSkinForMobs(BaseObject.MobTag mobTag)
    {
        int teamNumber = (int)mobTag - 1;
        if (m_ModelsPerSkin[teamNumber].ContainsKey(key: "Premium") &&
            m_ModelsPerSkin[teamNumber][key: "Premium"] >= SkinsCountForMobs)
        {
            return "Premium";
        }

        return null;
    }

    /// <summary>
    /// Spawns a player avatar from snapshot JSON; an id of 0 means no avatar and nothing is
    /// spawned. Position comes as short coordinates, and rotation always starts at zero.
    /// </summary>
    private void CreatePlayer(PlayersInfo info, JSONNode json)
    {
        ushort id = (ushort)json[aKey: "id"].AsInt;
        if (id == 0)
        {
            return;
        }

        Vector3Short serverPosition;
        serverPosition.x = (short)json[aKey: "x"].AsInt;
        serverPosition.y = (short)json[aKey: "y"].AsInt;
        serverPosition.z = (short)json[aKey: "z"].AsInt;
        Vector3Short serverRotation;
        serverRotation = new Vector3Short();
        var jsonClass = json.AsObject;
        ushort net = (ushort)json[aKey: "net_id"].AsInt;
        ushort tag = (ushort)BaseObject.GetMobTag(json: jsonClass);
        ushort hero = (ushort)json[aKey: "hero"].AsInt;
        string skin = json.AsObject.ContainsKey(aKey: "skin") ? json[aKey: "skin"] : null;
        // Skins are counted only during the first snapshot, while m_CalculateModelsCount is still
        // true.
        if (m_CalculateModelsCount)
        {
            AddSkinInCalculations(skin: skin, mobTag: (BaseObject.MobTag)tag);
        }

        var npp = m_MyGameManager.m_NetworkInstantiate.SInstPlayer(pos: serverPosition, net: net,
            charId: info.m_CharId, id: id, team: tag, hero: hero, skin: skin, rotation: serverRotation);
        if (npp == null)
        {
            return;
        }

        var gp = npp.GetComponent<GamePlayer>();
        if (gp != null)
        {
            int state = BaseObject.GetState(json: jsonClass);
            gp.HitPoints = gp.GetHitpoints(json: jsonClass);
            gp.SetObjectState(state: state);
            gp.DeserializeItems(json: json);
            // An avatar the server reports as dead, or with no hit points, is killed using the
            // player's recorded death time, so respawn timing matches the server.
            if (gp.HitPoints <= 0 || gp.IsDead())
            {
                gp.KillObject(info.m_LastDeathTime, false);
            }
        }
    }

    public TerritoryFlag GetTerritoryFlag(int index)
    {
        foreach (var flag in m_TerritoryFlags)
        {
            if (flag.m_Index == index)
            {
                return flag;
            }
        }

        return null;
    }

    public void AddMapInfoListener(EventMapInfoWasLoaded callback)
    {
        m_MapInfoWasLoaded += callback;
    }

    public void RemoveMapInfoListener(EventMapInfoWasLoaded callback)
    {
        m_MapInfoWasLoaded -= callback;
    }

    private void OnMapInfoLoaded()
    {
        if (m_MapInfoWasLoaded != null)
        {
            m_MapInfoWasLoaded();
        }
    }

    /// <summary>
    /// Creates or refreshes a player from snapshot JSON. A new player is deserialized, added and
    /// given an avatar if "avatar" is present. An existing player keeps local data on the own
    /// planet. Its avatar is created if it is missing, or only rebound to the server's net id if it
    /// already exists.
    /// </summary>
    private void InitPlayer(JSONClass obj)
    {
        string charId = obj[aKey: "id"];

        var p_info = GetPlayerInfo(charId: charId);
        if (p_info == null)
        {
            p_info = new PlayersInfo
            {
                avatar = null,
            };
            p_info.Deserialize(param: obj);
            AddPlayer(info: p_info);

            if (obj.ContainsKey(aKey: "avatar"))
            {
                CreatePlayer(info: p_info, json: obj[aKey: "avatar"]);
            }
        }
        else
        {
            if (!m_MyGameManager.IsOnMyPlanet())
            {
                p_info.Deserialize(param: obj);
            }

            if (p_info.avatar == null)
            {
                CreatePlayer(info: p_info, json: obj[aKey: "avatar"]);
            }
            else
            {
                ushort netId = (ushort)obj[aKey: "avatar"][aKey: "net_id"].AsInt;

                UnnyNet.AssignNetViewId(netView: p_info.avatar, owner: UnnyNet.m_ServerPlayer,
                    netId: netId);
            }
        }
    }

    protected virtual void ApplySkinsOnTheArena()
    {
    }

    /// <summary>
    /// Rejects a snapshot whose mode differs from the current game type and asks the network to
    /// reconnect. The one accepted mismatch is ArenaInProgress while on the own planet.
    /// </summary>
    private bool CheckGameType(JSONClass json)
    {
        var gm = EnumHelper.ParseEnum<GameManager.GameType>(value: json[aKey: "mode"]);
        if (gm != m_MyGameManager.m_GameType)
        {
            if (!m_MyGameManager.IsOnMyPlanet() || gm != GameManager.GameType.ArenaInProgress)
            {
                Debug.LogError(message: "Mode was changed - > Reconnect");
                BaseNetwork.m_Instance.ClientWasAskedToReconnect();
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Syncs the player list with the snapshot. Players absent from it are removed, and the rest
    /// are initialized.
    /// </summary>
    private void SPlrLst_PreparePlayers(JSONClass json)
    {
        // Battle royale never counts skins; other modes reset the counts before avatars are
        // created.
        if (m_CalculateModelsCount)
        {
            if (IsBattleRoyale())
            {
                m_CalculateModelsCount = false;
            }
            else
            {
                PrepareModelSkinsCalculations();
            }
        }

        m_DeathNumber = json[aKey: "number"].AsInt;
        var ja = json[aKey: "players"] as JSONArray;
        if (ja != null)
        {
            // Iterates backward so RemovePlayer does not shift entries that have not been checked
            // yet.
            for (int i = m_ConnectedPlayers.Count - 1; i >= 0; i--)
            {
                bool found = false;
                for (int j = 0; j < ja.Count; j++)
                {
                    if (string.Equals(a: m_ConnectedPlayers[index: i].m_CharId, b: ja[index: j][aKey: "id"]))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    RemovePlayer(info: m_ConnectedPlayers[index: i]);
                }
            }
            
            // Snapshot players matching the game manager's known player and current character are
            // initialized last, after all other players.
            var jsons = new List<JSONClass>();
            for (int i = 0; i < ja.Count; i++)
            {
                var player = ja[index: i].AsObject;
                string charId = player[aKey: "id"];
                string playerId = GameManager.GetPlayerId(charId: charId);
                var pi = m_MyGameManager.GetPlayerInfo(playerId: playerId);
                if (pi == null)
                {
                    InitPlayer(obj: player);
                }
                else if (string.Equals(a: pi.PlayerId, b: playerId) && string.Equals(a: pi.CurChar, b: charId))
                {
                    jsons.Add(item: player);
                }
                else
                {
                    InitPlayer(obj: player);
                }
            }

            jsons.ForEach(action: InitPlayer);
        }

        // Skins are applied once, after the first full player pass has counted them.
        if (m_CalculateModelsCount)
        {
            m_CalculateModelsCount = false;
            ApplySkinsOnTheArena();
        }
    }

    /// <summary>
    /// Arena objects are matched to JSON entries by list position, so the server order must match
    /// the order fixed by SortArenaObjects. Extra entries on either side are ignored.
    /// </summary>
    private void SPlrLst_PrepareArenaObjects(JSONArray jObj)
    {
        if (jObj != null && m_ArenaObjects != null)
        {
            for (int i = 0; i < jObj.Count && i < m_ArenaObjects.Count; ++i)
            {
                var arenaObject = m_ArenaObjects[index: i];
                if (arenaObject != null)
                {
                    arenaObject.Deserialize(json: jObj[index: i], load_netid: true);
                }
            }
        }
    }

    /// <summary>
    /// Reconciles world objects with the snapshot. Known ids are reused, unknown ones are
    /// instantiated as mobs, buildings or spell objects, and then each one is deserialized. Off the
    /// own planet, non-player objects missing from the snapshot are killed and destroyed.
    /// </summary>
    private void SPlrLst_PrepareAllObjects(JSONClass json)
    {
        Dictionary<ushort, BaseObject> dict = null;

        if (!m_MyGameManager.IsOnMyPlanet())
        {
            // Starts as every non-player object; each id found in the snapshot is struck off, so
            // what remains is stale.
            dict = new Dictionary<ushort, BaseObject>();
            foreach (var baseObject in m_MyGameManager.m_AllObjects)
            {
                if (!(baseObject.Value is GamePlayer))
                { 
                    dict.Add(key: baseObject.Key, value: baseObject.Value);
                }
            }
        }

        var ja = json[aKey: "objects"] as JSONArray;
        if (ja != null)
        {
            for (int i = 0; i < ja.Count; ++i)
            {
                BaseObject obj = null;
                var jb = ja[index: i].AsObject;
                if (obj == null)
                {
                    ushort net = (ushort)jb[aKey: "id"].AsInt;
                    if (m_MyGameManager.m_AllObjects.ContainsKey(key: net))
                    {
                        obj = m_MyGameManager.m_AllObjects[key: net];
                        if (!m_MyGameManager.IsOnMyPlanet())
                        {
                            dict.Remove(key: net);
                        }
                    }
                    else
                    {
                        // A building entry without "p" is skipped without logging, while any other
                        // failed creation is logged and skipped.
                        bool approved = true;
                        ushort id = (ushort)jb[aKey: "net_id"].AsInt;
                        string skin = jb.AsObject.ContainsKey(aKey: "skin") ? jb[aKey: "skin"] : null;
                        if (jb.ContainsKey(aKey: "type"))
                        {
                            var type = EnumHelper.ParseEnum<MobType>(value: jb[aKey: "type"]);
                            obj = m_MyGameManager.m_NetworkInstantiate.InstantiateMobEverywhere(position: Vector3.zero,
                                tag: (BaseObject.MobTag)jb[aKey: "tag"].AsInt, type: type,
                                level: BaseObject.GetLevelFromJson(json: jb),
                                net: id,
                                id: net, skin: skin, rotation: Vector3.zero);
                        }
                        else if (jb.ContainsKey(aKey: "b_type"))
                        {
                            var type = EnumHelper.ParseEnum<BuildingType>(value: jb[aKey: "b_type"]);
                            if (jb.ContainsKey(aKey: "p"))
                            {
                                obj = m_MyGameManager.m_BuildingManager.ConstructBuildingForArena(id: id, type: type,
                                    json: jb);
                            }
                            else
                            {
                                approved = false;
                            }
                        }
                        else
                        {
                            obj = m_MyGameManager.m_NetworkInstantiate.InstantiateSpellObjectFromServer(pos: new Vector3Short(json: jb), net: id,
                                id: net, parent: (ushort)jb[aKey: "spl_obj"][aKey: "parent"].AsInt,
                                spId: (byte)jb[aKey: "spl_obj"][aKey: "spell_id"].AsInt);
                        }

                        if (obj == null && approved)
                        {
                            Debug.LogError(message: "Couldn't create mob " + jb);
                            continue;
                        }
                    }
                }

                if (obj != null)
                {
                    obj.Deserialize(json: jb);
                }
            }
        }

        if (!m_MyGameManager.IsOnMyPlanet())
        {
            // Objects that are already dead are left as they are; only living stale objects are
            // killed and destroyed.
            foreach (var objectToDestroy in dict)
            {
                if (!objectToDestroy.Value.IsDead())
                {
                    objectToDestroy.Value.KillObject(0, false);
                    objectToDestroy.Value.DestroyObject();
                }
            }
        }
    }

    /// <summary>
    /// Restores buffs and active spells on each listed player's avatar. It runs after players and
    /// objects are rebuilt, so the avatars and spell targets exist by then.
    /// </summary>
    private void SPlrLst_DeserializeSpells(JSONArray jArr)
    {
        if (jArr != null)
        {
            for (int i = 0; i < jArr.Count; ++i)
            {
                var obj = (JSONClass)jArr[index: i];
                string charId = obj[aKey: "id"];

                var p_info = GetPlayerInfo(charId: charId);
                var av = obj[aKey: "avatar"];
                var pl = p_info.avatar;
                var b_arr = av[aKey: "buffs"] as JSONArray;
                if (b_arr != null)
                {
                    pl.DeserializeAllBuffs(param: b_arr);
                }

                var spl_arr = av[aKey: "activespells"] as JSONArray;
                if (spl_arr != null)
                {
                    pl.DeserializeSpells(param: spl_arr);
                }
            }
        }
    }

    /// <summary>
    /// Full state snapshot handler. It is skipped when the mode mismatches or prefabs are still
    /// loading. It then syncs server time, players, arena objects, teams, world objects, items,
    /// triggers, timing, mob visibility and spells, and notifies listeners last.
    /// </summary>
    public virtual void SPlrLst(JSONClass json)
    {
        if (!CheckGameType(json: json) || PrefabsBuffer.IsLoadingNow())
        {
            return;
        }

        UnnyNet.m_UnnyInstance.SetServerTime(json[aKey: "t"].AsInt);

        if (m_MyGameManager.m_BuildingManager.m_AttackInfo != null)
        {
            m_MyGameManager.m_BuildingManager.m_AttackInfo.Reset();
        }
        
        SPlrLst_PreparePlayers(json: json);

        SPlrLst_PrepareArenaObjects(jObj: json[aKey: "a_obj"] as JSONArray);

        // The team count comes from the server. A changed count reallocates m_TeamsInfo, so all
        // local team state is replaced by the deserialized values.
        var ja = json[aKey: "teams"] as JSONArray;
        int count = ja.Count;
        if (m_TeamsCount != count)
        {
            m_TeamsCount = count;
            m_TeamsInfo = new TeamInfo[m_TeamsCount];
        }

        // Total kills are rebuilt from the per-team totals so first-blood detection matches the
        // server.
        m_TotalKills = 0;
        for (int i = 0; i < ja.Count; ++i)
        {
            m_TeamsInfo[i].Deserialize(json: ja[index: i].AsObject);
            m_TotalKills += m_TeamsInfo[i].m_TotalKills;
        }

        SPlrLst_PrepareAllObjects(json: json);

        if (json.ContainsKey(aKey: "items"))
        {
            m_MyGameManager.DeserializeItems(j: json[aKey: "items"].AsObject);
        }

        if (json.ContainsKey(aKey: "a_trs") && json.ContainsKey(aKey: "b_trs"))
        {
            m_MyGameManager.ClearOldTriggers(can_trs: json[aKey: "a_trs"].AsArray,
                cant_trs: json[aKey: "b_trs"].AsArray);
        }

        m_ArenaStartTime = json[aKey: "time"].AsLong;
        m_EnvironmentGenerationTime = json[aKey: "obstacles"].AsLong;

        // For a playing local player, each enemy mob's visibility is set to what its team may see.
        if (!m_MyGameManager.IsOnMyPlanet() && m_MyGameManager.m_MyPlayer != null &&
            m_MyGameManager.m_Spectator == null)
        {
            var tag = m_MyGameManager.m_MyPlayer.mobTag;
            foreach (KeyValuePair<ushort, GameMobBase> mob in m_MyGameManager.m_AllMobs)
            {
                if (m_MyGameManager.IsMyEnemy(target: mob.Value, owner: m_MyGameManager.m_MyPlayer))
                {
                    mob.Value.SetMobVisible(visible: mob.Value.IsVisibleForTeam(team: tag));
                }
            }
        }

        SPlrLst_DeserializeSpells(jArr: json[aKey: "players"] as JSONArray);
        m_MyGameManager.m_ZeroPlayer.DeserializeSpells(jArr: json[aKey: "z"].AsArray);

        m_MyGameManager.DeserializeAdditionalInfo(json: json);

        OnMapInfoLoaded();

        GUIEventManager.OnArenaInfoLoad();
    }

    /// <summary>
    /// Returns 0 when the player is not found, which is the same as being first in the list.
    /// </summary>
    public int GetMyPlayerNumberInList(BaseObject player)
    {
        for (int i = 0; i < m_ConnectedPlayers.Count; ++i)
        {
            if (m_ConnectedPlayers[index: i].avatar == player)
            {
                return i;
            }
        }

        return 0;
    }

    public PlayersInfo GetPlayerInfo(BaseObject player)
    {
        foreach (var pi in m_ConnectedPlayers)
        {
            if (pi.avatar == player)
            {
                return pi;
            }
        }

        return null;
    }

    public PlayersInfo GetPlayerInfo(byte shortId)
    {
        foreach (var pi in m_ConnectedPlayers)
        {
            if (pi.m_ShortId == shortId)
            {
                return pi;
            }
        }

        return null;
    }

    public PlayersInfo GetPlayerInfo(string charId)
    {
        foreach (var pi in m_ConnectedPlayers)
        {
            if (pi.m_CharId == charId)
            {
                return pi;
            }
        }

        return null;
    }

    /// <summary>
    /// True while fewer than m_MaxPlayers are connected.
    /// </summary>
    public bool CanConnect()
    {
        return m_MaxPlayers > m_ConnectedPlayers.Count;
    }

    public bool IsArenaStillWaiting()
    {
        return ServerTime.GetServerTime() < m_ArenaStartTime;
    }

    /// <summary>
    /// Positive while waiting, negative after the start.
    /// </summary>
    public float GetTimeToStartArena()
    {
        return m_ArenaStartTime - ServerTime.GetServerTime();
    }

    /// <summary>
    /// Starts the countdown: the start time is set to now plus m_ArenaStartDelay, the game-over
    /// flag is cleared and every arena object is notified. Planet attacks take their duration from
    /// the request manager.
    /// </summary>
    public virtual void StartArenaTimeCalculation()
    {
        m_ArenaStartTime = ServerTime.GetServerTime() + m_ArenaStartDelay;
        m_ArenaStarted = true;
        if (m_MyGameManager.IsPlanetAttack())
        {
            m_ArenaDuration = m_MyGameManager.m_RequestManager.GetDurationOfPlanetAttackMode();
        }

        m_GameOver = false;
        for (int i = 0; i < m_ArenaObjects.Count; ++i)
        {
            m_ArenaObjects[index: i].ArenaStarted();
        }
    }

    public bool IsArenaStarted()
    {
        return m_ArenaStarted;
    }

    public void StopArenaTimeCalculation()
    {
        m_ArenaStarted = false;
    }

    /// <summary>
    /// Collects every resurrection angel under this object and gives each one the game manager. The
    /// result is returned through the ref array.
    /// </summary>
    public virtual void PrepareRessurectionAngels(ref RessurectionAngel[] ressurectionAngels, GameManager manager)
    {
        ressurectionAngels = GetComponentsInChildren<RessurectionAngel>();
        foreach (var angels in ressurectionAngels)
        {
            angels.InitWithGameManager(gm: manager);
        }
    }

    protected virtual void PrepareRespPoints()
    {
    }

    /// <summary>
    /// Polls each frame until this instance becomes the server, then starts the arena timer.
    /// </summary>
    private IEnumerator WaitForServerToStart()
    {
        while (!GameManager.IsServer())
        {
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }

        StartArenaTimeCalculation();
    }

    public void PrepareArenaForNetwork()
    {
        EnableCollidersRequiredByAchievements();
    }

    /// <summary>
    /// Turns on colliders of territory flags so their triggers can fire.
    /// </summary>
    private void EnableCollidersRequiredByAchievements()
    {
        if (m_ArenaObjects != null)
        {
            foreach (var arenaObject in m_ArenaObjects)
            {
                if (arenaObject.GetComponent<TerritoryFlag>() != null)
                {
                    var col = arenaObject.GetComponent<Collider>();
                    if (col != null)
                    {
                        col.enabled = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Registers the object both here and with the building manager's per-cell lookup under the
    /// given key.
    /// </summary>
    public void AddArenaObject(ArenaObject obj, int key)
    {
        m_ArenaObjects.Add(item: obj);
        m_MyGameManager.m_BuildingManager.AddArenaObjectForTrace(item: obj, key: key);
    }

    /// <summary>
    /// Does not reorder the list; it stamps each object with its current list position, which
    /// GetArenaObjectByIndex and snapshot matching rely on.
    /// </summary>
    public void SortArenaObjects()
    {
        for (int i = 0; i < m_ArenaObjects.Count; i++)
        {
            m_ArenaObjects[index: i].m_MyArenaIndex = i;
        }
    }

    public ArenaObject GetArenaObjectByIndex(int index)
    {
        foreach (ArenaObject obj in m_ArenaObjects)
        {
            if (obj.m_MyArenaIndex == index)
            {
                return obj;
            }
        }

        return null;
    }

    /// <summary>
    /// One-time setup: it stores the game manager, subscribes the stat handlers, reads mode and
    /// death delay from arena info, indexes arena objects, collects map buffs and territory flags,
    /// and enables the component.
    /// </summary>
    public virtual void PrepareArena(GameManager manager)
    {
        m_MyGameManager = manager;
        m_MyGameManager.m_EventManager.m_GamePlayerKilledGamePlayer += AddMurder;
        m_MyGameManager.m_EventManager.m_GamePlayerMadeDamage += AddDamageForStat;
        m_MyGameManager.m_EventManager.m_GamePlayerMadeHeal += AddHealForStat;
        var arenaInfo = ArenasInfo.GetArenaInfo(arenaName: manager.GetLevelName()) as JSONClass;
        if (arenaInfo != null)
        {
            if (arenaInfo.ContainsKey(aKey: "arena_mode"))
            {
                // A None or missing mode leaves the value set in the inspector.
                ArenaMode mode = EnumHelper.ParseEnum<ArenaMode>(value: arenaInfo[aKey: "arena_mode"]);
                if (mode != ArenaMode.None)
                {
                    m_ArenaMode = mode;
                }
            }

            m_FullDeathTime = arenaInfo[aKey: "delay"].AsFloat;
        }

        if (m_ArenaMode == ArenaMode.BattleRoyale)
        {
            m_MyGameManager.m_EventManager.m_OnAddInfectedPlagueZone += OnAddInfectedPlagueZone;
            m_MyGameManager.m_EventManager.m_OnAddInProgressPlagueZone += OnAddInProgressPlagueZone;
        }
        
        if (m_ArenaObjects != null)
        {
            SortArenaObjects();
            for (int i = 0; i < m_ArenaObjects.Count; i++)
            {
                var ao = m_ArenaObjects[index: i];
                ao.m_MyGameManager = m_MyGameManager;
                ao.PrepareToWork();
                if (ao is MapBuff)
                {
                    m_Buffs.Add(item: ao as MapBuff);
                }
            }

            m_TerritoryFlags = new List<TerritoryFlag>();
            for (int i = 0; i < m_ArenaObjects.Count; i++)
            {
                if (m_ArenaObjects[index: i] is TerritoryFlag)
                {
                    m_TerritoryFlags.Add(item: m_ArenaObjects[index: i] as TerritoryFlag);
                }
            }

            // Territory flags are ordered by descending z and numbered from 0, so every client
            // gets the same indexes for the same layout.
            m_TerritoryFlags.Sort(comparison: CompareArenaObjects);
            byte ind = 0;
            foreach (var flag in m_TerritoryFlags)
            {
                flag.m_Index = ind;
                ind++;
            }
        }

        PrepareArenaForNetwork();

        enabled = true;
    }

    private void OnAddInProgressPlagueZone(HexGridSphereWithSkirts.PointInfoSkirt pointInfoSkirt)
    {
        if (m_GraphManager != null)
        {
            m_GraphManager.OnAddInProgressPlagueZone(pointInfoSkirt: pointInfoSkirt);
        }
    }

    private void OnAddInfectedPlagueZone(HexGridSphereWithSkirts.PointInfoSkirt pointInfoSkirt)
    {
        if (m_GraphManager != null)
        {
            m_GraphManager.OnAddInfectedPlagueZone(pointInfoSkirt: pointInfoSkirt);
        }
    }

    /// <summary>
    /// Polls until the hex grid exists and is initialized, then builds the pathfinding graph with
    /// radii scaled by the planet radius.
    /// </summary>
    private IEnumerator WaitForHexesToInit(GameManager manager)
    {
        while (manager.m_BuildingManager.m_HexGrid == null ||
               !manager.m_BuildingManager.m_HexGrid.IsInitialized())
        {
            yield return PrefabManager.Coroutine_WaitForSeconds;
        }

        var flatModel = manager.m_BuildingManager.m_HexGrid;
        Dictionary<int, HexGridSphere.PointInfo> hexes = manager.m_BuildingManager.m_HexGrid.GetAllHexes();
        InitGraphPoints(hexes: hexes,
            R: flatModel.m_Sphere_R * manager.m_BuildingManager.m_HexGrid.m_PlanetRadius,
            r: flatModel.m_Sphere_r * manager.m_BuildingManager.m_HexGrid.m_PlanetRadius);

        InitMessageManager();
    }

    /// <summary>
    /// Waits frame by frame for the avatar to exist before registering it with the bot message
    /// manager.
    /// </summary>
    private IEnumerator WaitPlayerInit(PlayersInfo player)
    {
        while (player.avatar == null)
        {
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }

        m_BotMessageManager.AddPlayer(player: player.avatar);
    }

    private void InitMessageManager()
    {
    }

    /// <summary>
    /// Builds a pathfinding node per hex and links the nodes. A cell is walkable unless it is a
    /// mountain or holds a train station start. It is fully walkable only if it is also free of
    /// environment objects and unwalkable buildings.
    /// </summary>
    private void InitGraphPoints(Dictionary<int, HexGridSphere.PointInfo> hexes, float R, float r)
    {
        var pathfindingDict = new Dictionary<int, IGraphPoint>();
        var objects = m_MyGameManager.m_BuildingManager.m_AllObjectsByKeys;
        foreach (var key in hexes)
        {
            var basePoint = (HexGridSphereWithSkirts.PointInfoSkirt)key.Value;
            Vector3 pos = m_MyGameManager.m_BuildingManager.GetPosition(point: basePoint);
            bool walkable = !m_MyGameManager.m_BuildingManager.IsCellMountainOrFakeMountain(
                key: basePoint.m_MyKey);
            bool fullyWalkable = true;
            if (objects.ContainsKey(key: key.Key))
            {
                var objectsInCell = objects[key: key.Key];
                if (objectsInCell.m_Building != null)
                {
                    if (!objectsInCell.m_Building.IsWalkable())
                    {
                        fullyWalkable = false;
                    }
                }

                if (objectsInCell.m_Environment != null)
                {
                    fullyWalkable = false;
                }

                if (objectsInCell.m_ArenaObjects != null)
                {
                    for (int i = 0; i < objectsInCell.m_ArenaObjects.Count; i++)
                    {
                        if (objectsInCell.m_ArenaObjects[index: i] is Train_StationStart)
                        {
                            walkable = false;
                            break;
                        }
                    }
                }
            }

            fullyWalkable = fullyWalkable && walkable;
            pathfindingDict.Add(key: basePoint.m_MyKey,
                value: new OriginalHexGraphPoint(id: basePoint.m_MyKey, pos: pos,
                    r: r, R: R,
                    walkable: walkable, fullyWalkable: fullyWalkable));
        }

        foreach (var graphPair in pathfindingDict)
        {
            var originalPoint = (OriginalHexGraphPoint)graphPair.Value;

            var connectedPoints = new List<IGraphPoint>();

            var hexPoint = (HexGridSphereWithSkirts.PointInfoSkirt)hexes[key: originalPoint.GetKey()];
            var connectedHexes = hexPoint.m_ConnectedHex;
            // Null neighbours and mountain neighbours never become links. Two neighbours are
            // linked only when both cells are walkable.
            for (var i = 0; i < connectedHexes.Length; i++)
            {
                if (connectedHexes[i] == null)
                {
                    continue;
                }

                if (m_MyGameManager.m_BuildingManager.IsCellMountainOrFakeMountain(
                    key: connectedHexes[i].m_MyKey))
                {
                    continue;
                }

                var cp = (OriginalHexGraphPoint)pathfindingDict[key: connectedHexes[i].m_MyKey];

                if (originalPoint.IsWalkable() && cp.IsWalkable())
                {
                    connectedPoints.Add(item: cp);
                }
                else if (!originalPoint.IsFullyWalkable() && originalPoint.IsWalkable() &&
                         cp.IsFullyWalkable())
                {
                    connectedPoints.Add(item: cp);
                }
            }

            originalPoint.ReInitRelations(points: connectedPoints);
        }

        // Walls cut the link between two adjacent cells in both directions, even when both cells
        // are walkable.
        foreach (var objectCache in objects)
        {
            var bic = objectCache.Value;
            if (bic.m_Walls == null)
            {
                continue;
            }

            for (var i = 0; i < bic.m_Walls.Count; i++)
            {
                var wallInfo = bic.m_Walls[index: i];
                var p1 = pathfindingDict[key: wallInfo.m_CellKey];
                var p2 = pathfindingDict[key: wallInfo.m_CellKeyForward];

                p1.RemoveReleation(targetPointKey: p2.GetKey());
                p2.RemoveReleation(targetPointKey: p1.GetKey());
            }
        }

        m_GraphManager.AddPoints(pointsDic: pathfindingDict);
    }

    /// <summary>
    /// Orders arena objects by descending z position; equal z or the same object compares as 0.
    /// </summary>
    private int CompareArenaObjects(ArenaObject o1, ArenaObject o2)
    {
        if (o1 == null && o2 == null)
        {
            return 0;
        }

        if (o1 == o2)
        {
            return 0;
        }

        if (o1.m_Transform.position.z > o2.m_Transform.position.z)
        {
            return -1;
        }

        if (o1.m_Transform.position.z < o2.m_Transform.position.z)
        {
            return 1;
        }

        return 0;
    }

    public GraphManager GetGraphManager()
    {
        return m_GraphManager;
    }

    public BotMessageManager GetBotMessageManager()
    {
        return m_BotMessageManager;
    }

    /// <summary>
    /// Runs before PrepareArena, so the respawn lists and managers exist before anything else uses
    /// them.
    /// </summary>
    protected virtual void Awake()
    {
        int constRespCount = 21;
        m_RespawnPoints = new List<Vector3>[constRespCount];
        for (short i = 0; i < constRespCount; i++)
        {
            m_RespawnPoints[(int)i] = new List<Vector3>();
        }

        m_GraphManager = new GraphManager();
        m_BotMessageManager = new BotMessageManager();
    }

    /// <summary>
    /// Sizes team info from the inspector team count and clears the GUI player list.
    /// </summary>
    private void Start()
    {
        m_TeamsInfo = new TeamInfo[m_TeamsCount];
        GUIEventManager.OnClearPLayers();
    }

    /// <summary>
    /// Strips everything up to and including the first "_*_" marker, so "a_*_Name" becomes "Name".
    /// Names without the marker are returned as they are.
    /// </summary>
    public static string CutName(string name)
    {
        if (name.Contains(value: "_*_"))
        {
            return name.Substring(startIndex: name.IndexOf(value: "_*_") + 3);
        }

        return name;
    }

    /// <summary>
    /// Most kills first; ties are broken by descending ordinal char id so the order is
    /// deterministic.
    /// </summary>
    private void SortPlayersByKills()
    {
        m_ConnectedPlayers.Sort(comparison: (a, b) =>
        {
            int result = a.m_KillsCount;
            int num = b.m_KillsCount;
            return result != num
                ? num.CompareTo(value: result)
                : string.Compare(strA: b.m_CharId, strB: a.m_CharId, comparisonType: StringComparison.Ordinal);
        });
    }

    /// <summary>
    /// Records the death for stats and resets the player's killing spree. The stamped time starts
    /// the respawn wait in UpdateArena.
    /// </summary>
    public void PlayerDied(GamePlayer player)
    {
        PlayersInfo info = GetPlayerInfo(player: player);
        if (info != null)
        {
            ++info.m_DeathsCount;
            info.m_KillingSpree = 0;
            info.m_LastDeathTime = UnnyNet.m_ServerTime;
        }
    }

    /// <summary>
    /// Announcement logic for a kill. It runs before AddMurder increments m_TotalKills, so zero
    /// here means this kill is first blood.
    /// </summary>
    private void CheckForAnnounce(GamePlayer killer, GamePlayer victim, List<GamePlayer> supList)
    {
        if (m_TotalKills == 0)
        {
            EventManager.OnPlayerMadeFirstBlood(killer: killer, victim: victim);
        }

        float curTime = UnnyNet.m_LastRealtime;
        PlayersInfo info = GetPlayerInfo(player: killer);
        if (info != null)
        {
            ++info.m_KillsCount;
            ++info.m_KillingSpree;
            if (m_MyGameManager.IsResponsibleForDecisions())
            {
                // On the deciding instance, kills within the streak period extend a streak. A kill
                // inside the period after an earlier one raises the count to 2 and announces it,
                // and a slower kill resets the count to 1.
                if (curTime - info.m_LastKillTime > CommonParameters.GetStreakPeriod())
                {
                    info.m_StreakCount = 1;
                }
                else
                {
                    ++info.m_StreakCount;
                    PlayerMadeAStreak(killer: killer, victim: victim, count: (byte)info.m_StreakCount);
                }

                info.m_LastKillTime = curTime;
            }

            // A spree is announced from the second kill since the killer's last death.
            if (info.m_KillingSpree != 1)
            {
                EventManager.OnPlayerKillingSpree(killer: killer, victim: victim, streak: info.m_KillingSpree);
            }

            // With at least six players, killing the last living member of the victim's team is
            // announced as an ace.
            if (m_ConnectedPlayers.Count >= 6)
            {
                bool victimIsLast = true;
                for (int i = 0; i < m_ConnectedPlayers.Count; ++i)
                {
                    if (m_ConnectedPlayers[index: i].avatar != null &&
                        m_ConnectedPlayers[index: i].avatar != victim &&
                        m_ConnectedPlayers[index: i].avatar.mobTag == victim.mobTag &&
                        !m_ConnectedPlayers[index: i].avatar.IsDead())
                    {
                        victimIsLast = false;
                        break;
                    }
                }

                if (victimIsLast)
                {
                    EventManager.OnPlayerMadeAce(killer: killer, victim: victim);
                }
            }

            if (supList != null)
            {
                for (int i = 0; i < supList.Count; ++i)
                {
                    var pLInfo = GetPlayerInfo(player: supList[index: i]);
                    if (pLInfo != null)
                    {
                        ++pLInfo.m_SupportsCount;
                    }
                }
            }
        }
        else
        {
            Debug.LogError(message: "Player Info wasn't found " + killer);
        }
    }

    /// <summary>
    /// Network-facing overload that resolves mob ids to players; an unknown id is only logged.
    /// </summary>
    public void PlayerMadeAStreak(ushort killer, ushort victim, byte count)
    {
        var killerGP = m_MyGameManager.GetMobById(id: killer) as GamePlayer;
        var victimGP = m_MyGameManager.GetMobById(id: victim) as GamePlayer;
        if (killerGP != null && victimGP != null)
        {
            PlayerMadeAStreak(killer: killerGP, victim: victimGP, count: count);
        }
        else
        {
            Debug.LogError(message: "No such player " + killer + " > " + killerGP + " ?? " + victim + " > " +
                                    victimGP);
        }
    }

    private void PlayerMadeAStreak(GamePlayer killer, GamePlayer victim, byte count)
    {
        m_MyGameManager.m_EventManager.OnPlayerStreakKilledPlayer(killer: killer, victim: victim, streak: count);
    }

    /// <summary>
    /// Marks a team out. When exactly one team remains, input is disabled and the deciding instance
    /// declares it the winner. For example, with three teams, the second elimination sends the
    /// survivor's tag, index + 1.
    /// </summary>
    public void TeamWasEliminated(BaseObject.MobTag team)
    {
        m_TeamsInfo[(int)team - 1].m_Eliminated = true;
        ++m_EliminatedTeamsCount;

        int teamsLeftCount = m_TeamsInfo.Length - m_EliminatedTeamsCount;
        if (teamsLeftCount == 1)
        {
            DeactivatePlayer(off: true);
            if (m_MyGameManager.IsResponsibleForDecisions())
            {
                for (int i = 0; i < m_TeamsInfo.Length; ++i)
                {
                    if (!m_TeamsInfo[i].m_Eliminated)
                    {
                        SendWinMessage(index: (byte)(i + 1));
                        return;
                    }
                }

                SendWinMessage(index: (byte)BaseObject.MobTag.None);
            }
        }
    }

    /// <summary>
    /// Connected players minus those fully killed so far.
    /// </summary>
    public int GetPlayersLeft()
    {
        return m_ConnectedPlayers.Count - m_DeathNumber;
    }

    /// <summary>
    /// Gives the player a placement equal to the running death count. If it is the local player,
    /// the loss window opens once.
    /// </summary>
    public void PlayerWasFullyKilled(GamePlayer player)
    {
        ++m_DeathNumber;
        PlayersInfo info = GetPlayerInfo(player: player);
        if (info != null)
        {
            info.m_DeathNumber = m_DeathNumber;
        }

        if (m_MyGameManager.m_MyPlayer == player && !m_LostRoyaleAlready)
        {
            m_LostRoyaleAlready = true;
            GUIManager.m_Instance.OpenArenaComplete(results: ArenaResult.Lost,
                name: m_MyGameManager.GetLevelName(), duration: GetArenaDuration());
        }
    }

    /// <summary>
    /// Handles a kill: announcements, team and total kill counts, territory-capture kill events and
    /// the GUI. In free-for-all it also handles the score and win check.
    /// </summary>
    public void AddMurder(GamePlayer killer, GamePlayer victim, List<GamePlayer> supList)
    {
        CheckForAnnounce(killer: killer, victim: victim, supList: supList);
        BaseObject.MobTag team = killer.mobTag;
        m_TeamsInfo[(int)team - 1].m_TotalKills++;
        m_TotalKills++;
        if (m_TerritoryFlags != null)
        {
            for (int i = 0; i < m_TerritoryFlags.Count; i++)
            {
                var flag = m_TerritoryFlags[index: i];
                if (flag != null
                    && flag.m_CurrentTeam != victim.mobTag
                    && flag.m_LastPlayersByTeams[(int)victim.mobTag].Contains(item: victim))
                {
                    EventManager.OnPlayerKilledPlayerDuringCapturingTerritory(
                        killer: killer.GetPlayerInfo(),
                        victim: victim.GetPlayerInfo());
                }
            }
        }

        var pi = GetPlayerInfo(player: killer);
        if (pi != null)
        {
            GUIEventManager.OnPlayerKillPlayer(killer: killer, victim: victim);
            if (m_ArenaMode == ArenaMode.FreeForAll)
            {
                // In free-for-all, team slot 0 holds the best individual kill count. Reaching
                // m_MaxScores ends the match with the None tag, which SWnnr shows as a draw.
                if (m_TeamsInfo[0].m_Scores < pi.m_KillsCount)
                {
                    m_TeamsInfo[0].m_Scores = m_TeamsInfo[0].m_SentScores = pi.m_KillsCount;
                }

                if (pi.m_KillsCount >= m_MaxScores)
                {
                    DeactivatePlayer(off: true);
                    if (m_MyGameManager.IsResponsibleForDecisions())
                    {
                        SendWinMessage(index: (byte)BaseObject.MobTag.None);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sorts damage into player, building or other (mob) totals for the statistics screen.
    /// </summary>
    public void AddDamageForStat(GamePlayer player, BaseObject target, int damage)
    {
        PlayersInfo pLInfo = GetPlayerInfo(player: player);
        if (pLInfo != null)
        {
            if (target is GamePlayer)
            {
                pLInfo.m_DamagePlayers += damage;
            }
            else if (target is BuildingBase)
            {
                pLInfo.m_DamageBuildings += damage;
            }
            else
            {
                pLInfo.m_DamageMobs += damage;
            }
        }
    }


    /// <summary>
    /// Same three-way split as the damage statistics, but for healing.
    /// </summary>
    public void AddHealForStat(GamePlayer player, BaseObject target, int heal)
    {
        PlayersInfo pLInfo = GetPlayerInfo(player: player);
        if (pLInfo != null)
        {
            if (target is GamePlayer)
            {
                pLInfo.m_HealPlayers += heal;
            }
            else if (target is BuildingBase)
            {
                pLInfo.m_HealBuildings += heal;
            }
            else
            {
                pLInfo.m_HealMobs += heal;
            }
        }
    }

    /// <summary>
    /// Adds one capture point, rounds it into the sent score and updates the GUI from the local
    /// team's viewpoint. Reaching m_MaxScores ends the match for that team on the deciding
    /// instance.
    /// </summary>
    public virtual void FlagWasCaptured(GamePlayer player)
    {
        BaseObject.MobTag team = player.mobTag;
        m_TeamsInfo[(int)team - 1].m_Scores++;
        m_TeamsInfo[(int)team - 1].m_SentScores =
            (ushort)ElementBase.RoundFloat(value: m_TeamsInfo[(int)team - 1].m_Scores);
        var ind = (byte)((int)team - 1);
        if (m_MyGameManager.m_MyPlayer != null)
        {
            var isMyTeam = m_MyGameManager.m_MyPlayer.mobTag == team;
            GUIEventManager.OnArenaScoresAdd(colorNum: isMyTeam ? 0 : 1, scr: m_TeamsInfo[(int)ind].m_SentScores);
        }

        if (m_TeamsInfo[(int)team - 1].m_Scores >= m_MaxScores)
        {
            DeactivatePlayer(off: true);
            if (m_MyGameManager.IsResponsibleForDecisions())
            {
                SendWinMessage(index: (byte)team);
            }
        }
    }

    public void ElementalWasKilled(BaseObject elemental)
    {
        // The opposing team scores; any tag other than Team1 is treated as Team2's elemental,
        // giving Team1 the points.
        var team = (BaseObject.MobTag)(elemental.mobTag == BaseObject.MobTag.Team1
            ? BaseObject.MobTag.Team2
            : BaseObject.MobTag.Team1);
        // Each elemental is worth CameraMaximumSpeed, that is 10 points. The sent score rounds by
        // adding 0.5 before truncating.
        m_TeamsInfo[(int)team - 1].m_Scores += CameraMaximumSpeed;
        m_TeamsInfo[(int)team - 1].m_SentScores =
            (ushort)(m_TeamsInfo[(int)team - 1].m_Scores + 0.5f);
        var ind = (byte)((int)team - 1);
        // The color here is the team index (0 for Team1) rather than own/other team as in the
        // other score updates.
        GUIEventManager.OnArenaScoresAdd(colorNum: ind, scr: m_TeamsInfo[(int)ind].m_SentScores);
        if (m_TeamsInfo[(int)team - 1].m_Scores >= m_MaxScores)
        {
            DeactivatePlayer(off: true);
            if (m_MyGameManager.IsResponsibleForDecisions())
            {
                SendWinMessage(index: (byte)team);
            }
        }
    }

    /// <summary>
    /// The message byte maps onto ClientArenaMessageType by position, and the position is converted
    /// to floats for the map ping.
    /// </summary>
    public void ServerMessageArena(byte messageId, ushort id, Vector3Short pos)
    {
        GUIEventManager.OnMapPing((ClientArenaMessageType)messageId, pos: pos.GetFloatVector(), id: id);
    }

    public void ServerMessageEmotion(byte emotion, ushort charId)
    {
        var player = m_MyGameManager.GetMobById(id: charId) as GamePlayer;
        if (player != null)
        {
            GUIEventManager.OnPlayerSendEmoji(player: player, emoji: emotion);
        }
    }

    /// <summary>
    /// Emotions and pings both use message 1 and differ only in their argument lists.
    /// </summary>
    public void SendMessage_Emotion(byte emotion)
    {
        m_MyGameManager.SendRPCToServer(message: 1,
            args: new object[] { emotion });
    }

    public void SendMessage_Ping(Vector3Short pos, ClientArenaMessageType clientArenaMessageType)
    {
        m_MyGameManager.SendRPCToServer(message: 1,
            args: new object[]
            {
                (byte)clientArenaMessageType,
                pos
            });
    }

    /// <summary>
    /// Returns false while a living-game player is dead, after letting the move joystick pan the
    /// camera look-at point. Deltas under 0.03 on both axes are ignored. For the first 2 seconds
    /// after death the speed ramps up, so 1 second after death it runs at half of 20. Joystick y
    /// drives x and joystick x drives z.
    /// </summary>
    public bool CanDeadWalking(GamePlayer player)
    {
        if (!m_GameOver && !m_AnimateCameraToBase)
        {
            if (player.IsDead())
            {
                if (player.m_InputController != null && player.m_InputController.m_JoysticMove != null &&
                    player.m_InputController.m_JoysticMove.touchId != -1)
                {
                    Vector3 dpos = Vector3.zero;
                    float deltaZ = player.m_InputController.m_JoysticMove.deltaMove.y;
                    float deltaX = player.m_InputController.m_JoysticMove.deltaMove.x;
                    if (Mathf.Abs(f: deltaZ) >= 0.03f ||
                        Mathf.Abs(f: deltaX) >= 0.03f)
                    {
                        dpos = new Vector3(deltaZ, 0, z: deltaX);
                    }

                    float curTime = UnnyNet.m_LastRealtime;
                    if (curTime - player.m_DeathTime < DeadCameraSlowTime)
                    {
                        player.m_CameraLookAtPoint += dpos * (UnnyNet.m_LastDeltaTime * DeadCameraSpeed *
                                                              (curTime - player.m_DeathTime) /
                                                              DeadCameraSlowTime);
                    }
                    else
                    {
                        player.m_CameraLookAtPoint += dpos * (UnnyNet.m_LastDeltaTime * DeadCameraSpeed);
                    }
                }

                return false;
            }

            // Alive players get the look-at offset reset, so the camera snaps back to them.
            player.m_CameraLookAtPoint = Vector3.zero;
        }

        return true;
    }

    public virtual bool CanControlCamera()
    {
        return true;
    }

    public virtual bool ControlCameraForPlayer(GamePlayer player)
    {
        return false;
    }

    /// <summary>
    /// Finds the avatar by char id; it returns null when the player or their avatar is missing.
    /// </summary>
    public GamePlayer GetPlayer(string charId)
    {
        if (m_ConnectedPlayers == null)
        {
            return null;
        }

        var pli = m_ConnectedPlayers.Find(match: pl => pl.m_CharId.Equals(obj: charId));
        if (pli != null)
        {
            return pli.avatar;
        }

        return null;
    }

    public GamePlayer GetPlayer(HeroType ht)
    {
        if (m_ConnectedPlayers == null)
        {
            return null;
        }

        foreach (var ai in m_ConnectedPlayers)
        {
            if (ai.avatar != null && ai.avatar.m_HeroType == ht)
            {
                return ai.avatar;
            }
        }

        return null;
    }

    /// <summary>
    /// Only MOBA arenas have a barrier.
    /// </summary>
    public bool DoIHaveBarrierInArena()
    {
        switch (m_ArenaMode)
        {
            case ArenaMode.MOBA:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Value type: m_TeamsInfo[i].Field changes the array element in place, but copying an element
    /// to a local and changing that copy leaves the array untouched.
    /// </summary>
    public struct TeamInfo
    {
        /// <summary>
        /// Integer score that is shown and broadcast, kept alongside the float score.
        /// </summary>
        public ushort m_SentScores;

        public float m_Scores;

        public int m_TerritoryFlags;

        public int m_SentFlagsCount;

        public int m_TotalKills;

        public bool m_Eliminated;

        public void Reset()
        {
            m_TotalKills = 0;
            m_SentScores = 0;
            m_Scores = 0;
            m_TerritoryFlags = 0;
            m_SentFlagsCount = 0;
            m_Eliminated = false;
        }

        /// <summary>
        /// Writes only nonzero fields. Deserialize reads a missing key as 0, so the round trip
        /// keeps the values; the sent score and the eliminated flag are not included.
        /// </summary>
        public JSONClass Serialize()
        {
            var json = new JSONClass();
            if (m_Scores > Mathf.Epsilon)
            {
                json[aKey: "scores"].AsFloat = m_Scores;
            }

            if (m_TotalKills != 0)
            {
                json[aKey: "kills"].AsInt = m_TotalKills;
            }

            if (m_SentFlagsCount != 0)
            {
                json[aKey: "flags"].AsInt = m_SentFlagsCount;
            }

            return json;
        }

        public void Deserialize(JSONClass json)
        {
            m_Scores = json.ContainsKey(aKey: "scores") ? json[aKey: "scores"].AsFloat : 0;
            m_TotalKills = json.ContainsKey(aKey: "kills") ? json[aKey: "kills"].AsInt : 0;
            // Flags set both the current and the sent flag count, so the two stay equal after a
            // snapshot.
            m_TerritoryFlags = m_SentFlagsCount = json.ContainsKey(aKey: "flags") ? json[aKey: "flags"].AsInt : 0;
        }
    }

    private class RespawnPoint
    {
        private short m_TeamNumber;

        private Vector3 position;
    }
}
