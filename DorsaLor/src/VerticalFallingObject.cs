/// <summary>
/// Drops a child object straight down in its parent's frame, from a given height to the origin,
/// over a given time measured in real time. Once progress passes 1, it swaps the falling object for
/// the explosion effect, reports the landing position through m_ObjectLanded, and starts
/// destruction after m_DestroyTime. OnDisable restores both children so the instance can be reused.
/// </summary>
public class VerticalFallingObject : ObjDestructionWithStart
{
	public UnityEngine.GameObject m_MyGameObject;

	public UnityEngine.GameObject m_ExplosionEffect;

	public float m_DestroyTime;

	private UnityEngine.Transform m_Transform;

	private UnityEngine.Transform m_FallingTransform;

	private bool m_Falling;

	private float m_Time;

	private UnityEngine.Vector3 m_FallFrom;

	public System.Action<UnityEngine.Vector3> m_ObjectLanded;

	private float m_Duration;

	private void Awake()
	{
		m_Transform = base.transform;
		m_FallingTransform = m_MyGameObject.transform;
	}

	public void PrepareFallingObject(UnityEngine.Vector3 pos, UnityEngine.Vector3 up, float distance, float duration)
	{
		m_Duration = duration;
		m_Transform.localPosition = pos;
		m_FallingTransform.localPosition = (m_FallFrom = new UnityEngine.Vector3(0f, distance, 0f));
		m_Time = UnnyNet.m_LastRealtime;
		m_Falling = true;
		// The root is turned to the given up axis, so the fall from (0, distance, 0) runs along
		// it.
		m_Transform.up = up;
	}

	private System.Collections.IEnumerator WaitAndFall(float duration)
	{
		yield return new UnityEngine.WaitForSeconds(duration);
		StartCalculation(m_DestroyTime);
		if (m_ObjectLanded != null)
		{
			m_ObjectLanded(m_Transform.localPosition);
		}
	}

	private void OnDisable()
	{
		// Resets to the look before landing, so a reused instance starts visible and without the
		// explosion.
		m_MyGameObject.SetActive(value: true);
		m_ExplosionEffect.SetActive(value: false);
	}

	private void Update()
	{
		if (m_Falling)
		{
			// Progress runs from 0 to 1. With duration 2 and 1 second elapsed it is 0.5, which
			// puts the object halfway down.
			float num = (UnnyNet.m_LastRealtime - m_Time) / m_Duration;
			// The comparison is strict: at exactly 1 the object sits at the origin and lands on a
			// later frame.
			if (num > 1f)
			{
				m_ExplosionEffect.SetActive(value: true);
				m_MyGameObject.SetActive(value: false);
				if (m_ObjectLanded != null)
				{
					m_ObjectLanded(m_Transform.localPosition);
				}
				StartCalculation(m_DestroyTime);
				m_Falling = false;
			}
			else
			{
				m_FallingTransform.localPosition = UnityEngine.Vector3.Lerp(m_FallFrom, UnityEngine.Vector3.zero, num);
			}
		}
	}
}
