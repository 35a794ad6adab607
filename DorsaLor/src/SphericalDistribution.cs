/// <summary>
/// Grows the object's scale uniformly by c_Velocity per second each frame, with no upper bound.
/// </summary>
public class SphericalDistribution : Distribution
{
	protected void Update()
	{
		UnityEngine.Vector3 localScale = m_Transform.localScale + UnityEngine.Vector3.one * c_Velocity * UnityEngine.Time.deltaTime;
		m_Transform.localScale = localScale;
	}
}
