/*
 * Runs a two-step earth spell as a small state machine. A server-confirmed first cast raises an
 * object at one point and hits the area there. A follow-up cast, from a gesture or sent by the
 * decision-making side shortly before the raise duration ends, drops the object onto a second
 * point, and the area there is hit when the fall ends. Server replies move m_State from None to
 * ObjectCreated to Falling. UpdateSpell moves the visual and returns the state to None after the
 * fall. All deadlines are read against UnnyNet.m_LastRealtime, and m_VisualObject is the one
 * visual that is swapped, moved and released across these steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSONExt;

public class SpellEarthFall : SpellArea
{
    /// <summary>
    /// Delay passed to ObjDestructionWithStart when the landed visual has that component, instead
    /// of releasing the visual at once.
    /// </summary>
    private const float RemoveEffectTime = 1f;

    /// <summary>
    /// None is idle and ready for a first cast. ObjectCreated means the object is raised and
    /// waiting for the follow-up. Falling means it moves toward m_FallingPoint until m_FallTime.
    /// </summary>
    private enum SpellState
    {
        None,
        ObjectCreated,
        Falling
    }

    const float DefaultRadius = 2.0f;

    float m_Velocity;
    float m_Duration;
    SpellState m_State;
    Vector3 m_FallingPoint;
    /// <summary>
    /// Absolute realtime deadline. In ObjectCreated it decides when the automatic follow-up is
    /// requested; in Falling it is the landing moment.
    /// </summary>
    float m_FallTime;

    Vector3 m_ScaleValue;
    Transform m_VisualObject;

    /// <summary>
    /// Realtime when the fall began; together with m_FallTime it bounds the interpolation in
    /// UpdateSpell.
    /// </summary>
    float m_StartFallingTime;
    /// <summary>
    /// Minimum fall duration. It is also how far ahead of m_FallTime the automatic follow-up fires,
    /// and how far ahead of landing ExchangeEffects swaps the visual.
    /// </summary>
    const float ParticlesFallTime = 0.5f;

    /// <summary>
    /// Where the object is raised and where the fall starts. It is assigned only in the branch of
    /// CreateSpellFromServer taken when the base call returns false.
    /// </summary>
    Vector3 m_FirstCastPoint;

    public SpellEarthFall(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_Velocity = GetValueForKey("velocity", json, baseJson).AsFloat;
        m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
        // Half the radius is used on the two surface axes and 1 on the up axis; a radius of 4
        // gives a scale of (2, 1, 2).
        float localRadius = m_Radius / 2.0f;
        m_ScaleValue = new Vector3(localRadius, 1.0f, localRadius);

        m_DamageType = DamageType.Physic;
    }

    protected override float GetVelocity()
    {
        return m_Velocity;
    }

    /// <summary>
    /// Only gestures of this spell's type count. The state picks between a first cast and the
    /// follow-up, and gestures while Falling are ignored; the result is always false.
    /// </summary>
    public override bool CheckGesture(GameGestures.GestureTouch gesture)
    {
        if (gesture.type == m_GestureType)
        {
            switch (m_State)
            {
                case SpellState.None:
                    CreateSpell(gesture);
                    break;
                case SpellState.ObjectCreated:
                    CreateSpellAdditional(gesture);
                    break;
                default:
                    break;
            }
        }

        return false;
    }

    /// <summary>
    /// Started at the start of the fall, with the fall time minus ParticlesFallTime as delay, so
    /// the falling prefab replaces the raised one that long before landing. For example, a 1.5 s
    /// fall swaps after 1 s. If a visual exists, the new one copies its local position, rotation
    /// and scale, and the old one is released. Otherwise, as after DeserializeSpell, the new one is
    /// placed at the first cast point.
    /// </summary>
    IEnumerator ExchangeEffects(float time)
    {
        // Delays of 0.01 s or less skip the wait, so the swap runs inside StartCoroutine itself,
        // as with the 0.5 s minimum fall.
        if (time > 0.01f)
        {
            yield return new WaitForSeconds(time);
        }
        bool isMyEnemy = GetGameManager().IsMyEnemy(m_Parent);
        GameObject spellRoot = PrefabManager.GetInstantiatedPrefab((isMyEnemy ? PrefabSpellsCommon.EarthFallEnemy : PrefabSpellsCommon.EarthFall), m_Parent.GetSkinForSpells());
        if (m_VisualObject != null)
        {
            Transform itemTransform = spellRoot.transform;
            itemTransform.localPosition = m_VisualObject.localPosition;
            itemTransform.localRotation = m_VisualObject.localRotation;
            itemTransform.localScale = m_VisualObject.localScale;

            PrefabsBuffer.LetPrefabGo(m_VisualObject.gameObject);
            m_VisualObject = itemTransform;
        }
        else
        {
            m_VisualObject = spellRoot.transform;
            m_VisualObject.localPosition = m_FirstCastPoint;
            m_VisualObject.localScale = m_ScaleValue;
            m_VisualObject.up = -GetPhysicsManager().GetGravityForPosition(m_FirstCastPoint);
        }
    }

    public override JSONClass SerializeSpell()
    {
        var json = base.SerializeSpell();
        // Only the state is added to what the base writes.
        json["state"].AsInt = (int)m_State;        
        return json;
    }

    public override void DeserializeSpell(JSONClass node)
    {
        base.DeserializeSpell(node);
        m_State = (SpellState)node["state"].AsInt;        
        // The current visual is released and cleared, so a Falling spell moves nothing until
        // ExchangeEffects creates a new visual at the first cast point.
        if (m_VisualObject != null)
        {
            PrefabsBuffer.LetPrefabGo(m_VisualObject.gameObject);
            m_VisualObject = null;
        }
    }

    /// <summary>
    /// Does nothing until m_FallTime is reached. After that, only the decision-making side applies
    /// the area hit at pos, while every side resets to None and disposes of the visual. The visual
    /// goes through its timed destruction component when it has one, otherwise straight back to the
    /// buffer.
    /// </summary>
    void CheckForFall(Vector3 pos)
    {
        if (UnnyNet.m_LastRealtime >= m_FallTime)
        {
            if (GetGameManager().IsResponsibleForDecisions())
            {
                SpellCastArea.CastSpellAreaAtPoint(this, pos, 2);

            }

            m_State = SpellState.None;
            if (m_VisualObject != null)
            {
                ObjDestructionWithStart spr = m_VisualObject.GetComponent<ObjDestructionWithStart>();
                if (spr != null)
                {
                    spr.StartCalculation(RemoveEffectTime);
                }
                else
                {
                    PrefabsBuffer.LetPrefabGo(m_VisualObject.gameObject);
                }
                m_VisualObject = null;
            }
        }
    }

    public override void UpdateSpell(float deltaTime)
    {
        base.UpdateSpell(deltaTime);

        switch (m_State)
        {
            case SpellState.Falling:
                if (m_VisualObject != null)
                {
                    // Fraction of the fall that has elapsed. With start 10 s, end 12 s and now 11
                    // s it is 0.5, the midpoint. Vector3.Lerp clamps it to 0..1, so the visual
                    // stops at the landing point.
                    float linearTime = (UnnyNet.m_LastRealtime - m_StartFallingTime) / (m_FallTime - m_StartFallingTime);
                    m_VisualObject.localPosition = Vector3.Lerp(m_FirstCastPoint, m_FallingPoint, linearTime);
                    // Up is re-aimed against gravity at each step, following any change of gravity
                    // along the path.
                    m_VisualObject.up = -GetPhysicsManager().GetGravityForPosition(m_VisualObject.localPosition);
                }
                CheckForFall(m_FallingPoint);
                break;
            case SpellState.ObjectCreated:
                if (GetGameManager().IsResponsibleForDecisions())
                {
                    // Within ParticlesFallTime of the deadline, the decision-making side requests
                    // the follow-up itself. Its second point is m_FirstCastPoint, so the object
                    // falls back in place over the 0.5 s minimum. The request repeats on each
                    // update until the reply switches the state to Falling.
                    if(UnnyNet.m_LastRealtime + ParticlesFallTime >= m_FallTime)
                    {
                        m_Parent.SendSpellAdditionalRequest(this, m_Parent.GetLocalPosition(), m_FirstCastPoint);
                    }
                }
                break;
            default:
                break;
        }
        

    }

    public override BaseObject.ErrorType IsSpellAdditionalInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint)
    {
        // Follow-ups are accepted only while an object is raised and not yet falling.
        if (m_State != SpellState.ObjectCreated)
        {
            return BaseObject.ErrorType.NoActiveItem;
        }
        return BaseObject.ErrorType.None;
    }

    public override bool CreateSpellAdditionalFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellAdditionalFromServer(creationTime, firstPoint, secondPoint))
        {
            return false;
        }
        m_State = SpellState.Falling;
        m_FallingPoint = secondPoint;
        float distance = (m_FallingPoint - m_FirstCastPoint).magnitude;
        // Fall time grows with distance but never drops below ParticlesFallTime. 6 units at
        // velocity 4 take 1.5 s; 1 unit takes 0.5 s instead of 0.25 s.
        float time = Mathf.Max(ParticlesFallTime, distance / m_Velocity);
        m_FallTime = UnnyNet.m_LastRealtime + time;
        GameMobBase parentMob = m_Parent as GameMobBase;
        (parentMob.m_MobAnimation as MageAnimation).PrepareSecondaryAnimation();
        parentMob.PlaySpellAnimation(this, m_FallingPoint);
        m_StartFallingTime = UnnyNet.m_LastRealtime;

        // The swap delay is the fall time minus ParticlesFallTime, for example 1.5 s - 0.5 s = 1
        // s.
        GetScriptForCoroutines().StartCoroutine(ExchangeEffects(time - ParticlesFallTime));

        // Visual traps warning
        SpellsWarnings.MakeSpellWarning(this, m_FallingPoint, -GetPhysicsManager().GetGravityForPosition(m_FallingPoint), m_Radius, time, m_Parent);

        return true;
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        // A false base result triggers only the delayed preview. The first point is stored, an
        // animation effect and a warning lasting c_SpellExecutionDelay are placed there, and false
        // is returned.
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
        {
            m_FirstCastPoint = secondPoint;
            m_Effect = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.EarthFallAnimation, m_Parent.GetSkinForSpells());
            Transform _eff = m_Effect.transform;
            _eff.localPosition = m_FirstCastPoint;
            _eff.localScale = m_ScaleValue;
            _eff.up = -GetPhysicsManager().GetGravityForPosition(m_FirstCastPoint);

            // Visual traps warning
            SpellsWarnings.MakeSpellWarning(this, m_FirstCastPoint, -GetPhysicsManager().GetGravityForPosition(m_FirstCastPoint), m_Radius, c_SpellExecutionDelay, m_Parent);

            return false;
        }

        // A true base result raises the object at the stored point for m_Duration seconds; the
        // decision-making side also hits the area there.
        m_State = SpellState.ObjectCreated;
        m_FallTime = UnnyNet.m_LastRealtime + m_Duration;

        bool isMyEnemy = GetGameManager().IsMyEnemy(m_Parent);
        GameObject spellRoot = PrefabManager.GetInstantiatedPrefab((isMyEnemy ? PrefabSpellsCommon.EarthRaiseShieldEnemy : PrefabSpellsCommon.EarthRaiseShield), m_Parent.GetSkinForSpells());
        m_VisualObject = spellRoot.transform;
        m_VisualObject.localPosition = m_FirstCastPoint;
        m_VisualObject.localScale = m_ScaleValue;
        m_VisualObject.up = -GetPhysicsManager().GetGravityForPosition(m_FirstCastPoint);

        if (GetGameManager().IsResponsibleForDecisions())
        {
            SpellCastArea.CastSpellAreaAtPoint(this, m_FirstCastPoint, 2);
        }

        return true;
    }
}
