/*
 * Flies its object toward a point 1.5 units along the destination's up axis. Each frame it covers
 * the share deltaTime / remaining time of the remaining offset, so it arrives as the time runs
 * out. It finishes when less than one frame is left or when it comes within 1 unit. Finishing
 * raises the returned event and destroys the component.
 */
using UnityEngine;

public class ReturnBallEffect : MonoBehaviour
{
	public delegate void EventBallWasReturned(GameObject obj);

	private Transform m_Transform;

	public Transform m_Destination;

	public float m_ReturnTime;

	public EventBallWasReturned m_EventBallWasReturned;

	/// <summary>
	/// Set before every Destroy(this) call, so the OnDisable that Unity runs on destruction does
	/// not log an error.
	/// </summary>
	private bool m_Destroying;

	private void Start()
	{
		m_Transform = base.transform;
	}

	private void AnimationIsOver()
	{
		m_Destroying = true;
		if (m_EventBallWasReturned != null)
		{
			m_EventBallWasReturned(base.gameObject);
		}
		Object.Destroy(this);
	}

	private void OnDisable()
	{
		if (!m_Destroying)
		{
			Debug.LogError("Destroying ReturnBallEffect");
			m_Destroying = true;
			Object.Destroy(this);
		}
	}

	private void Update()
	{
		if (m_ReturnTime <= Time.deltaTime)
		{
			AnimationIsOver();
			return;
		}
		if (m_Destination != null)
		{
			Vector3 vector = m_Destination.position + m_Destination.up * 1.5f - m_Transform.position;
			float sqrMagnitude = vector.sqrMagnitude;
			if (sqrMagnitude <= 1f)
			{
				AnimationIsOver();
				return;
			}
			// For example, with 0.5 s left and a 0.1 s frame, the object moves one fifth of the
			// remaining offset.
			m_Transform.position += vector * Time.deltaTime / m_ReturnTime;
			m_ReturnTime -= Time.deltaTime;
		}
	}
}
