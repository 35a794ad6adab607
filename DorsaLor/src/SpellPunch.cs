/*
 * A physical melee strike with a fixed radius of 5. A tap requests the cast only when the caster
 * holds no weapon. After server confirmation, the decision-making side casts a forward area and
 * every side plays a dust effect 1.5 units in front of the caster, aligned with the caster's up.
 */
using UnityEngine;

public class SpellPunch : SpellArea
{
	private const float RADIUS = 5f;

	public SpellPunch(int damage, float cooldown, float powerScale) : base(damage, cooldown, powerScale)
	{
		m_DamageType = DamageType.Physic;
		m_Radius = RADIUS;
	}

	public SpellPunch(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
	{
		m_DamageType = DamageType.Physic;
		m_Radius = RADIUS;
	}

	public override bool CheckGesture(GameGestures.GestureTouch gesture)
	{
		// The spell is ignored while the caster uses a weapon.
		if (m_Parent.DoYouUseWeapon()) return false;

		switch (gesture.type)
		{
			case GameGestures.GestureType.Tap:
				CreateSpell(gesture, true);
				break;
		}

		// Returns false even after a tap has created the spell.
		return false;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint)) return false;

		var gm = GetGameManager();
		if (gm.IsResponsibleForDecisions())
		{
			// The forward direction is the vector from the first point to the second, and 2 is the
			// cast flag.
			SpellCastArea.CastSpellForward(this, m_Parent.GetLocalPosition(), m_Radius, secondPoint - firstPoint, 2);
		}

		PlayDustAnimation(m_Parent.GetLocalPosition() + m_Parent.m_Transform.forward * 1.5f, m_Parent.m_Transform.up);
		return true;
	}

	private void PlayDustAnimation(Vector3 position, Vector3 up)
	{
		// The effect is instantiated with the caster's spell skin.
		GameObject go = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.MobMeleeEffect, m_Parent.GetSkinForSpells(), true);
		Transform t = go.transform;
		t.localPosition = position;
		t.up = up;
	}
}
