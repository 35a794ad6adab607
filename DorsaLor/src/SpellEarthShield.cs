/*
 * A buff-on-caster spell that gives a shield buff and stuns each enemy it affects. Once the server
 * confirms a cast, it asks the caster's EarthBalls spell, if the caster has one, to make big
 * stones within the configured radius. It also holds a SpellLavaBall built from the same JSON,
 * which shares this spell's caster and spell type.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.Sensor;

public class SpellEarthShield : SpellApplyBuffOnParent, ILavaSpells{

	public SpellLavaBall m_LavaSpell;
	private BuffEarthShield m_BuffShield;
	private float m_StunDuration;
	private float m_Radius;
	private DebuffStun m_StunEffect;

	public SpellEarthShield(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson) {
		m_StunDuration = GetValueForKey("time", json, baseJson).AsFloat;
		m_Radius = GetValueForKey("radius", json, baseJson).AsFloat;
		m_DamageType = DamageType.Physic;

		m_LavaSpell = new SpellLavaBall(json, baseJson);
	}

	public ElementBase GetLavaSpell()
	{
		return m_LavaSpell;
	}
		
	public override void CastSpell(BaseObject target, Intellect intellect)
	{
		m_Parent.SendSpellRequest(this, m_Parent.GetLocalPosition(), target.GetLocalPosition());
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();

		m_Buff = new BuffEarthShield(m_Duration);
		m_Buff.m_ParentSpell = this;

		m_StunEffect = new DebuffStun(m_StunDuration);
		m_StunEffect.m_ParentSpell = this;

		// The lava spell is bound only when it has no parent yet, so later parent changes leave it
		// on the first caster.
		if (m_LavaSpell.m_Parent == null)
		{
			m_LavaSpell.m_Parent = m_Parent;
			m_LavaSpell.m_SpellType = m_SpellType;
		}
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		// The stun goes on before the base effect is applied; it stays null until
		// ApplyParentChange has run.
		if (m_StunEffect != null)
		{
			target.AddBuff(m_StunEffect);
		}

		return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}

		SpellEarthBalls spellEB = m_Parent.GetSpellByType(SpellType.EarthBalls) as SpellEarthBalls;
		if (spellEB != null)
		{
			spellEB.CreateBigStones(this, creationTime, m_Radius);
		}

		return true;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		// The [time] placeholder is filled only when this spell's parent type is EarthShield
		// itself.
		if (m_ParentId == SpellType.EarthShield)
		{
			loc = loc.Replace("[time]", m_StunDuration.ToString());
		}
		return base.InsertParamsInLocalization(loc, player);
	}
}
