/*
 * Casts only while some available spell implementing ILastWord still has objects, and the same
 * check guards both gesture casts and instantiation. A confirmed cast calls ActivateLastWord on
 * every ILastWord spell, whether it has objects or not, with the cast's first point. A declined
 * one shows a purge effect at the caster that faces the second point.
 */
using UnityEngine;
using System.Collections.Generic;
using DorsaLor.Mobs.Welrora.Sensor;

public class SpellLastWord : ActiveSpell {
	public SpellLastWord(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson) {
	}

	BaseObject.ErrorType TryToCast()
	{
		List<ElementBase> spells = m_Parent.GetAvailableSpells();

		for (int i = 0; i < spells.Count; i++)
		{
			if (spells[i] is ILastWord && ((ILastWord)spells[i]).HasAnyObjects())
			{
				return BaseObject.ErrorType.None;
			}
		}

		return BaseObject.ErrorType.NoActiveItem;
	}

	public override bool CheckGesture(GameGestures.GestureTouch gesture)
	{		
		if (m_GestureType == gesture.type)
		{
			BaseObject.ErrorType error = TryToCast();

			if (error == BaseObject.ErrorType.None)
			{
				CreateSpell(gesture);
			}
			else
			{
				// A failed check reports its error to the UI; CheckGesture returns false on both
				// branches.
				GUIEventManager.OnSpellCastError(error);
			}
		}

		return false;
	}

	public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
	{
		vectorsWereChanged = false;
		return TryToCast();
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			m_Effect = PrefabManager.GetInstantiatedPrefab(GetGameManager().IsMyEnemy(m_Parent) ? PrefabSpellsCommon.EarthPurgeEnemy : PrefabSpellsCommon.EarthPurge, m_Parent.GetSkinForSpells());
			Transform transform = m_Effect.transform;
			transform.localPosition = m_Parent.GetLocalPosition();

			Vector3 distance = secondPoint - transform.localPosition;

			// The look target is the offset to the second point passed through
			// GetLookVectorProjection with the caster's up, which is also used as the effect's up.
			transform.LookAt(transform.localPosition + PhysicsManager.GetLookVectorProjection(distance, m_Parent.m_Transform.up), m_Parent.m_Transform.up);
			return false;
		}	

		List<ElementBase> spells = m_Parent.GetAvailableSpells();

		for (int i = 0; i < spells.Count; i++)
		{
			if (spells[i] is ILastWord)
			{
				((ILastWord)spells[i]).ActivateLastWord(creationTime, firstPoint);
			}
		}

		return true;
	}
}
