/*
 * A tower with a ball spell for arena modes that takes damage only while Online. Killing it sets
 * Offline, zeroes m_FloatHP and fires m_OnKilledCallback. Resurrecting it sets Online again. The
 * decision-making peer also broadcasts ServerRessurectObject, which receivers turn into SRes and a
 * full-health resurrect in ApplyMessage. Stats go to and from scene-loader JSON, and Deserialize
 * restores the state and max HP from network JSON.
 */
using SimpleJSONExt;

public class ArenaBaseTower : TowerBallBase
{
    public enum TowerState
    {
        Online,
        Offline,
    }
    public int m_BaseDamage = 20;
    public int m_DamagePerLevel = 5;
    public int m_BaseHP = 400;
    public int m_LevelHP = 50;
    [System.NonSerialized]
    public TowerState m_TowerState;
    [System.NonSerialized]
    public float m_FloatHP;
    public SceneLoader.EventCallBackHandler m_OnKilledCallback;

    /// <summary>
    /// While the tower is Offline (set by KillObject) it ignores hits, until RessurectObject sets
    /// it Online again.
    /// </summary>
    public override bool CanBeDamaged()
    {
        return (m_TowerState == TowerState.Online);
    }

    public override void RessurectObject(byte percentage, bool animate = true, bool synch = true)
    {
        base.RessurectObject(percentage, animate, synch);
        m_TowerState = TowerState.Online;
        // Only the peer that makes decisions broadcasts. Receivers handle the message in
        // ApplyMessage, which calls SRes and comes back here with 100 percent.
        if (m_MyGameManager.IsResponsibleForDecisions())
            m_MyGameManager.SendRPCToAllConnection(this, (byte)UnnyMessages.ServerRessurectObject);
    }

    protected void SRes()
    {
        RessurectObject(100);
    }

    public override void KillObject(ushort killTime, bool dropItems)
    {
        // The tag is cleared before the base kill runs, so the base logic already sees a tower
        // with no team.
        mobTag = BaseObject.MobTag.None;
        base.KillObject(killTime, dropItems);
        m_TowerState = TowerState.Offline;
        m_FloatHP = 0;
        if (m_OnKilledCallback != null)
            m_OnKilledCallback();
    }

    void ApplyDifficultyLevel()
    {
        m_BallSpell.m_Damage = m_BaseDamage;
        MaxHitPoints = m_BaseHP;
        // The handler removes itself from the arena-start callback, so a subscribed call runs only
        // once. Removing a handler that was never added leaves the delegate unchanged.
        m_MyGameManager.m_ArenaStartedCallback -= ApplyDifficultyLevel;
    }

    public override void PrepareSpell()
    {
        base.PrepareSpell();
        // This runs after base.PrepareSpell, so the base damage overwrites whatever damage the
        // base set up.
        ApplyDifficultyLevel();

        m_BallSpell.c_CooldownSpell = m_Cooldown;
    }

    public override void Deserialize(JSONNode json)
    {
        base.Deserialize(json);

        m_TowerState = (TowerState)EnumHelper.ParseEnum<TowerState>((string)json["state"]);
        MaxHitPoints = json["max_hp"].AsInt;
    }

    public override JSONClass SaveToSceneLoader()
    {
        JSONClass objJSON = base.SaveToSceneLoader();
        objJSON["base_dmg"].AsInt = m_BaseDamage;
        objJSON["level_dmg"].AsInt = m_DamagePerLevel;
        // The cooldown is cast to int, so 2.7 is saved as 2 and loaded back as 2.
        objJSON["cd"].AsInt = (int)m_Cooldown;
        objJSON["base_hp"].AsInt = m_BaseHP;
        objJSON["level_hp"].AsInt = m_LevelHP;
        return objJSON;
    }

    public override void LoadFromSceneLoader(JSONClass node, SceneLoader loader)
    {
        base.LoadFromSceneLoader(node, loader);
        // These keys must match those written in SaveToSceneLoader.
        m_BaseDamage = node["base_dmg"].AsInt;
        m_DamagePerLevel = node["level_dmg"].AsInt;
        m_Cooldown = node["cd"].AsInt;
        m_BaseHP = node["base_hp"].AsInt;
        m_LevelHP = node["level_hp"].AsInt;
    }

    public override void ApplyMessage(byte cmdId, UnnyNet.MessageInfo info, object[] arg)
    {
        base.ApplyMessage(cmdId, info, arg);
        UnnyMessages cmdEnum = (UnnyMessages)cmdId;
        switch (cmdEnum)
        {
            case UnnyMessages.ServerRessurectObject:
                SRes();
                break;
        }
    }
}
