/*
 * Each state change reloads m_Time to m_AnimTime. While Active, Update moves the object by
 * m_DeltaMove spread over m_AnimTime seconds. Position is only ever added to, so each later
 * activation moves the object by another full m_DeltaMove.
 */
using UnityEngine;
using SimpleJSONExt;

public class WoodBridgeTrap : SoundPlayingAnimation {
	public Vector3  m_DeltaMove = new Vector3(0, -0.1f, 0);
	public float	m_AnimTime = 0.2f;	
	
	float m_Time = 0;
	
	public override JSONClass SaveForSceneLoader()
	{
		JSONClass json = base.SaveForSceneLoader();
				
		json["px"].AsFloat = m_DeltaMove.x;
		json["py"].AsFloat = m_DeltaMove.y;
		json["pz"].AsFloat = m_DeltaMove.z;

		json["t"].AsFloat  = m_AnimTime;

		return json;
	}
	
	public override void LoadFromSceneLoader(JSONClass json, SceneLoader loader)
	{
		base.LoadFromSceneLoader(json, loader);

		m_DeltaMove = new Vector3(json["px"].AsFloat, json["py"].AsFloat, json["pz"].AsFloat);
		m_AnimTime   = json["t"].AsFloat;
	}

	protected override void Start()
	{
		base.Start();
	}
	
	protected override void StateWasChanged()
	{
		base.StateWasChanged();
		
		// Every state change, inactive ones included, restarts the move budget.
		m_Time = m_AnimTime;
	}
		
	void Update()
	{
		if (m_State != ObjectState.Active || m_Time <= 0)
			return;

		// Clamping the last step keeps the total move at exactly m_DeltaMove. With m_AnimTime 0.2
		// and 0.15 s frames, the steps are 0.15 and 0.05.
		float dt = Mathf.Min(m_Time, Time.deltaTime);
		m_Time -= Time.deltaTime;

		m_Transform.position += (m_DeltaMove * dt / m_AnimTime);
	}
	
}
