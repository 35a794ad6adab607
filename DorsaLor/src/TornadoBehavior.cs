/// <summary>
/// Moves a tornado forward at c_velocityX while it sways sideways by c_velocityY times the sine of
/// c_angle. It also spins its first child by m_angleRot degrees each frame. SetServerTime sets the
/// starting phase from a random value drawn with the server time.
/// </summary>
public class TornadoBehavior : UnityEngine.MonoBehaviour
{
	public float c_velocityX;

	public float c_velocityY;

	public float c_angle;

	public float m_angleRot;

	private UnityEngine.Transform m_Transform;

	private UnityEngine.Transform m_childTransform;

	private UnityEngine.Vector3 m_Displacement;

	private void Start()
	{
		m_Transform = transform;
		m_childTransform = m_Transform.GetChild(0);
	}

	public void SetServerTime(ushort time)
	{
		c_angle = (float)SunnyRandom.GetRandom(time) * (float)System.Math.PI * 2f;
	}

	private void Update()
	{
		m_Displacement = m_Transform.forward * UnityEngine.Time.deltaTime * c_velocityX;
		m_Displacement += m_Transform.right * UnityEngine.Time.deltaTime * c_velocityY * UnityEngine.Mathf.Sin(c_angle);
		m_Transform.Translate(m_Displacement, UnityEngine.Space.Self);
		if (m_childTransform != null)
		{
			m_childTransform.RotateAround(m_childTransform.position, m_childTransform.up, m_angleRot);
		}
		// The phase advances 2 radians per second, so one sway cycle takes about 3.14 seconds.
		c_angle += UnityEngine.Time.deltaTime * 2f;
	}
}
