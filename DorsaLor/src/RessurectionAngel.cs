/*
 * Revives dead mobs near its position once per period, timed on synchronized server time so every
 * instance agrees when a cycle begins. Update turns server time into a cycle index and, on the
 * server, calls RessurectAll whenever that index moves forward. GetTimeLeft reports the time until
 * the next cycle. Scene save and load store the team and the linked portal by instance id.
 */
using System;
using UnityEngine;

/// <summary>
/// Bot ressurects mob after it's death
/// </summary>

public class RessurectionAngel : MonoBehaviour
{
	int m_LastRessurected = 0;

	public int m_RessurectionPeriod = 10;
	[NonSerialized]
	public int m_RessurectionRadius = 5;

	public BaseObject.MobTag m_TeamNumber;
	[NonSerialized]
	public Transform m_Transform;

	public ScenePortal m_Portal;

	protected GameManager m_MyGameManager;

	public virtual void InitWithGameManager(GameManager gm)
	{
		m_MyGameManager = gm;
	}

	public bool IsAngelActive()
	{
		// With no portal linked, the angel counts as always active.
		return m_Portal == null || m_Portal.IsPortalActive();
	}

	public virtual SimpleJSONExt.JSONNode SaveToSceneLoader()
	{
		SimpleJSONExt.JSONClass node = new SimpleJSONExt.JSONClass();
		node["class"] = GetType().ToString();
		node["team"].AsInt = (int) m_TeamNumber;
		if (m_Portal != null)
		{
			node["altar"].AsInt = m_Portal.transform.GetInstanceID();
		}
		return node;
	}

	public virtual void LoadFromSceneLoader(SimpleJSONExt.JSONClass node, SceneLoader loader)
	{
		m_TeamNumber = (BaseObject.MobTag) node["team"].AsInt;
		if (node.ContainsKey("altar"))
		{
			var altarGO = loader.GetGameObjectById(node["altar"].AsInt);
			if (altarGO != null)
			{
				m_Portal = altarGO.GetComponent<ScenePortal>();
			}
			else
			{
				Debug.LogError("Portal wasn't found " + node["altar"].AsInt);
			}
		}
	}

	protected virtual void Awake()
	{
		m_Transform = transform;
	}

	void RessurectAll()
	{
		// Both positions are taken relative to the game manager's transform, the same frame as the
		// mobs' local positions.
		var localPosition = m_Transform.position - m_MyGameManager.m_Transform.position;
		// Compared against squared distance, so no square root is needed. A radius of 5 gives 25.
		var sqRadius = m_RessurectionRadius*m_RessurectionRadius;

		foreach (var kvp in m_MyGameManager.m_AllMobs)
		{
			var mob = kvp.Value;
			if (!mob.IsDead())
			{
				continue;
			}

			float distance = (mob.GetLocalPosition() - localPosition).sqrMagnitude;
			if (distance <= sqRadius)
			{
				mob.RessurectObject(100);
			}
		}
	}

	public virtual float GetTimeLeft(BaseObject mob)
	{
		// Example: a period of 10, last cycle 3 and server time 35 s give 40 − 35 = 5 s left.
		return (m_LastRessurected+1)*m_RessurectionPeriod - UnnyNet.m_ServerTime*UnnyNet.OneSyncFrameTime();
	}


	protected virtual void Update()
	{
		int ressurection = (int)(UnnyNet.m_ServerTime*UnnyNet.OneSyncFrameTime()/m_RessurectionPeriod);
		// If server time goes backwards, the index drops below the stored one; resetting lets the
		// next advance be detected.
		if (ressurection < m_LastRessurected) //reset
		{
			m_LastRessurected = 0;
		}

		if (ressurection > m_LastRessurected)
		{
			if (GameManager.IsServer())
			{
				RessurectAll();
			}
			// The index is recorded on clients too, so cycles stay aligned with the server.
			m_LastRessurected = ressurection;
		}
	}
}
