/*
 * Immunity buff that encases the target in ice. Attaching parents an ice prefab and an appear
 * effect to the target and hides the mob's renderer. Detaching releases the ice, shows the
 * renderer again and plays a disappear effect. The target is stunned at every update and stays
 * frozen from AddBuff until RemoveBuff.
 */
using UnityEngine;


public class BuffCrystalization : BuffImmune
{
	protected GameObject m_GameObj;
	private Renderer m_Renderer;

	public BuffCrystalization(float duration)
		: base(duration)
	{
	}

	protected virtual void MakeIceForBody()
	{
		m_GameObj = GetAppropriatePrefab(PrefabSpellsCommon.FrostCrystallization, PrefabSpellsCommon.FrostCrystallizationEnemy, m_Target.m_Transform);
		m_GameObj.transform.parent = m_Target.m_Transform;
		GameObject appearGV = GetInstantiatedPrefab(PrefabSpellsCommon.FrostCrystallizationAppear, m_Target.m_Transform);
		appearGV.transform.parent = m_Target.m_Transform;
		m_Renderer = (m_Target as GameMobBase).m_MobAnimation.GetComponent<Renderer>();
		m_Renderer.enabled = false;
	}

	protected virtual void RemoveIceFromBody()
	{
		// Reads m_Renderer, which only MakeIceForBody sets, so this must follow an attach; it also
		// ends crystalization when the mob's animation is a FrostAnimation.
		if (m_GameObj != null)
		{
			PrefabsBuffer.LetPrefabGo(m_GameObj);
			m_GameObj = null;
		}
		m_Renderer.enabled = true;
		m_Renderer = null;
		GetAppropriatePrefab(PrefabSpellsCommon.FrostCrystallizationDisappear, PrefabSpellsCommon.FrostCrystallizationDisappearEnemy, m_Target.m_Transform);
		FrostAnimation frostAnim = (m_Target as GameMobBase).m_MobAnimation as FrostAnimation;
		if (frostAnim != null)
		{
			frostAnim.StopCrystalization();
		}
	}

	protected override void AttachAnimation()
	{
		base.AttachAnimation();
		MakeIceForBody();
	}

	protected override void DetachAnimation()
	{
		base.DetachAnimation();
		RemoveIceFromBody();
	}

	public override void UpdateBuff(float deltaTime)
	{
		base.UpdateBuff(deltaTime);
		m_Target.StunObject();
	}

	public override void AddBuff(System.Collections.Generic.List<BuffBase> buffList)
	{
		base.AddBuff(buffList);
		m_Target.FreezeObjectBecauseOfStun();
	}

	public override void RemoveBuff(System.Collections.Generic.List<BuffBase> buffList)
	{
		base.RemoveBuff(buffList);
		m_Target.UnfreezeObjectBecauseOfStun();
	}
}
