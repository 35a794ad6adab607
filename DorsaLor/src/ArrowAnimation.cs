/*
 * Stretches this object into a trail between its parent's current position and a lagging tail
 * point, capped at m_MaxSize, and shrinks it away after PrepareToDestroy. Awake records the parent
 * and the starting local pose. The first Update calls Activate, and every Update passes either the
 * live parent position or the frozen destroy position to UpdateSize. Reset restores the parent and
 * the pose so a pooled instance starts over.
 */
using UnityEngine;

/// <summary>
/// Arrow destruction animation.
/// </summary>
public class ArrowAnimation : VisualAnimation
{
	/// <summary>
	/// Maximum length of animation (can increase).
	/// </summary>
	public float m_MaxSize = 5;
	private Transform m_ParentTransform;
	private Vector3 m_LastPosition;
	private Vector3 m_Delta;
	private Vector3 m_LocalPosition;
	private Quaternion m_InitRotation;
	private bool m_NeedToActivate;
	private bool m_Destroying;
	private Vector3 m_DestroyPosition;

	protected override void Awake ()
	{
		base.Awake ();
		m_ParentTransform = m_Transform.parent;
		m_LocalPosition = m_Transform.localPosition;
		m_InitRotation = m_Transform.localRotation;
		m_NeedToActivate = true;
	}

	void Activate ()
	{
		m_NeedToActivate = false;
		m_LastPosition = m_ParentTransform.position;
		// World-space offset from the parent, taken once per activation and added back when the
		// trail is positioned.
		m_Delta = m_Transform.position - m_ParentTransform.position;
	}

	/// <summary>
	/// Prepares the animation to destroy - removes parents and disables length increasing.
	/// </summary>
	public void PrepareToDestroy()
	{
		m_Destroying = true;
		m_DestroyPosition = m_ParentTransform.position;
		// Detaching stops the trail from following the parent while it shrinks toward
		// m_DestroyPosition.
		m_Transform.parent = null;
	}

	/// <summary>
	/// Prepares the animation to reuse (used in <see cref="PrefabsBuffer"/>).
	/// </summary>
	public void Reset()
	{
		m_Destroying = false;
		m_NeedToActivate = true;
		m_Transform.parent = m_ParentTransform;
		m_Transform.localPosition = m_LocalPosition;
		m_Transform.localRotation = m_InitRotation;
		this.enabled = true;
	}

	void UpdateSize (Vector3 p)
	{
		// The direction points from the head back to the tail, and its length is the current trail
		// length.
		Vector3 newDirection = m_LastPosition - p;
		float newSize = newDirection.magnitude;
		newDirection.Normalize ();

		if(m_Destroying)
		{
			// The trail shrinks by 30 units per second, so a length of 3 is gone after about 0.1
			// s.
			float speed = Time.deltaTime * 30;
			newSize -= speed;
			if(newSize <= 0.01f)
			{
				newSize = 0;
				this.enabled = false;
				// Reattaching here means Reset finds the object under its parent again.
				m_Transform.parent = m_ParentTransform;
			}
			m_LastPosition = p + newDirection * newSize;
		}

		// The tail is dragged along so that it stays at most m_MaxSize behind. If the head moved 7
		// away with a maximum of 5, the tail ends up 5 behind the head.
		if(newSize > m_MaxSize)
		{
			newSize = m_MaxSize;
			m_LastPosition = p + newDirection * newSize;
		}

		Vector3 scale = m_Transform.localScale;
		scale.x = newSize;
		m_Transform.localScale = scale;

		// Puts the object at the midpoint between head and tail, shifted by m_Delta, while scale.x
		// carries the length.
		m_Transform.position = p + (newSize / 2 * newDirection) + m_Delta;
	}

	void Update ()
	{
		if(m_NeedToActivate)
		{
			Activate ();
		}

		if(m_Destroying)
		{
			UpdateSize (m_DestroyPosition);
		}
		else
		{
			UpdateSize (m_ParentTransform.position);
		}
	}

}
