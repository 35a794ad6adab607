/*
 * Serves as the trigger for balls whose movement has the m_Targeted flag. While that flag is set,
 * the trigger has infinite lifetime and counts as focused; otherwise the base lifetime rules
 * apply. ApplyLogicToBaseObject returns true when the ball is done with an object and false when
 * it keeps flying.
 */
using UnityEngine;

public class SpellTriggerBallTarget : SpellTriggerBall
{
    public bool m_StopOnlyAtPlayers;
    public override void UpdateLifeTime()
    {
        if (m_BallMoveTarget != null && m_BallMoveTarget.m_Targeted)
        {
            m_InfiniteInLifeTime = true;
        }
        else
        {
            m_InfiniteInLifeTime = false;
            base.UpdateLifeTime();
        }
    }

    public override bool IsSpellFocused()
    {
        return m_BallMoveTarget != null && m_BallMoveTarget.m_Targeted;
    }

    public override bool ApplyLogicToBaseObject(BaseObject script, Vector3Short direction = default(Vector3Short))
    {
        // Each object is handled once through m_DamagedMobs; repeats, or a missing effect, end
        // processing with true.
        if (m_DamagedMobs.Contains(script) || m_OnCollisionEffect == null)
        {
            return true;
        }

        GameManager gm = m_OnCollisionEffect.GetGameManager();

        if (gm == null)
        {
            return true;
        }

        // Non-players are skipped without being recorded, so they can be checked again later.
        if (m_StopOnlyAtPlayers && !(script is GamePlayer))
        {
            return false;
        }

        m_DamagedMobs.Add(script);

        bool isFriend = m_OnCollisionEffect.GetGameManager().IsMyFriend(m_OnCollisionEffect.m_Parent, script);

        if (!isFriend)
        {
            if (script.CanReflectSpell() && m_OnCollisionEffect.ReflectSpell(script, gameObject))
            {
                return false;
            }

            // An enemy that cannot be damaged destroys the ball without receiving the effect.
            if (!script.CanBeDamaged())
            {
                DestroyBall(DestroyType.Normal, direction);
                return true;
            }
        }

       
        ApplyEffectOnTarget(script);
        // The ball stops if it does not pass through mobs and the object's friendliness matches
        // the kind it targets, or if the object is the targeted friend.
        if ((!m_PassThroughMobs && (isFriend == m_FriendAsATarget)) || m_TargetedFried == script)
        {
            DestroyBall(DestroyType.Normal, direction, script);
            return true;
        }

        return false;
    }
}
