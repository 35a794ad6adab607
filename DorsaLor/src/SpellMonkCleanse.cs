/*
 * Makes an area spell that strips negative debuffs from friends and positive buffs from enemies.
 * Each removed enemy buff adds "charges" extra damage. On the side responsible for decisions it
 * casts the area at the target point and computes damage. Other sides reuse the server's damage
 * value, and every side shows a warning at the point.
 */
using UnityEngine;
using DorsaLor;

using System;

using Type = System.Int32;
using Types = System.Byte;

public class SpellMonkCleanse : SpellArea, IDecCooldownSpell
{
    /// <summary>
    /// Read from "charges": extra damage per positive buff removed from an enemy, also shown as
    /// "[charges]" in the text.
    /// </summary>
    int c_EffectNum;

	public SpellMonkCleanse(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		: base(json, baseJson)
	{
        c_EffectNum = GetValueForKey("charges", json, baseJson).AsInt;
	}

    public override SpellClass CheckSpellClass()
    {
        return SpellClass.Neutral;
    }

    public void AddDecreaseCooldownEffect(float value)
    {
        // Subtracts directly from the cooldown, with no clamp applied here.
        c_CooldownSpell -= value;
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = base.InsertParamsInLocalization(loc, player);
        loc = loc.Replace("[charges]", c_EffectNum.ToString());
        return loc;
    }

    override protected int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, UInt16 damageFromServer = 0)
    {
        // Debuffs are removed only on the deciding side, but the sync is sent either way.
        RemoveFriendsBuffs(target);
        return SyncEffectOnTargetFriend(target, flag, damageFromServer);
    }

    private void RemoveFriendsBuffs (BaseObject target)
    {
        if (GetGameManager().IsResponsibleForDecisions())
        { 
            target.RemoveAllNegativeDeBuffs();
        }
    }

    override protected int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, UInt16 damageFromServer = 0)
    {
        if (GetGameManager().IsResponsibleForDecisions())
        {
            int damage = m_Damage;

            int buffsNum = RemoveEnemiesBuffs(target);
            // Damage 30, three removed buffs and charges 10 give 30 + 3 * 10 = 60.
            damage += buffsNum * c_EffectNum;

            return base.ApplyEffectOnTargetEnemy(target, flag, (UInt16)damage);
        }
        else
            return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
    }

    //
    //Remove from target and return number of buffs that were removed;
    //
    private int RemoveEnemiesBuffs(BaseObject target)
    {
        return target.RemoveAllPositiveBuffs();
    }

    public override bool CreateSpellFromServer(UInt16 creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
            return false;

        GameManager manager = GetGameManager();
        if (manager.IsResponsibleForDecisions())
        {
            // Only the deciding side triggers the area hit with the water area prefab.
            CastSpellAreaAtPoint(this, secondPoint, m_Radius, PrefabSpellsCommon.WaterAreaSpell);
        }

        // The warning faces against gravity at the target point and is shown on every side.
        SpellsWarnings.MakeSpellWarning(this, secondPoint,
            -GetPhysicsManager().GetGravityForPosition(secondPoint), 1, m_Parent);
        
        return true;
    }
}
