/*
 * Fires the archer's single arrow and, once a detonation spell is linked, keeps a bounded list of
 * planted arrows ordered by time. PrepareSpellForDetonation must run first; until then AddArrow
 * records nothing and arrow lifetimes stay unchanged. AddArrow appends an entry with an expiry
 * time, and UpdateSpell drops expired entries from the front. On the deciding side,
 * ActivateDetonation deals area damage and shows an explosion at each recorded arrow; it then
 * destroys the arrows and empties the list. CustomMessageReceived replays explosions at positions
 * carried in a message.
 */
using UnityEngine;
using SimpleJSONExt;
using DorsaLor.Mobs.Welrora.Sensor;

public class SpellArcherRangeAttack : SpellBallBaseFocus, IDetonation
{
    public const float DefaultArrowLifeTime = 4;

    /// <summary>
    /// Capacity of the pool; arrows added beyond it are not recorded.
    /// </summary>
    private const int MaxArrowsCount = 10;

    /// <summary>
    /// One planted arrow: what it is stuck in (null when it is not stuck in an object), its stored
    /// position, its expiry time and its area spell.
    /// </summary>
    class ArrowInfo
    {
        public BaseObject m_Parent;
        public Vector3 m_LocalPosition;
        public float m_DeathTime;
        public AreaSpellBase m_SpellBase;
    }

    int m_ArrowsCount = 0;
    SpellArcherDetonation m_DetonationSpell = null;
    ArrowInfo[] m_AllArrows = null;

    //##################################

    //##################################
    public SpellArcherRangeAttack(JSONClass json, JSONClass baseJson)
        : base(json, baseJson)
    {
        m_DamageType = DamageType.Physic;
        m_IcoType = PrefabUnsorted.IcoArcherRangeAttack;
    }

