/*
 * Stealth buff with no set end (duration float.MaxValue, no icon) that enemies cannot dispel. On
 * add, the side responsible for decisions drops the target from everyone's targets. For a mob it
 * can cancel auto-attack on focus spells, plays a stealth animation, and then either hides the mob
 * and its info completely or makes it see-through with a transparent shader. Every update keeps
 * the target invisible. On removal the stealth animation stops and, in the see-through case, the
 * original material is restored.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffHideMesh : BuffBase
{
    protected bool m_CanStopAutoAttack;

    private bool m_IsEnemy;

    public BuffHideMesh()
    {
        SetDuration(float.MaxValue);
        m_ShowIcon = false;
    }

    //
    // overrides
    //
    public override void AddBuff(List<BuffBase> buffList)
    {
        base.AddBuff(buffList);

        GameManager gameManager = GetGameManager();
        if (gameManager.IsResponsibleForDecisions())
        {
            gameManager.RemoveObjectFromAllTargets(m_Target);
        }

        GameMobBase mob = m_Target as GameMobBase;
        if (mob != null)
        {
            if (m_CanStopAutoAttack)
            {
                List<ElementBase> spells = m_Target.GetAvailableSpells();

                for (int index = 0; index < spells.Count; index++)
                {
                    if (spells[index] is ISpellFocus)
                    {
                        (spells[index] as ISpellFocus).CancelAutoAttack();
                    }
                }
            }

            if (mob != null)
            {
                mob.m_MobAnimation.PlayStealthAnimation();
            }

            // The full hide is used only for a target that is not always visible, is an enemy of
            // the local player, while no game recording is playing and while not on the local
            // player's planet. Everyone else sees it see-through. The result is kept so RemoveBuff
            // undoes the matching case.
            m_IsEnemy = !m_Target.IsAlwaysVisible() && gameManager.IsMyEnemy(gameManager.m_MyPlayer, m_Target) &&
                            (gameManager.m_GameRecordPlayer == null || !gameManager.m_GameRecordPlayer.IsPlaying()) &&
                            !gameManager.IsOnMyPlanet();

            if (m_IsEnemy)
            {
                m_Target.HideInfo();
                mob.SetMobVisible(false);
            }
            else
            {
                FriendHide(mob);
            }
        }
    }

    public override void UpdateBuff(float deltaTime)
    {
        base.UpdateBuff(deltaTime);
        m_Target.MakeInvisible();
    }

    public override bool CanBeDispelledFromEnemy()
    {
        return false;
    }

    public override void RemoveBuff(List<BuffBase> buffList)
    {
        base.RemoveBuff(buffList);

        GameMobBase mob = m_Target as GameMobBase;
        if (mob != null)
        {
            mob.m_MobAnimation.StopStealthAnimation();

            if (!m_IsEnemy)
                mob.RestoreOriginalMaterial();
        }
    }

    private void FriendHide(GameMobBase mob)
    {
        // The shader is found by name once and kept in a static field shared by all instances.
        if (m_TransparentShader == null)
        {
            m_TransparentShader = Shader.Find("DorsaLor/Transparent Ninja");
        }

        mob.ActivateEffectShader(m_TransparentShader);
    }
    
    private static Shader m_TransparentShader = null;
}
