/// <summary>
/// Raises a target's maximum hit points by a percentage for a set time, and on removal takes back
/// exactly the amount it added. AddBuff works out the bonus from the current maximum and stores it,
/// so RemoveBuff subtracts the same integer even if the maximum changed in between. AttachAnimation
/// spawns an effect and starts a coroutine that grows the target's model to 1.2 scale over half a
/// second. DetachAnimation starts the matching shrink.
/// </summary>
public class BuffIncMaxHP : BuffBase
{
	private int m_IncHPPerc;

	private int m_LastHPIncreased;

	private const float SizeIncrease = 0.2f;

	private const float TimeToIncreaseSize = 0.5f;

	public BuffIncMaxHP(int percentage, float duration)
	{
		m_IncHPPerc = percentage;
		SetDuration(duration);
	}

	public override void AddBuff(System.Collections.Generic.List<BuffBase> buffList)
	{
		base.AddBuff(buffList);
		// Integer division truncates: 150 max HP at 25 percent gives 37, not 37.5. Storing the
		// value keeps removal symmetric.
		m_LastHPIncreased = m_Target.MaxHitPoints * m_IncHPPerc / 100;
		m_Target.MaxHitPoints += m_LastHPIncreased;
	}

	public override void RemoveBuff(System.Collections.Generic.List<BuffBase> buffList)
	{
		base.RemoveBuff(buffList);
		m_Target.MaxHitPoints -= m_LastHPIncreased;
	}

	private System.Collections.IEnumerator IncreaseSize(UnityEngine.Transform trm)
	{
		float timeleft = 0f;
		bool q = true;
		while (q)
		{
			timeleft += UnnyNet.m_LastDeltaTime;
			if (timeleft >= TimeToIncreaseSize)
			{
				timeleft = TimeToIncreaseSize;
				q = false;
			}
			// Scale rises linearly from 1 to 1 + SizeIncrease, so at timeleft 0.25 it is 1.1.
			// Clamping timeleft on the last step makes the final frame land exactly on 1.2.
			trm.localScale = UnityEngine.Vector3.one * (1f + timeleft / TimeToIncreaseSize * SizeIncrease);
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
	}

	private System.Collections.IEnumerator DecreaseSize(UnityEngine.Transform trm)
	{
		float timeleft = 0.5f;
		bool q = true;
		while (q)
		{
			timeleft -= UnnyNet.m_LastDeltaTime;
			if (timeleft <= 0f)
			{
				timeleft = 0f;
				q = false;
			}
			// Mirror of IncreaseSize: scale falls from 1.2 and ends exactly at 1 once timeleft
			// clamps to zero.
			trm.localScale = UnityEngine.Vector3.one * (1f + timeleft / 0.5f * SizeIncrease);
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
	}

	protected override void AttachAnimation()
	{
		base.AttachAnimation();
		InstantiatedPrefabAtParent(PrefabSpellsCommon.Warrior_LastStand, PrefabSpellsCommon.Warrior_LastStandEnemy, m_Target.m_Transform);
		// The effect prefab is attached either way, but the size change runs only when the target
		// has a separate model transform.
		if (m_Target.m_TrsRealGameObject != null)
		{
			m_Target.StartCoroutine(IncreaseSize(m_Target.m_TrsRealGameObject));
		}
	}

	protected override void DetachAnimation()
	{
		base.DetachAnimation();
		if (m_Target.m_TrsRealGameObject != null)
		{
			m_Target.StartCoroutine(DecreaseSize(m_Target.m_TrsRealGameObject));
		}
	}
}