    //##################################
    protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
    {
        return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.ArcherOneArrow, 
            PrefabSpellsCommon.ArcherOneArrowEnemy);
    }

    //##################################
    public void IncreaseSpeed(float value)
    {
        // value is a fraction, so 0.2 turns a velocity of 10 into 12.
        m_Velocity += m_Velocity * value;

        // Velocity аркана увеличивается при апгрейде больших стрел
        SpellArcherMassArrows spell = m_Parent.GetSpellByType(SpellType.ArcherMassArrows) as SpellArcherMassArrows;

        if (spell != null)
            spell.m_Velocity += spell.m_Velocity * value;
    }

    //##################################
    protected override GameObject GetExplosionPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab((GetGameManager().IsMyFriend(m_Parent) ? (PrefabSpellsCommon.ArcherOneArrowBangStone) : (PrefabSpellsCommon.ArcherOneArrowBangStoneEnemy)), m_Parent.GetSkinForSpells());
    }

    //##################################
    protected override GameObject GetExplosionDirectedPrefab()
    {
        return GetExplosionPrefab();
    }

    //##################################
    protected override SpellTriggerBall CreateTriggerBall(PrefabBufferAdvanced.PrefabInfoBallObject obj)
    {
        SpellTriggerBall spell = base.CreateTriggerBall(obj);
        spell.m_SendPositionInsteadOfDirection = true;
        return spell;
    }

    //##################################
    protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchBall(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
    {
        PrefabBufferAdvanced.PrefabInfoBallObject info = base.LaunchBall(creationTime, playerPosition, touchPoint);

        // Lets the detonation spell decide how long each launched arrow lives.
        ChangeAnimationLifeTime(info.m_GameObject);

        return info;
    }

    //##################################

    //##################################
    protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        // The hit sound is spawned on the target's transform before the base applies damage.
        PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ArrowHitTargetSound, target.m_Transform, m_Parent.GetSkinForSpells());

        return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
    }

    //####################################
    public void PrepareSpellForDetonation(SpellArcherDetonation spell)
    {
        // The pool is allocated once with reusable entries, and m_ArrowsCount marks how many of
        // them are live.
        m_AllArrows = new ArrowInfo[MaxArrowsCount];

        for (int i = 0; i < m_AllArrows.Length; i++)
            m_AllArrows[i] = new ArrowInfo();

        m_DetonationSpell = spell;
    }

    //####################################
    public override void UpdateSpell(float deltaTime)
    {
        base.UpdateSpell(deltaTime);

        if (m_AllArrows != null)
        {
            // Only the front entry is checked, which relies on entries being added in order of
            // expiry. An expired front entry is moved to the end for reuse: [A,B,C] with A expired
            // becomes [B,C,A] and the count drops to 2.
            while ((m_ArrowsCount > 0) && (m_AllArrows[0].m_DeathTime <= UnnyNet.m_LastRealtime))
            {
                ArrowInfo info = m_AllArrows[0];

                for (int i = 0; i < m_ArrowsCount - 1; i++)
                    m_AllArrows[i] = m_AllArrows[i + 1];

                m_AllArrows[m_ArrowsCount - 1] = info;

                m_ArrowsCount--;
            }
        }
    }

    //####################################
    public void ActivateDetonation(ushort creationTime)
    {
        if (GetGameManager().IsResponsibleForDecisions() && m_ArrowsCount != 0)
        {
            for (int i = 0; i < m_ArrowsCount; i++)
            {
                // An arrow stuck in an object follows that object, so the object's current
                // position is used.
                Vector3 pos = (m_AllArrows[i].m_Parent == null) ? m_AllArrows[i].m_LocalPosition : m_AllArrows[i].m_Parent.GetLocalPosition();

                SpellCastArea.CastSpellAreaAtPoint(this, pos, m_DetonationSpell.m_Radius, 2);

                ExplodeArrowAtPoint(pos);
            }
        }

        // This cleanup runs whether or not this side makes decisions, so every side removes its
        // arrows.
        for (int i = 0; i < m_ArrowsCount; i++)
            m_AllArrows[i].m_SpellBase.ForceToDestroy();
        
        m_ArrowsCount = 0;
    }

    //##################################

    //##################################
    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();
    }

    //##################################
    void ExplodeArrowAtPoint(Vector3 pos)
    {
        if (GetGameManager().IsPointCloseToBeVisible(pos))
        {
            GameObject explosion = PrefabManager.GetInstantiatedPrefab((GetGameManager().IsMyFriend(m_Parent) ? (PrefabSpellsCommon.ArcherDetonationExplosion) : (PrefabSpellsCommon.ArcherDetonationExplosionEnemy)), m_Parent.GetSkinForSpells());
            explosion.transform.localPosition = pos;
        }
    }

    //##################################
    public override void CustomMessageReceived(params object[] arg)
    {
        base.CustomMessageReceived(arg);

        // arg[1] holds the count and the positions start at arg[2], so a count of 3 reads arg[2],
        // arg[3] and arg[4].
        int count = (int)arg[1];

        for (int i = 2; i <= count + 1; i++)
        {
            var vector = (Vector3Short)arg[i];
            var pos = vector.GetFloatVector();

            ExplodeArrowAtPoint(pos);
        }
    }

    //##################################
    protected void ChangeAnimationLifeTime(GameObject obj)
    {
        if (m_DetonationSpell != null)
        {
            // Logs an error instead of throwing when the arrow prefab lacks the component.
            AreaSpellArrow arrow = obj.GetComponent<AreaSpellArrow>();

            if (arrow != null)
                arrow.m_DestroyTime = (m_DetonationSpell == null ? DefaultArrowLifeTime : m_DetonationSpell.m_ArrowsLifeTime);
            else
                Debug.LogError("AreaSpellArrow wasn't found");
        }
    }

    //##################################
    public bool HasAnyArrows()
    {
        return m_ArrowsCount > 0;
    }

    public int GetArrowsCount()
    {
        return m_ArrowsCount;
    }

    //##################################
    public void AddArrow(BaseObject parent, Vector3 position, AreaSpellBase spellBase)
    {
        // Does nothing before PrepareSpellForDetonation has run or when the pool is full.
        if (m_AllArrows != null && m_ArrowsCount < MaxArrowsCount)
        {
            var info = m_AllArrows[m_ArrowsCount++];

            info.m_Parent = parent;
            info.m_LocalPosition = position;

            float lifetime = (m_DetonationSpell == null ? DefaultArrowLifeTime : m_DetonationSpell.m_ArrowsLifeTime);

            // Non-deciding sides expire arrows earlier, by the detonation spell's execution delay.
            if (GetGameManager().IsResponsibleForDecisions())
                info.m_DeathTime = UnnyNet.m_LastRealtime + lifetime;
            else
                info.m_DeathTime = UnnyNet.m_LastRealtime + lifetime - m_DetonationSpell.c_SpellExecutionDelay;

            info.m_SpellBase = spellBase;
        }
    }

};
