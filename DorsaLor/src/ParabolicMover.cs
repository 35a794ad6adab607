/*
 * Moves a pooled object along a parabola from a start point to a finish point in a fixed time,
 * with height measured along a chosen up vector. Init must run first: it sets the path and
 * registers the mover with the parent's game manager. The manager is then expected to call
 * UpdateMover. When the time runs out, UpdateMover invokes the explosion callback, returns the
 * object to PrefabsBuffer and unregisters it.
 */
using UnityEngine;

public class ParabolicMover : MonoBehaviour
{
	public delegate void EventCallBackHandler(ParabolicMover mover);

	public EventCallBackHandler m_ExplosionCallback;

	public ushort m_StartTime;

	protected Transform m_Transfrom;

	private Vector3 m_Start;

	private Vector3 m_UpVector;

	private float m_VecticalVelocity;

	private Vector3 m_HorizontalVelocity;

	private float m_Gravity;

	protected BaseObject m_Parent;

	private Vector3 m_FinishPoint;

	protected float m_CurrentTime;

	/// <summary>
	/// A value of -1 means no flight is running, so UpdateMover never finishes the mover; CleanUp
	/// restores it.
	/// </summary>
	protected float m_TotalTime = -1f;

	protected virtual void Awake()
	{
		m_Transfrom = base.transform;
	}

	public Vector3 GetUpVector()
	{
		return m_UpVector;
	}

	public void Init(Vector3 startP, Vector3 finishP, Vector3 up, float time, BaseObject parent, float gravityScale = 1f)
	{
		m_CurrentTime = 0f;
		m_Parent = parent;
		m_Start = startP;
		m_UpVector = up;
		m_Gravity = 10f * gravityScale;
		// Upward speed g*T/2 makes the height (v - g*t/2)*t return to zero at t = T. For example,
		// with gravity 10 and time 2, v is 10, the height is 5 at t = 1 and 0 at t = 2.
		m_VecticalVelocity = m_Gravity * time / 2f;
		Vector3 a = finishP - startP;
		m_HorizontalVelocity = a / time;
		m_FinishPoint = finishP;
		m_TotalTime = time;
		m_Parent.m_MyGameManager.AddParabolicMover(this);
	}

	public Vector3 GetCastPoint()
	{
		return m_FinishPoint;
	}

	public virtual void CleanUp()
	{
		m_TotalTime = -1f;
		PrefabsBuffer.LetPrefabGo(base.gameObject);
	}

	protected void PrepareToDestroy()
	{
		// The callback runs before CleanUp so that it still sees the mover before the object is
		// handed back to the buffer.
		if (m_ExplosionCallback != null)
		{
			m_ExplosionCallback(this);
		}
		CleanUp();
		m_Parent.m_MyGameManager.RemoveParabolicMover(this);
	}

	public virtual void UpdateMover()
	{
		m_CurrentTime += UnnyNet.m_LastDeltaTime;
		// The horizontal term covers the whole start-to-finish offset, so at t = T the object
		// reaches the finish point.
		m_Transfrom.localPosition = m_Start + m_HorizontalVelocity * m_CurrentTime + (m_VecticalVelocity - m_Gravity * m_CurrentTime / 2f) * m_CurrentTime * m_UpVector;
		if (m_TotalTime > 0f && m_CurrentTime >= m_TotalTime)
		{
			PrepareToDestroy();
		}
	}
}
