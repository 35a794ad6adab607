/*
 * Rains hail pieces onto random points around this object and drops each one 10 units over 0.5
 * seconds, spawning at most one piece per frame. When a piece's fall time runs out, it goes back
 * to the pool, and if this object's position is visible an explosion effect is left under it.
 * Start must run before Update so the skin and cached transform are set. PrepareToDestroy stops
 * new spawns while pieces already falling finish; PrepareForReuse resumes spawning on the next
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class FrostHailParts : MonoBehaviour
{
	private class Part
	{
		public GameObject m_Object;

		public float m_TimeLeft;
	}

	private const float FallingHeight = 10f;

	private const float FallingTime = 0.5f;

	public float m_Period = 0.5f;

	public float m_Radius = 6f;

	[System.NonSerialized]
	public BaseObject m_Parent;

	private float m_TimeLeft;

	private List<Part> m_ActiveParts = new List<Part>();

	private string m_SkinNumber;

	private Transform m_Transform;

	private bool IsDestroying;

	private GameObject m_Prefab => PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.FrostHailPart, m_SkinNumber);

	private void Start()
	{
		m_SkinNumber = ((m_Parent == null) ? null : m_Parent.GetSkinForSpells());
		m_Transform = base.transform;
	}

	public void PrepareToDestroy()
	{
		IsDestroying = true;
	}

	public void PrepareForReuse()
	{
		IsDestroying = false;
		m_TimeLeft = 0f;
	}

	private void Update()
	{
		m_TimeLeft -= Time.deltaTime;
		for (int i = 0; i < m_ActiveParts.Count; i++)
		{
			m_ActiveParts[i].m_TimeLeft -= Time.deltaTime;
			if (m_ActiveParts[i].m_TimeLeft <= 0f)
			{
				if (GameManager.GetGameManager().IsPointVisible(m_Transform.localPosition))
				{
					m_ActiveParts[i].m_Object.transform.position = m_ActiveParts[i].m_Object.transform.position - m_Transform.up * m_ActiveParts[i].m_TimeLeft * FallingHeight / FallingTime;
					GameObject instantiatedPrefab = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.FrostHailPartExpl, m_ActiveParts[i].m_Object.transform, m_SkinNumber);
					instantiatedPrefab.transform.parent = m_Transform;
				}
				// Releases the piece, then steps i back so the element that RemoveAt shifted into
				// this slot is not skipped.
				PrefabsBuffer.LetPrefabGo(m_ActiveParts[i].m_Object);
				m_ActiveParts.RemoveAt(i);
				i--;
			}
			else
			{
				m_ActiveParts[i].m_Object.transform.position = m_ActiveParts[i].m_Object.transform.position - m_Transform.up * Time.deltaTime * FallingHeight / FallingTime;
			}
		}
		// m_TimeLeft starts at zero, so the first piece spawns on the first Update and then once
		// every m_Period seconds.
		if (!(m_TimeLeft > 0f) && !IsDestroying)
		{
			m_TimeLeft = m_Period;
			Part item = new Part
			{
				m_TimeLeft = FallingTime,
				m_Object = m_Prefab
			};
			item.m_Object.transform.parent = m_Transform;
			item.m_Object.transform.localRotation = Quaternion.identity;
			float angle = Random.value * Mathf.PI * 2f;
			// The distance falls between 0.1 and 1 times m_Radius, which is 0.6 to 6 units by
			// default; the angle is uniform around the up axis.
			float distance = (0.1f + 0.9f * Random.value) * m_Radius;
			item.m_Object.transform.position = m_Transform.position + m_Transform.up * FallingHeight + (m_Transform.right * Mathf.Sin(angle) + m_Transform.forward * Mathf.Cos(angle)) * distance;
			m_ActiveParts.Add(item);
		}
	}
}
