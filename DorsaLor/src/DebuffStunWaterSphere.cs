/*
 * Stun debuff that wraps a mob target in a water-sphere effect and plays the judgement animation.
 * A coroutine on the game manager winds both down about 2.1 seconds before the debuff ends, and
 * DetachAnimation cleans up whatever is still there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DebuffStunWaterSphere : DebuffStun
{
	private GameObject m_GameObj;
    private BillboardWaterBall m_Ball;
    private GameMobBase m_Mob;

    Coroutine m_Coroutine;

    public DebuffStunWaterSphere(float duration)
		: base(duration)
	{

	}

    virtual protected void AttachEffect()
    {
        // The plain or Enemy variant is chosen by GetAppropriatePrefab.
        m_GameObj = GetAppropriatePrefab(PrefabSpellsCommon.WaterSphereDebuff, PrefabSpellsCommon.WaterSphereDebuffEnemy, m_Target.m_Transform);
        Transform trs = m_GameObj.transform;

        Transform hips = PrefabManager.FindChild(m_Target.m_Transform, PrefabManager.Hips);
        // The sphere follows the hips bone when the model has one, otherwise the root transform,
        // with its local transform reset.
        if (hips != null)
            trs.SetParent(hips);
        else
            trs.SetParent(m_Target.m_Transform);

        trs.localScale = Vector3.one;
        trs.localRotation = Quaternion.identity;
        trs.localPosition = Vector3.zero;


        m_Ball = m_GameObj.GetComponentInChildren<BillboardWaterBall>();
        if (m_Ball != null)
        {
            m_Ball.PrepareForReuse();
        }

        m_Target.NewObjectWasAttached(m_GameObj);
    }

    override protected void AttachAnimation()
	{
        base.AttachAnimation();

        m_Mob = m_Target as GameMobBase;

		// Non-mob targets get neither the effect nor the animation nor the coroutine.
		if (m_Mob != null)
		{
            AttachEffect();
            m_Mob.m_MobAnimation.StartJudgementAnimation();
            // The coroutine runs on the game manager, so DetachAnimation must stop it.
            m_Coroutine = GetGameManager().StartCoroutine(Wait());
        }


    }

    IEnumerator Wait()
    {
        // The wait length is taken from the duration at attach time, so a 5-second stun ends its
        // visuals after 2.9 seconds.
        yield return new WaitForSeconds(GetDuration() - 2.1f);

        if (m_Mob != null)
        {
            m_Mob.m_MobAnimation.StopJudgementAnimation();
        }

        if (m_GameObj != null)
        {
            m_Target.RemoveAttachedObject(m_GameObj);

            if (m_Ball != null)
            {
                m_Ball.PrepareToDestroy();
            }
            else
            {
                PrefabsBuffer.LetPrefabGo(m_GameObj);
            }

            m_GameObj = null;
        }
    }

    override protected void DetachAnimation() 
	{ 
		base.DetachAnimation(); 

        // If Wait already removed the sphere, m_GameObj is null and this block is skipped.
        if (m_GameObj != null)
        {
            m_Target.RemoveAttachedObject(m_GameObj);

            if (m_Ball != null)
            {
                m_Ball.PrepareToDestroy();
            }
            else
            {
                PrefabsBuffer.LetPrefabGo(m_GameObj);
            }

            m_GameObj = null;
        }


        if (m_Mob != null)
		{
            m_Mob.m_MobAnimation.StopJudgementAnimation();
        }

        if (m_Coroutine != null)
        {
            GetGameManager().StopCoroutine(m_Coroutine);
        }
    }
}
