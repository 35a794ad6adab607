using UnityEngine;

/// <summary>
/// Silences the frost caster while the volley of ice is thrown and keeps it facing the throw; it
/// cannot be dispelled and ends the volley when removed.
/// </summary>
public class BuffCastingVolleyOfIce : BuffCastingSilence
{
	private Vector3 m_Direction;

	public BuffCastingVolleyOfIce(float duration)
		: base(duration)
	{
		m_IcoType = PrefabUnsorted.IcoFrostVolleyOfIce;
	}

	public void SetDirection(Vector3 direction)
	{
		m_Direction = direction;
	}

	public override void UpdateBuff(float deltaTime)
	{
		base.UpdateBuff(deltaTime);
		GameMobBase mob = m_Target as GameMobBase;
		if (mob != null && m_Direction != Vector3.zero)
		{
			mob.ForceOrientation(m_Direction);
		}
	}
}
