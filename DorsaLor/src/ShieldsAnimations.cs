using UnityEngine;

/// <summary>
/// Shields animation - shields to animate (turn on/off).
/// </summary>
public class ShieldsAnimations : VisualAnimation
{
	/// <summary>
	/// Respective objects
	/// </summary>
	public GameObject[] m_ShieldObjects;
	/// <summary>
	/// Assumes the first five shield objects start active, since changes are applied relative to
	/// this count.
	/// </summary>
	private int m_ActiveShields = 5;

	/// <summary>
	/// Changes the shields count (turns on or off).
	/// </summary>
	/// <param name="count">New count.</param>
	public void ChangeShieldsCount (int count)
	{
		// The cap is Length - 1, so with 6 objects the count tops at 5 and index 5 is never
		// toggled here.
		count = Mathf.Clamp (count, 0, m_ShieldObjects.Length - 1);
		if(count > m_ActiveShields)
		{
			for(int i = m_ActiveShields; i < count; ++i)
			{
				m_ShieldObjects [i].SetActive (true);
			}
			m_ActiveShields = count;
		}
		else if(count < m_ActiveShields)
		{
			for(int i = count; i < m_ActiveShields; ++i)
			{
				m_ShieldObjects [i].SetActive (false);
			}
			m_ActiveShields = count;
		}
	}

	public void SetPosition (Vector3 pos, Quaternion rot)
	{
		m_Transform.localPosition = pos;
		m_Transform.localRotation = rot;
	}


}
