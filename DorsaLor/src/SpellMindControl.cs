/*
 * Makes a zero-damage, zero-cost ball that switches what it hits to the caster's mobTag, and
 * supplies no ball prefab.
 */
using System;
using UnityEngine;
using DorsaLor;

public class SpellMindControl : SpellBallBase
{
    public SpellMindControl(float cooldown, float velocity, float size) :
            base(
            0,            // damade
            cooldown,     // cooldown
            0,            // cost
            velocity,          // velocity
            size,            // size
            false    // path limit flag
        )
    {
    }

    override protected int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, UInt16 damageFromServer = 0)
    {
        GameManager manager = GetGameManager();
        // Non-deciding sides always apply, to follow the server. The deciding side converts only
        // targets that are enemies of the parent and returns 0 otherwise.
        if (!manager.IsResponsibleForDecisions() || manager.IsMyEnemy(m_Parent, target))
        {
            // The tag is copied before the base effect runs, so the base effect already sees the
            // new tag.
            target.mobTag = m_Parent.mobTag;
            return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
        }

        return 0;
    }

    override protected PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
    {
        return null;
    }

    public override SpellClass CheckSpellClass()
    {
        return SpellClass.Neutral;
    }
}
