/*
 * Rotates the child "Switch/Rotation" from its initial rotation by m_Angle over m_AnimTime while
 * the state is Active. It rotates back at the same rate otherwise. When m_ReturnTime is above 0.1,
 * Update sets the state back to None once that many seconds have passed since the last state
 * change.
 */
using UnityEngine;
using SimpleJSONExt;

public class SwitchAnimation : SoundPlayingAnimation {
	public Vector3  m_Angle = new Vector3(80, 0, 0);
	public float	m_AnimTime = 0.2f;	
	public float	m_ReturnTime   = 0.0f;
	
	private float				m_Time;
	private float				m_AllTime;
	private Transform			m_Rotation;
	private Quaternion			m_InitRotation;
	
	public override JSONClass SaveForSceneLoader()
	{
		JSONClass json = base.SaveForSceneLoader();
				
		json["qx"].AsFloat = m_Angle.x;
		json["qy"].AsFloat = m_Angle.y;
		json["qz"].AsFloat = m_Angle.z;
		json["t"].AsFloat  = m_AnimTime;
		json["time"].AsFloat  = m_ReturnTime;

		return json;
	}

	public override void LoadFromSceneLoader(JSONClass json, SceneLoader loader)
	{
		base.LoadFromSceneLoader(json, loader);

		m_Angle = new Vector3(json["qx"].AsFloat, json["qy"].AsFloat, json["qz"].AsFloat);
		m_AnimTime   = json["t"].AsFloat;
		m_ReturnTime = json["time"].AsFloat;
	}

	protected override void Start()
	{
		base.Start();
		
		m_Rotation = m_Transform.Find("Switch/Rotation");
		m_InitRotation = m_Rotation.localRotation;
	}
	
	protected override void StateWasChanged()
	{
		base.StateWasChanged();
		
		// The return delay restarts on every state change, so it counts from the latest
		// change; the animation timer restarts only when the switch becomes active.
		if (m_State == ObjectState.Active)
			m_Time = 0;
        m_AllTime = 0;
	}
		
	void Update()
	{
		if (m_Rotation == null)
			return;
		
        m_AllTime += Time.deltaTime;

		if (m_State == ObjectState.Active)
		{
			if (m_Time >= m_AnimTime)
			{
                // With m_AnimTime 0.2 and m_ReturnTime 2, the switch is fully turned at 0.2 s. It
                // drops to None at 2 s, and the else branch then unwinds it over 0.2 s.
                if (m_ReturnTime > 0.1f && m_AllTime >= m_ReturnTime)
                {
                    m_State = ObjectState.None;
                }

				return;
			}
			
			// Clamping makes the last frame land exactly on the full angle.
			m_Time = Mathf.Min(m_AnimTime, m_Time + Time.deltaTime);
			
			Quaternion q = m_InitRotation;
			
			// The fraction m_Time/m_AnimTime scales m_Angle linearly from zero up to the full
			// offset.
			q.eulerAngles += m_Angle*m_Time/m_AnimTime;
			m_Rotation.localRotation = q;
		}
		else if (m_Time > 0)
		{
			// Counts down to zero, mirroring the forward motion in reverse.
			m_Time = Mathf.Max(0, m_Time - Time.deltaTime);

			Quaternion q = m_InitRotation;
			
			q.eulerAngles += m_Angle*m_Time/m_AnimTime;
			m_Rotation.localRotation = q;
		}
	}
}
