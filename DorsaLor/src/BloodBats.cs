/*
 * Implements a mob-like spell object. On the decision side it chases its current enemy at the
 * spell's velocity and kills itself when its absolute lifetime passes, while an attached trigger
 * area applies the spell periodically within the spell radius. Init must run after spawning: it
 * parents the object under the spells root, orients it against gravity, sets up the trigger area
 * or deactivates it on clients, and sets the expiry time. A kill waits 0.9 s and DestroyObject
 * waits one fixed update before the object is handed back to PrefabsBuffer. Movement, animation,
 * death animation and layer changes are disabled, and the bats cannot be damaged.
 */
using System.Collections;
using SimpleJSONExt;
using UnityEngine;

public class BloodBats : GameMobBase, ISpellObject
{

    private SpellBloodBats m_Spell;
    private float m_LifeTime;
    private BaseObject m_CurrentEnemy;
    private SpellTriggerArea m_TriggerArea;

    private const float AnimatedKillTime = 0.9f;

    protected override void Awake()
    {
        base.Awake();
        m_RealGameObject = gameObject;
        m_TriggerArea = GetComponent<SpellTriggerArea>();
        m_ShowHPBar = m_ShowName = false;
    }

    public override void KillObject(ushort killTime, bool dropItems)
    {
        base.KillObject(killTime, dropItems);
        // Clearing m_Initialized stops UpdateObject and makes a later DestroyObject do nothing, so
        // only the animated path releases the object.
        m_Initialized = false;
        StartCoroutine(DestroyWithAnimation());
    }

    protected virtual void Destroy()
    {
        // Runs the base OnDestroy cleanup by hand and resets the invisible instance id before
        // handing the object to PrefabsBuffer instead of destroying it.
        base.OnDestroy();
        SetInvisibleInstanceId(0);
        PrefabsBuffer.LetPrefabGo(gameObject);
    }

    protected void DestroyWithCheck()
    {
        Destroy();
    }

    private IEnumerator DestroyInNextFrame()
    {
        yield return PrefabManager.Coroutine_WaitForFixedUpdate;
        DestroyWithCheck();
    }

    public override void DestroyObject()
    {
        if (m_Initialized)
        {
            m_Initialized = false;
            StartCoroutine(DestroyInNextFrame());
        }
    }

    private IEnumerator DestroyWithAnimation()
    {
        yield return new WaitForSeconds(AnimatedKillTime);
        DestroyWithCheck();
    }

    public override void UpdateObject(float deltaTime)
    {
        if (!m_Initialized)
        {
            return;
        }

        base.UpdateObject(deltaTime);

        if (m_MyGameManager.IsResponsibleForDecisions())
        {
            // m_LifeTime is an absolute real time; for example, Init at realtime 100 with duration
            // 5 expires after 105.
            if (UnnyNet.m_LastRealtime > m_LifeTime)
            {
                KillObject(0, false);
                return;
            }

            if (m_CurrentEnemy != null)
            {
                Vector3 displacement = m_CurrentEnemy.GetLocalPosition() - GetLocalPosition();
                float dis = displacement.magnitude;
                // The step uses the fixed delta, not deltaTime. For example, velocity 6 with a
                // 0.02 fixed delta gives 0.12 per update, and the bats snap to the enemy when it
                // is closer than that.
                float len = m_Spell.m_Velocity * UnnyNet.m_LastFixedDeltaTime;
                if (dis < len)
                {
                    SetLocalPosition(m_CurrentEnemy.GetLocalPosition());
                }
                else
                {
                    SetLocalPosition(GetLocalPosition() + displacement * (len/dis));
                }
            }
        }
    }

    protected override void CalculateMovement(float deltaTime)
    {
        //dont calc
    }

    protected override void UpdateAnimationScript()
    {
        // not update
    }

    protected override void ApplyDeathAnimation()
    {
        //not
    }

    public override void ApplyNormalLayer()
    {
        //not
    }

    public override bool CanBeDamaged()
    {
        return false;
    }

    public void Init(SpellBloodBats spell, BaseObject target)
    {
        GameManager gm = spell.GetGameManager();
        m_Transform.parent = gm.m_Spells;
        m_Transform.up = -gm.m_PhysicsManager.GetGravityForPosition(m_Transform.localPosition);

        m_Spell = spell;
        m_CurrentEnemy = target;
        SetObjectState(0);

        if (gm.IsResponsibleForDecisions())
        {
            // Passes float.MaxValue as the duration, so only m_LifeTime ends the area. The
            // collider must be a SphereCollider, or the cast on the next line yields null.
            m_TriggerArea.SetEffect(m_Spell, float.MaxValue, spell.m_Period, false, false);
            (m_TriggerArea.m_Collider as SphereCollider).radius = m_Spell.m_Radius;
        }
        else
        {
            m_TriggerArea.DeactivateForClient();
        }
        
        m_Spell.PrefabWasInstantiatedForSpell(gameObject);
        m_LifeTime = UnnyNet.m_LastRealtime + spell.m_Duration;

        // InitObject runs last so that the spell, target and lifetime are already set; on failure
        // the error is only logged.
        if (!InitObject())
        {
            Debug.LogError("OOPS");
            return;
        }
    }

    public override void Deserialize(JSONNode json)
    {
        base.Deserialize(json);
        JSONClass stonesInc = json["Stones"].AsObject;
        // Converts the synced remaining time, read from "timeleft" inside the "Stones" object,
        // into a local absolute expiry.
        m_LifeTime = UnnyNet.m_LastRealtime + stonesInc["timeleft"].AsFloat;
    }
}
