/*
 * While active, the parent is frozen as if stunned, its skinned meshes and info display are
 * hidden, and it moves at m_Speed on every update. Removal reverses the freeze and the hiding, and
 * the base class supplies the rest.
 */
using UnityEngine;

public class BuffShadowAttack : BuffImmune, ISilence {

	public float m_Speed;

	private Renderer[] m_Renderers;

	public BuffShadowAttack(float duration) : base (duration) {
		m_ShowIcon = false;
	}

	public override void AddBuff (System.Collections.Generic.List<BuffBase> buffList)
	{
		// The parent is expected to be a GameMobBase.
		GameMobBase mob = m_Parent as GameMobBase;
		mob.FreezeObjectBecauseOfStun ();

		// RemoveBuff re-enables the renderers captured here, so AddBuff must have run first.
		m_Renderers = mob.GetComponentsInChildren<SkinnedMeshRenderer> ();

		for (int i = 0; i < m_Renderers.Length; i++) 
		{
			m_Renderers[i].enabled = false;
		}

		m_Parent.HideInfo(true);

		base.AddBuff(buffList);
	}

	public override void UpdateBuff (float deltaTime)
	{
		base.UpdateBuff (deltaTime);

		m_Parent.FastMoving (m_Speed);
	}

	public override void RemoveBuff (System.Collections.Generic.List<BuffBase> buffList)
	{
		GameMobBase mob = m_Parent as GameMobBase;
		mob.UnfreezeObjectBecauseOfStun ();

		for (int i = 0; i < m_Renderers.Length; i++) 
		{
			m_Renderers[i].enabled = true;
		}

		m_Parent.HideInfo(false);

		base.RemoveBuff(buffList);
	}
}
