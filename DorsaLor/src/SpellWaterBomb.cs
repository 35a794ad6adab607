/*
 * A heal-and-attack area spell that runs in two server-driven phases. While the base call returns
 * false, CreateSpellFromServer moves the caster to the first point, attaches an effect and shows a
 * warning. Once the base call returns true, it releases the effect and spawns the explosion. It
 * then casts the area on the deciding side and stuns the caster with the buff made in
 * ApplyParentChange. StopSpell tears down the cast phase if it is interrupted.
 */
using UnityEngine;
using SimpleJSONExt;
using DorsaLor;

public class SpellWaterBomb : SpellArea, IHealSpell
{
    /// <summary>
    /// Heal amount read from the hitpoints key. AddHealVal raises it, and it fills the [hitpoints]
    /// placeholder and the UI value.
    /// </summary>
    private int     m_HealVal;
	private BuffCastingStun m_Stun;

    /// <summary>
    /// Warning object from the cast phase. StopSpell releases it, but it is only set to null once
    /// the spell fires.
    /// </summary>
    GameObject m_Warning;

    public SpellWaterBomb(JSONClass json, JSONClass baseJson)
        : base(json, baseJson)
    {
        m_HealVal = ElementBase.GetValueForKey("hitpoints", json, baseJson).AsInt;
        m_Radius = ElementBase.GetValueForKey("radius", json, baseJson).AsFloat;
    }

    protected override void ApplyParentChange()
    {
		// One-second stun applied to the caster when the bomb goes off. It must exist before
		// CreateSpellFromServer reaches its success branch.
		m_Stun = new BuffCastingStun(1f);
		m_Stun.m_ParentSpell = this;
    }

    protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
        SpellWaterBall.ApplyHealEffect(target, this);

        // A non-zero server value wins over the local heal; with server value 0 and m_HealVal 40,
        // the heal is 40. AddHitPoints takes damage by ref, so the synced value is whatever it
        // leaves.
        int damage = damageFromServer > 0 ? damageFromServer : m_HealVal;
		target.AddHitPoints(this, ref flag, ref damage, true);

        return SyncEffectOnTargetFriend(target, flag, (ushort)damage);
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Attack | SpellClass.Heal;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		bool result = base.CreateSpellFromServer(creationTime, firstPoint, secondPoint);
		if (!result)
		{
			// The effect is created only once per cast, even if this phase is repeated by the
			// server.
			if (m_Effect == null)
			{
				//-- first put caster to block position
				m_Parent.SetLocalPosition(firstPoint);

				m_Effect = GetAppropriatePrefab(
				  PrefabSpellsCommon.WaterBombEffect,
				  PrefabSpellsCommon.WaterBombEffectEnemy);

				Transform effectTransform1 = m_Effect.transform;
				effectTransform1.SetParent(m_Parent.m_Transform);
				effectTransform1.localPosition = Vector3.zero;
				effectTransform1.localRotation = Quaternion.identity;
			}

			m_Warning = SpellsWarnings.MakeSpellWarning(this, firstPoint, m_Parent.m_Transform.up, c_SpellExecutionDelay, m_Parent, true);
		}

		if (result)
		{
            GameManager gameManager = GetGameManager();

			if (m_Effect != null)
			{
				if (m_Effect.activeSelf)
				{
					PrefabsBuffer.LetPrefabGo(m_Effect);
				}
				m_Effect = null;
			}

			m_Warning = null;

            GameMobBase mob = m_Parent as GameMobBase;
			if (mob != null)
			{
				mob.StopSpellAnimation(m_SpellType);
			}

			//-- explosion and heal -> begin
			GameObject explosion1 = GetAppropriatePrefab(
				PrefabSpellsCommon.WaterBombExplosion,
				PrefabSpellsCommon.WaterBombExplosionEnemy);

			Transform explosionTransform1 = explosion1.transform;
			explosionTransform1.SetParent(gameManager.m_Spells);
			explosionTransform1.localPosition = m_Parent.GetLocalPosition();
			explosionTransform1.localRotation = m_Parent.m_Transform.localRotation;

			if (gameManager.IsResponsibleForDecisions())
			{
				// Only the side that makes decisions applies the area at the caster's position;
				// other clients only show the explosion.
				SpellCastArea.CastSpellAreaAtPoint(this, m_Parent.GetLocalPosition(), 3);
			}

			m_Parent.AddBuff(m_Stun);
			//-- end
		}

		return result;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = base.InsertParamsInLocalization(loc, player);
		loc = loc.Replace("[hitpoints]", m_HealVal.ToString());

		return loc;
	}

	public bool IsCasting()
    {
        return m_ExecutionDelayInfo.m_Casting;
    }

    public override void StopSpell()
    {
        // Has no effect unless the cast phase is running, so calling it after the bomb went off
        // changes nothing.
        if (m_ExecutionDelayInfo.m_Casting)
        {
            m_ExecutionDelayInfo.m_Casting = false;

            if (m_Effect != null)
            {
                if (m_Effect.activeSelf)
                {
                    // An effect with an area component is left to run its own teardown; otherwise
                    // it goes straight back to the pool.
                    AreaSpellBaseClient areaSpell = m_Effect.GetComponentInChildren<AreaSpellBaseClient>();
                    if (areaSpell != null)
                    {
                        areaSpell.PrepareToDestroy(SpellTrigger.DestroyType.Normal);
                    }
                    else
                    {
                        PrefabsBuffer.LetPrefabGo(m_Effect);
                    }
                }
                // Cleared even when inactive, so a later cast builds a fresh effect.
                m_Effect = null;
            }

            if (m_Warning != null)
            {
                if (m_Warning.activeSelf)
                {
                    PrefabsBuffer.LetPrefabGo(m_Warning);
                }

                m_Warning = null;
            }

            GameMobBase mob = m_Parent as GameMobBase;
            if (mob != null)
            {
                mob.StopSpellAnimation(m_SpellType);
            }
        }
    }

    public void AddHealVal(int healVal)
    {
        m_HealVal += healVal;
    }

    public int GetHealVal()
    {
        return m_HealVal;
    }

    public override float GetHitpointForUI()
    {
        return GetHealVal();
    }
}
