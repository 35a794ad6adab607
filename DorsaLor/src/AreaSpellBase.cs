using System.Collections;
using UnityEngine;

/// <summary>
/// Scene object of a spell (area, ball, trap) that goes back to the prefab buffer when the spell
/// ends, m_DestroyTime after PrepareToDestroy so its effects can fade.
/// </summary>
public class AreaSpellBase : MonoBehaviour
{
	public Transform m_Transform;

	public bool m_Destroying;

	public float m_DestroyTime = 0.5f;

	protected virtual void Awake()
	{
		m_Transform = transform;
	}

	protected virtual void Start()
	{
	}

	/// <summary>
	/// Called when the object is taken from the buffer again.
	/// </summary>
	public virtual void PrepareToReuse()
	{
		StopAllCoroutines();
		m_Destroying = false;
	}

	/// <summary>
	/// The length of the area along its forward axis and so on; the collider takes it where it is a
	/// box.
	/// </summary>
	public virtual void ChangeSize(Vector3 size)
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
		{
			box.size = size;
		}
	}

	public virtual void PrepareToDestroy(SpellTrigger.DestroyType type = SpellTrigger.DestroyType.Normal, ushort instanceId = 0)
	{
		if (m_Destroying)
		{
			return;
		}
		m_Destroying = true;
		// An inactive object runs no coroutine, so it goes back at once.
		if (type == SpellTrigger.DestroyType.Instant || m_DestroyTime <= 0f || !gameObject.activeInHierarchy)
		{
			ForceToDestroy();
		}
		else
		{
			StartCoroutine(DestroyWithDelay());
		}
	}

	private IEnumerator DestroyWithDelay()
	{
		yield return new WaitForSeconds(m_DestroyTime);
		ForceToDestroy();
	}

	public void ForceToDestroy()
	{
		StopAllCoroutines();
		m_Destroying = false;
		PrefabsBuffer.LetPrefabGo(gameObject);
	}
}
