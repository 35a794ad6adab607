/*
 * Raises a portal: m_Active goes from 0 (idle) to 1 on an Active command, then to 2 once the
 * portal is placed. While at 1 it spins at 30 degrees per second with height sin(π·t/5), peaking
 * at 1 after 2.5 s. At 5 s, back at 0, it moves m_PortalCube by (-3,0,3) from itself. A later Won
 * command for a player on a client requests leaving the scene.
 */
using UnityEngine;
using SimpleJSONExt;

public class PortalCreation : ScriptedBoss
{
	private short m_Active;
	private const float TimeToCreatePortal = 5.0f;
	private float m_CurrentTime;

	public GameObject m_PortalCube;

	public override bool IsDead ()
	{
		return true;
	}

	public override void ApplyCommand (BaseObject target, ObjectState newState)
	{
		base.ApplyCommand (target, newState);

		Debug.Log (">>>>ApplyCommand " + newState);

		if (newState == ObjectState.Active)
		{
			// Only the first Active command starts the sequence; repeats are ignored.
			if (m_Active == 0)
			{
				m_Active = 1;
			}
		}
		else if (newState == ObjectState.Won)
		{
			if (m_Active == 2 && !GameManager.IsServer ())
			{
				GamePlayer player = target as GamePlayer;
				if (player != null)
				{
					Debug.LogError (">>>>Complete!!! " + newState);
					target.m_MyGameManager.LeaveSceneRequest ();
				}
			}
		}
	}

	public override void UpdateObject (float deltaTime)
	{
		base.UpdateObject (deltaTime);

		if (m_Active == 1)
		{
			m_CurrentTime += deltaTime;

			m_Transform.Rotate (m_Transform.up * deltaTime * 30);

			Vector3 v = m_Transform.position;
			v.y = Mathf.Sin (Mathf.PI * m_CurrentTime / TimeToCreatePortal);
			m_Transform.position = v;

			if (m_CurrentTime >= TimeToCreatePortal)
			{
				Vector3 cameOutLoc = m_Transform.position + new Vector3(-3,0,3);
				m_PortalCube.transform.position = cameOutLoc;
				m_Active = 2;
			}
		}
	}

	//for SceneLoader
	public override JSONClass SaveToSceneLoader ()
	{
		var res = base.SaveToSceneLoader ();

		// The portal is saved as its transform's instance id and restored through the loader's id
		// lookup.
		res ["portal"].AsInt = m_PortalCube.transform.GetInstanceID ();

		return res;
	}

	public override void LoadFromSceneLoader (JSONClass json, SceneLoader loader)
	{
		base.LoadFromSceneLoader (json, loader);

		m_PortalCube = loader.GetGameObjectById (json ["portal"].AsInt);
	}
}
