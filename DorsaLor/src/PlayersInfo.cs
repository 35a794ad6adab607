/*
 * A per-player arena scoreboard record. It holds the connected user, an optional avatar, damage
 * and heal totals, kill, death and support counts, and streak and timing values. Setting avatar
 * copies the avatar's PlayerInfo and team tag and notifies the GUI. Deserialize refreshes
 * everything from a JSON object, with defaults for missing keys, and updates or clears an existing
 * avatar.
 */
using UnityEngine;
using SimpleJSONExt;
using System;

using DorsaLor;
using DorsaLor.Info;

[Serializable]
public class PlayersInfo
{
    public ConnectedUser m_User;

    GamePlayer _avatar = null;
    public GamePlayer avatar
    {
        get {return _avatar;}
        set
        {
            // Setting null keeps the previous m_PlayerInfo and m_MobTag values, and the GUI event
            // fires either way.
            _avatar = value;
            if (_avatar != null)
            {
                m_PlayerInfo = _avatar.GetPlayerInfo();
                m_MobTag = _avatar.mobTag;
            }
            GUIEventManager.OnPlayersInfoAvatarAdd(this);
        }
    }

    public PlayerInfo m_PlayerInfo = null;

    public BaseObject.MobTag m_MobTag;

    public string m_CharId;

    public int m_DamagePlayers = 0;
    public int m_HealPlayers = 0;
    public int m_DamageBuildings = 0;
    public int m_HealBuildings = 0;
    public int m_DamageMobs = 0;
    public int m_HealMobs = 0;

    public byte m_ShortId = 0;

    public ushort m_KillingSpree = 0;
    public ushort m_KillsCount = 0;
    public ushort m_DeathsCount = 0;
    public ushort m_SupportsCount = 0;

    public bool m_IsBot = false;
    public bool m_IsRandom = false;
    public bool m_IsRevenge = false;
    public ushort m_StreakCount = 0;

    public JSONClass m_SomeData = null;

    public const int DefaultDeathNumber = 9999;
    /// <summary>
    /// The default value 9999 is kept when the JSON has no "number" key.
    /// </summary>
    public int m_DeathNumber = DefaultDeathNumber;

	public float m_LastKillTime = -100;
    public ushort m_LastDeathTime = 0;

	public void Deserialize(JSONClass param)
	{
        m_CharId = (string)param["id"];
        // The short id is cast to byte, so a value of 300 becomes 44.
        m_ShortId = (byte)param["s"].AsInt;
        m_IsRandom = param.ContainsKey("randomArena") ? param["randomArena"].AsBool : false;

        m_DamagePlayers = param.ContainsKey("pm_dmg") ? param["pm_dmg"].AsInt : 0;
        m_HealPlayers = param.ContainsKey("pm_heal") ? param["pm_heal"].AsInt : 0;
        m_DamageBuildings = param.ContainsKey("pm_dmg_b") ? param["pm_dmg_b"].AsInt : 0;
        m_HealBuildings = param.ContainsKey("pm_heal_b") ? param["pm_heal_b"].AsInt : 0;
        m_DamageMobs = param.ContainsKey("pm_dmg_m") ? param["pm_dmg_m"].AsInt : 0;
        m_HealMobs = param.ContainsKey("pm_heal_m") ? param["pm_heal_m"].AsInt : 0;

        // Counters are cast to ushort and wrap past 65535, so 70000 becomes 4464.
        m_KillingSpree = (ushort)(param.ContainsKey("kill_s") ? param["kill_s"].AsInt : 0);
        m_KillsCount = (ushort)(param.ContainsKey("kills") ? param["kills"].AsInt : 0);
        m_SupportsCount = (ushort)(param.ContainsKey("pvp_sup") ? param["pvp_sup"].AsInt : 0);
        m_DeathsCount = (ushort)(param.ContainsKey("deaths") ? param["deaths"].AsInt : 0);
        m_DeathNumber = param.ContainsKey("number") ? param["number"].AsInt : DefaultDeathNumber;
		m_StreakCount = (ushort)(param.ContainsKey("streak") ? param["streak"].AsInt : 0);

		// Unlike the fields above, both times are read even when their keys are absent, with no
		// default of their own.
		m_LastKillTime = (param ["kill_t"].AsFloat);
        m_LastDeathTime = (ushort)param["death_t"].AsInt;

        // The avatar is only refreshed or cleared, never created. Leaving out "avatar" clears it
        // through the setter, which also raises the GUI event.
        if (avatar != null)
        {
            if (!param.ContainsKey("avatar"))
            {
                avatar = null;
            }
            else
            {
                avatar.Deserialize(param["avatar"]);
            }
        }
	}
}
