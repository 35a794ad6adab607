/// <summary>
/// Besides removing slows, strips immobilize and stun effects from its target when applied, and
/// clears those debuffs again on every update while it lasts. The spawned effect is kept so that
/// detaching can end it.
/// </summary>
public class BuffWarriorHymn : BuffRemoveSlow
{
	private ObjDestructionWithEffect m_Destr;

	public BuffWarriorHymn(float duration)
		: base(duration)
	{
	}

	public override void UpdateBuff(float deltaTime)
	{
		base.UpdateBuff(deltaTime);
		m_Target.SetStunDebuffsRemove();
		m_Target.SetImmobilizeDebuffsRemove();
	}

	public override void AddBuff(System.Collections.Generic.List<BuffBase> buffList)
	{
		base.AddBuff(buffList);
		m_Target.RemoveImmobilizeEffects();
		m_Target.RemoveStunEffects();
	}

	protected override void AttachAnimation()
	{
		base.AttachAnimation();
		UnityEngine.GameObject gameObject = InstantiatedPrefabAtParent(PrefabSpellsCommon.WarriorHymnEffect);
		if (gameObject != null)
		{
			m_Destr = gameObject.GetComponent<ObjDestructionWithEffect>();
		}
	}

	protected override void DetachAnimation()
	{
		base.DetachAnimation();
		if (m_Destr != null)
		{
			// A zero delay ends the effect now. Clearing the field stops a later detach from
			// touching it again.
			m_Destr.StartCalculation(0f);
			m_Destr = null;
		}
	}
}
