/*
 * Ice volley. Launching fires nothing: it places fake icicles circling above the caster and gives
 * the caster a casting buff. Real icicles then fire one per period after an initial delay. Where
 * this side is responsible for decisions, UpdateSpell sends an additional-spell request when the
 * timer is due. Each confirmed creation fires a ball, releases one circling icicle and moves the
 * timer one period on. After the last shot the casting buff is removed, and stopping the spell
 * releases any icicles still circling.
 */
using UnityEngine;
using SimpleJSONExt;

public class SpellVolleyOfIce : SpellBallBase
{
    private struct StoneType
    {
        public Transform m_Transform;
        public GameObject m_GameObject;
    }

    /// <summary>
    /// The ring angle is the frame number times -1/30 radians, so the ring turns by a fixed step
    /// each frame.
    /// </summary>
    private const float RotationSpeed = 1f / 30f;
    private const float SmallBallsRadius = 1.0f;

    private int m_MaxStonesCount;
    private float m_Period;
    private float m_InitialDelay;
    private float m_Time;
    private bool m_FromServer;

    private BuffCastingVolleyOfIce m_CastingSilence;

    private BuffBase m_ActiveBuff;

    private StoneType[] m_AllStones;
    private int m_CurrentStonesCount;
    private Vector3 m_SpellDirection;

    public SpellVolleyOfIce(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_MaxStonesCount = GetValueForKey("count", json, baseJson).AsInt;
        m_Period = GetValueForKey("period", json, baseJson).AsFloat;
        m_InitialDelay = GetValueForKey("time", json, baseJson).AsFloat;

        // The buff lasts the delay plus one period per icicle, plus one more. For example, 1 s,
        // 0.5 s and 4 icicles give 1 + 0.5 * 5 = 3.5 s.
        m_CastingSilence = new BuffCastingVolleyOfIce(m_InitialDelay + m_Period * (m_MaxStonesCount + 1));
        m_CastingSilence.m_ShowIcon = false;
        m_AllStones = new StoneType[m_MaxStonesCount];
    }

    private void PlaceAllStones()
    {
        // The ring centre is 1.5 units above the caster.
        Vector3 center = m_Parent.GetLocalPosition() + m_Parent.m_Transform.up * 1.5f;

        float lastRotation = -UnnyNet.GetFrameNumber() * RotationSpeed;

        Vector3 x, z;
        OrientationHelper.CalculateOrientation(m_Parent.m_Transform.up, out x, out z);

        for (int i = 0; i < m_CurrentStonesCount; ++i)
        {
            // Slots are spaced by the maximum count even as icicles leave, so fired ones leave
            // gaps. With 4 icicles the slots sit 90 degrees apart, and each icicle faces outward.
            float angle = 2 * Mathf.PI * i / m_MaxStonesCount + lastRotation;
            Vector3 dir = x * (SmallBallsRadius * Mathf.Sin(angle)) + z * (SmallBallsRadius * Mathf.Cos(angle));
            m_AllStones[i].m_Transform.localPosition = center + dir;
            m_AllStones[i].m_Transform.LookAt(m_AllStones[i].m_Transform.localPosition + dir, m_Parent.m_Transform.up);
        }
    }

    protected override GameObject GetHitPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.FrostValleyIcicleExplosionNoSound, m_Parent.GetSkinForSpells());
    }

    protected override GameObject GetExplosionPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.FrostValleyIcicleExplosion, m_Parent.GetSkinForSpells());
    }

    protected override GameObject GetExplosionDirectedPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.FrostValleyIcicleExplosionDirected, m_Parent.GetSkinForSpells());
    }

    public override void PlayInstantDestruction(Transform trm, Vector3Short direction)
    {
        PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.FrostValleyIcicleDisappear, trm, m_Parent.GetSkinForSpells());
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = base.InsertParamsInLocalization(loc, player);

        loc = loc.Replace("[count]", m_MaxStonesCount.ToString());
        return loc;
    }

    public bool IsCasting()
    {
        return m_ActiveBuff != null && m_ActiveBuff.GetDuration() > 0;
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();
        m_CastingSilence.m_ParentSpell = this;
    }

    protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchBall(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
    {
        // The first shot falls due the initial delay after the current real time.
        m_Time = UnnyNet.m_LastRealtime + m_InitialDelay;
        m_CurrentStonesCount = m_MaxStonesCount;

        m_SpellDirection = touchPoint - playerPosition;

        for (int i = 0; i < m_MaxStonesCount; ++i)
        {
            m_AllStones[i].m_GameObject = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.FrostValleyIcicleFake, m_Parent.GetSkinForSpells());
            m_AllStones[i].m_Transform = m_AllStones[i].m_GameObject.transform;
        }

        PlaceAllStones();

        m_CastingSilence.SetDirection(m_SpellDirection);
        m_ActiveBuff = m_Parent.AddBuff(m_CastingSilence);

        // Returning null means no ball is fired here; real balls come only from confirmed
        // additional creations.
        return null;
    }

    protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
    {
        return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.FrostValleyIcicle, PrefabSpellsCommon.FrostValleyIcicleEnemy);
    }

    public override BaseObject.ErrorType IsSpellAdditionalInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint)
    {
        // An additional instantiation is allowed only while a request sent by UpdateSpell is
        // pending.
        return m_FromServer ? BaseObject.ErrorType.ERROR_NONE : BaseObject.ErrorType.SECONDARY_SPELL_INAPPROPRIATE;
    }

    public override bool CreateSpellAdditionalFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellAdditionalFromServer(creationTime, firstPoint, secondPoint))
            return false;

        m_FromServer = false;
        // The next due time is counted from the previous due time, not from now, so a late
        // confirmation does not shift later shots.
        m_Time += m_Period;

        if (m_CurrentStonesCount > 0)
        {
            base.LaunchBall(creationTime, firstPoint, secondPoint);
            m_CurrentStonesCount--;

            if (m_CurrentStonesCount == 0 && m_ActiveBuff != null)
            {
                m_ActiveBuff.StopAndRemoveBuff();
                m_ActiveBuff = null;
            }

            // The index is read after the decrement, so icicles are released from the highest slot
            // down.
            PrefabsBuffer.LetPrefabGo(m_AllStones[m_CurrentStonesCount].m_GameObject);
        }

        return true;
    }

    public override void UpdateSpell(float deltaTime)
    {
        base.UpdateSpell(deltaTime);

        // The timer moves only on confirmation, so a request is sent on each update until one is
        // confirmed.
        if (m_CurrentStonesCount > 0 && GetGameManager().IsResponsibleForDecisions() && UnnyNet.m_LastRealtime >= m_Time)
        {
            m_FromServer = true;
            m_Parent.SendSpellAdditionalRequest(this, m_Parent.GetLocalPosition(), m_Parent.GetLocalPosition() + m_SpellDirection);
        }

        PlaceAllStones();
    }


    public override void StopSpell()
    {
        base.StopSpell();

        for (int i = 0; i < m_CurrentStonesCount; i++)
        {
            PrefabsBuffer.LetPrefabGo(m_AllStones[i].m_GameObject);
        }

        // Zeroing the count stops UpdateSpell from sending further requests.
        m_CurrentStonesCount = 0;
    }
}
