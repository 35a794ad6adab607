/*
 * A channelled return to the ship, built in code with a fixed 1 s cooldown and no icon. It is
 * refused while the caster cannot teleport. On server confirmation it adds the returning buff to
 * the caster. Damage, movement or another spell then stop the channel through SpellTiming on the
 * decision-making side.
 */
using UnityEngine;

public class SpellReturnToShip : SpellTiming, IGeneralSpell
{
	private BuffReturningToTheShip m_ReturnBuff;
	private float m_Duration;

	public SpellReturnToShip(float duration)
	{
		m_Duration = duration;
		m_SpellType = SpellType.ReturnToTheShip;
		c_CooldownSpell = 1.0f;

		m_ShowIcon = false;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();

		m_ReturnBuff = new BuffReturningToTheShip(m_Duration);
		m_ReturnBuff.m_ParentSpell = this;
		// One buff instance is created per parent change and reused by every cast.
		m_ReturnBuff.m_IcoType = PrefabUnsorted.IcoReturnToTheShip;
	}

	public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
	{
		if (!m_Parent.CanTeleport())
		{
			// The out parameter must be assigned on this early return too.
			vectorsWereChanged = false;
			return BaseObject.ErrorType.CantUseThisAbilityNow;
		}

		return base.IsSpellInstantiationAppropriate(ref FirstPoint, ref SecondPoint, out vectorsWereChanged);
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint)) return false;

		var b = m_Parent.AddBuff(m_ReturnBuff);
		if (GetGameManager().IsResponsibleForDecisions())
		{
			m_ActiveBuff = b;
			// The position that SpellTiming measures movement from is reset after the buff is
			// added.
			m_StartPosition = m_Parent.GetLocalPosition();
		}
		return true;
	}

	public override bool CheckGesture(GameGestures.GestureTouch gesture)
	{
		return false;
	}
}
