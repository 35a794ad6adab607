/*
 * Parabolic ball that affects enemies and allies alike. Every target gets a mass crystallization
 * buff for the configured duration, and enemies take the base damage first. The buff is created in
 * ApplyParentChange, so targets can be handled only after a parent is set. The same buff object is
 * handed to every AddBuff call.
 */
using UnityEngine;
using SimpleJSONExt;

public class SpellIceMassCrystalization : SpellParabolicBall
{
    protected BuffBase m_Buff;
    protected float m_Duration;

    public SpellIceMassCrystalization(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;        

        // Sets the cast-area flags to include allies as well as enemies.
        SetSpellCastAreaFlag(EnumPlayersSpells.ENEMY | EnumPlayersSpells.ALLY);
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();
        m_Buff = new BuffMassCrystalization(m_Duration);
        m_Buff.m_ParentSpell = this;
    }

    protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        target.AddBuff(m_Buff);
        // Allies get the buff, and the result of the friend sync call is returned.
        return SyncEffectOnTargetFriend(target, flag, damageFromServer);
    }

    protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        // For enemies, damage is applied before the buff.
        int dmg = base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
        target.AddBuff(m_Buff);

        return dmg;
    }

    protected override PrefabBufferAdvanced.TypePrefabInfo<ParabolicMover> GetPrefab()
    {
        return PrefabBufferAdvanced.GetInstantiatedPrefabInfo<ParabolicMover>(PrefabSpellsCommon.MassCrystallizationBomb, m_Parent.GetSkinForSpells(), this);
    }

    protected override float GetDelay()
    {
        return c_SpellExecutionDelay + m_AttackTime;
    }


    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        // The duration is substituted before the base replacements run.
        loc = loc.Replace("[duration]", m_Duration.ToString());
        return base.InsertParamsInLocalization(loc, player);
    }

    protected override GameObject GetExplosionPrefab()
    {
        return GetInstantiatedPrefab(PrefabSpellsCommon.MassCrystallizationExplosion);
    }

    protected override void CreateEffectAtCharacter()
    {
        GetAppropriatePrefab(PrefabSpellsCommon.MassCrystallizationPlace, PrefabSpellsCommon.MassCrystallizationPlace, m_Parent.m_Transform);
    }

    protected override float GetVerticalTranslate()
    {
        return 0f;
    }

}
