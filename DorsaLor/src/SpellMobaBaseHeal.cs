/*
 * Heals friendly targets of one team by a fixed share of their maximum hit points, through a
 * trigger area that repeats every PeriodToHeal seconds.
 */
using System;
using UnityEngine;

public class SpellMobaBaseHeal : ActiveSpell
{
    private const float PercentageToHeal = 0.2f;
    private const float PeriodToHeal = 1.0f;

    public BaseObject.MobTag m_TeamToHeal;

    protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        var gameManager = GetGameManager();

        if (gameManager.IsResponsibleForDecisions())
        {
            // Example: a target with 5000 max HP is healed 1000; the amount AddHitPoints leaves in
            // hpToHeal is what gets sent to other peers.
            if (target.mobTag == m_TeamToHeal)
            {
                var hpToHeal = (int)(target.MaxHitPoints * PercentageToHeal);
                target.AddHitPoints(this, ref flag, ref hpToHeal, true);

                SendSpellEffect(target, flag, (UInt16)hpToHeal);
                return hpToHeal;
            }
        }
        else
        {
            // Other peers apply the amount received from the server, without the team check.
            var damage = (int)damageFromServer;
            target.AddHitPoints(this, ref flag, ref damage, true);
            return damage;
        }
        return 0;
    }

    public void CreateHealArea(PrefabBufferAdvanced.PrefabInfoAreaSpell prefabInfo)
    {
        var gameManager = GetGameManager();
        gameManager.PrepareTriggerArea(prefabInfo, this, Single.MaxValue, PeriodToHeal, false, false);

        CollidersLayerHelper.SetArenaObjectLayerForObject(prefabInfo.m_GameObject);
    }
}
