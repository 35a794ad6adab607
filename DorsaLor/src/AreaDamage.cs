/*
 * Turns an arena object into a damage source by building an ElementBase from the configured damage
 * and damage type when it is prepared, with the game manager's zero player as its parent. The
 * damage type, damage and period are saved to and loaded from scene loader JSON under the keys
 * "type", "d" and "p".
 */
using SimpleJSONExt;
using UnityEngine;

public class AreaDamage : ArenaObject
{
    public int m_Damage = 30;
    public float m_Period = 0.5f;
    public DamageType m_DamageType;

    private ElementBase m_Spell;

    public override void PrepareToWork()
    {
        base.PrepareToWork();

        m_Spell = new ElementBase(m_Damage, 1.0f, 1.0f);
        m_Spell.m_DamageType = m_DamageType;
        m_Spell.m_Parent = m_MyGameManager.m_ZeroPlayer;
        m_Spell.PrefabWasInstantiatedForSpell(gameObject);
    }

    public override JSONClass SaveForSceneLoader()
    {
        JSONClass node = base.SaveForSceneLoader();
        node["type"] = m_DamageType.ToString();
        node["d"].AsInt = m_Damage;
        node["p"].AsFloat = m_Period;
        return node;
    }

    public override void LoadFromSceneLoader(JSONClass json, SceneLoader loader)
    {
        base.LoadFromSceneLoader(json, loader);
        m_DamageType = EnumHelper.ParseEnum<DamageType>(json["type"]);
        m_Damage = json["d"].AsInt;
        m_Period = json["p"].AsFloat;
    }
}
