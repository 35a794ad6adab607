/*
 * Throws a pass-through physical ball that flies back to its thrower instead of being destroyed.
 * LaunchSpellBall installs BallWasStopped as the trigger's replacement for destruction. That
 * callback starts the return with ReturnBall and reports it through ReflectSpellOnServer, and
 * ReflectSpellFromServer repeats the return for the same ball found by its ids. When the ball
 * arrives, BallWasReturned plays a return sound on the thrower and destroys the trigger normally.
 */
using UnityEngine;
using System;
using DorsaLor.Spells;
using System.Diagnostics;

using Type = System.Int32;
using Types = System.Byte;

public class SpellNinjaSecondAttack : SpellBallBase
{
    enum HandType
    {
        None,
        Left,
        Right
    };

    HandType m_ThrownHand = HandType.None;

    public SpellNinjaSecondAttack(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
        : base(json, baseJson) 
    {
        m_PassThrough = true;
        m_PassObjects = true;
        m_DamageType = DamageType.Physic;
    }

    private void BallWasStopped(SpellTriggerBall trigger, SpellTrigger.DestroyType type, BaseObject target, Vector3Short direction)
    {
        // The server is told only when the return actually started, with the current ball position
        // and zero velocity.
        if (ReturnBall(UnnyNet.m_ServerTime, trigger.gameObject, trigger.m_Transform.localPosition))
            m_Parent.ReflectSpellOnServer(this, trigger.gameObject, 0, trigger.m_Transform.localPosition, Vector3.zero);
    }

    private void BallWasReturned(GameObject obj)
    {
        GameObject returnSoundPrefab = null;
        if (m_Parent != null && m_Parent.m_Transform != null)
            returnSoundPrefab = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.SAReturnSound, m_Parent.m_Transform, m_Parent.GetSkinForSpells());
        this.GetGameManager().DestroyBallTrigger(obj, SpellTriggerBall.DestroyType.Normal);
    }

    private bool ReturnBall(UInt16 reflectionTime, GameObject obj, Vector3 reflectionPosition)
    {
        // Without a parent transform there is nowhere to return to, so the ball is destroyed at
        // once and false is returned.
        if (m_Parent == null || m_Parent.m_Transform == null)
        {
            UnityEngine.Debug.LogError("Error : Destroying Second Attack!!");
            BallWasReturned(obj);
            return false;
        }

        BallMovement spellMovement = obj.GetComponent<BallMovement>();
        if (spellMovement != null)
        {
            // Stops normal flight so ReturnBallEffect alone moves the ball.
            spellMovement.TurnOffMovement();
        }

        Transform ballTrm = obj.transform;

        ballTrm.localPosition = reflectionPosition;
        ReturnBallEffect effect = obj.AddComponent<ReturnBallEffect>();
        effect.m_Destination = m_Parent.m_Transform;
        // Flight distance 10, current distance 14 and velocity 5 give min(10, 14) / 5 = 2 seconds.
        effect.m_ReturnTime = Mathf.Min(m_FlightDistance, (m_Parent.m_Transform.position - ballTrm.position).magnitude) / m_Velocity;
        effect.m_EventBallWasReturned = BallWasReturned;
        
        return true;
    }

    public override bool ReflectSpellFromServer(UInt16 reflectionTime, UInt16 objTime, UInt16 objParent, BaseObject mob, Vector3 reflectionPosition, Vector3 reflectionVelocity)
    {
        // Only a null mob means a return. The lookup uses the ball's creation time and parent id,
        // and true is returned even when no matching ball is found.
        if (mob == null)
        {
            GameObject targetObject = GetGameManager().GetBallTriggerById(objTime, objParent);
            if (targetObject != null)
            {
                ReturnBall(reflectionTime, targetObject, reflectionPosition);
            }

            return true;
        }

        return false;
    }

    override protected PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
    {
        return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.SecondAttack, PrefabSpellsCommon.SecondAttackEnemy);
    }

    override protected PrefabBufferAdvanced.PrefabInfoBallObject LaunchSpellBall(UInt16 creationTime, Vector3 location,
        Vector3 forward, Vector3 up, PrefabBufferAdvanced.PrefabInfoBallObject prefabInfo)
    {
        PrefabBufferAdvanced.PrefabInfoBallObject result = base.LaunchSpellBall(creationTime, location, forward, up, prefabInfo);

        SpellTriggerBall ballTrigger = prefabInfo.m_TriggerBall;
        if (ballTrigger != null)
        {
            // Replaces destruction on stop with BallWasStopped, so hitting something starts the
            // return.
            ballTrigger.SetInsteadDestroyCallback(this.BallWasStopped);
        }

        return result;
    }
}
