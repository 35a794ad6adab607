/*
 * Moves a ball that, while targeted, flies straight at a point 1.5 units along the target's up at
 * a fixed speed per second. On arrival with an on-collision effect set, it stops and passes the
 * target to the trigger ball at the end of the frame. Without an effect it rests on the target and
 * removes itself after one second. When untargeted it uses the base straight-line movement. A
 * missing or invisible target stops it, and with an effect set the game manager queues it for
 * instant removal. InitBall clears the effect, so SetEffect has to be called after it.
 */
using UnityEngine;
using System.Collections;

public class BallMovement_Target : BallMovement
{
    private const float DestructionTime = 1.0f; //auto destruction

    private BaseObject m_Target;

    //если выставлено, то в дамаг
    private ElementBase m_OnCollisionEffect;
    private SpellTriggerBall m_TriggerBall;
    public bool m_Targeted;

    private bool m_AutoDestruction;
    private float m_DestructionTimeLeft; 

    public void SetEffect(ElementBase effect, SpellTriggerBall triggerBall)
    {
        m_OnCollisionEffect = effect;
        m_TriggerBall = triggerBall;
    }

    public override void ClearEffect()
    {
        base.ClearEffect();
        m_OnCollisionEffect = null;
        m_TriggerBall = null;
    }

    public void InitBall(PhysicsManager phys, float velocity, BaseObject target)
    {
        m_Active = true;
        m_Physics = phys;
        m_VelocityMagnitude = velocity;
        m_Target = target;
        m_OnCollisionEffect = null;
        m_Targeted = true;
        m_AutoDestruction = false;
    }

    public void ChangeTarget(BaseObject target)
    {
        m_Active = true;
        m_Target = target;
        m_Targeted = true;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_Targeted = false;
        m_Target = null;
    }

    public BaseObject GetLastTarget()
    {
        return m_Target;
    }

    private IEnumerator ApplyLogicInTheNextFrame(BaseObject target, Vector3 direction)
    {
        // The hit is applied after the current frame ends, using the direction captured at
        // arrival.
        yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        m_TriggerBall.ApplyLogicToBaseObject(target, new Vector3Short(direction));
    }

    private void DamageMob(Vector3 direction)
    {
        // Without a trigger ball or a target, no logic is applied: the error is logged and a
        // normal removal is queued directly with the game manager.
        if (m_TriggerBall != null && m_Target!=null)
        {
            StartCoroutine(ApplyLogicInTheNextFrame(m_Target, direction));
        }
        else
        {
            Debug.LogError("?!Error : m_TriggerBall is null in DamageMob");
            if (m_Physics.m_MyGameManager != null)
            {
                m_Physics.m_MyGameManager.AddBallToBeRemoved(gameObject, m_TriggerBall, SpellTrigger.DestroyType.Normal, new Vector3Short(direction), m_Target);
            }
        }
    }

    private void DestroyBallInstantly()
    {
        if (m_Physics.m_MyGameManager != null)
        {
            m_Physics.m_MyGameManager.AddBallToBeRemoved(gameObject, m_TriggerBall, SpellTrigger.DestroyType.Instant);
        }
    }

	public override void UpdateBallMovement(float deltaTime)
	{
	    if (!m_Active)
	    {
	        return;
	    }
        
	    // InitBall and ChangeTarget set m_Targeted and OnDisable clears it, so a re-enabled ball
	    // moves straight with whatever m_Velocity it holds.
	    if (!m_Targeted)
	    {
	        base.UpdateBallMovement(deltaTime);
            return;
	    }

	    if (m_Target == null || !m_Target.IsVisible())
	    {
	        m_Active = false;
            if (m_OnCollisionEffect!=null)
            {
                DestroyBallInstantly();
            }
            return;
	    }

	    // This countdown only starts after an arrival without an effect, and it only advances
	    // while the target stays valid and visible.
	    if (m_AutoDestruction)
	    {
	        m_DestructionTimeLeft -= deltaTime;
	        if (m_DestructionTimeLeft <= 0)
	        {
	            m_Active = false;
                DestroyBallInstantly();
                return;
	        }
        }
        
        Vector3 target = m_Target.GetLocalPosition() + m_Target.m_Transform.up*1.5f;

        //обращаем внимание, что он всегда смотрит на врага
        Vector3 displacement = target - m_Transform.localPosition;

        float dis = displacement.magnitude;
        float len = deltaTime*m_VelocityMagnitude;

	    // Example: at speed 20 with deltaTime 0.05, len is 1. A target 0.8 away is snapped to,
	    // while one 4 away is approached by displacement*0.25, which is exactly 1 unit.
	    if (dis <= len)
	    {
	        m_Transform.localPosition = target;
	        if (m_OnCollisionEffect != null)
	        {
                m_Active = false;
                DamageMob(displacement.normalized);
	        }
	        else if (!m_AutoDestruction)
	        {
                m_AutoDestruction = true;
	            m_DestructionTimeLeft = DestructionTime;
	        }
	    }
	    else
	    {
	        m_Transform.localPosition += displacement*(len/dis);

	        Vector3 up;
	        if (m_Physics.IsSpherePhysics())
	        {
                //если мы находимся над точкой пересечения нижней и верхней линий, надо для up взять к цели.
                float myY = m_Transform.localPosition.magnitude;
                float enemyY = target.magnitude;
                up = m_Transform.localPosition/myY;
                if (myY < enemyY)
                {
                    m_Transform.localPosition = m_Transform.localPosition * enemyY / myY;
                }
	        }
	        else
	        {
	            up = m_Transform.up;
	        }

	        // Faces along the displacement measured before this step, with up chosen above.
	        m_Transform.localRotation = Quaternion.LookRotation(displacement, up);
	    }
	}
}
