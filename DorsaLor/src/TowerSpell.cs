/*
 * A building that casts on a server-driven timer. Each fixed tick, the server counts down
 * m_NextAttackTime. When it runs out, CastSpell runs the cast locally through SCSpell and
 * broadcasts ServerCastSpell with the same server time. Clients replay it through ApplyMessage, so
 * every side calls CastSpellFromServer with one creation time. Subclasses fill in that method.
 * Fire points are offsets in the tower's own axes and round-trip through the scene loader JSON
 * under "points".
 */
using UnityEngine;

using SimpleJSONExt;

/// <summary>
/// Баззовый класс для всех нападающих зданий.
/// </summary>
public class TowerSpell : BuildingBase
{
	/// <summary>
	/// Seconds left until the next server cast. At zero or below, a cast fires on the next tick.
	/// </summary>
	public float				m_NextAttackTime;
	public float				m_AttackCooldown	= 2f;
	public float				m_RandomCooldown	= 1f;

	public Vector3[]			m_FirePoints		= null;

	protected Vector3 GetPointInLocalMatrix(Vector3 point)
	{
		// Maps x to right, y to up and z to forward. For example, (1, 0, 2) becomes right +
		// 2·forward in world orientation.
		return point.z * m_Transform.forward + point.x * m_Transform.right + point.y * m_Transform.up;
	}
	
	// not called in the build
	private void OnDrawGizmosSelected()
	{
		Gizmos.color			= Color.red;
		if (m_FirePoints == null)
		{
			return;
		}
		
		for(int i = 0 ; i < m_FirePoints.Length; ++i)
		{
			Vector3	point		= GetPointInLocalMatrix(m_FirePoints[i]);
			// Drops the up component, leaving the horizontal direction outward from the tower
			// centre through the point.
			Vector3	direction	= point - Vector3.Dot(point, transform.up) * transform.up;
			direction.Normalize();
			Gizmos.DrawRay(transform.position + point, direction);
		}
	}

	public override bool InitObject()
	{
		if (!base.InitObject())
		{
			return false;
		}

		// Only the server assigns the network view id that the RPC broadcast relies on.
		if (GameManager.IsServer())
		{
			UnnyNet.AssignNetViewId(this);
		}

		return true;
	}

	/// <summary>
	/// Ориентация к этой башне не применяется.
	/// </summary>
	public override void ApplyOrientation()
	{
	}

	/// <summary>
	/// Вызов врассылки.
	/// </summary>
	protected virtual void CastSpellFromServer(ushort creationTime)
	{
	}

	protected void SCSpell(ushort creationTime)
	{
		CastSpellFromServer(creationTime);
	}

	protected virtual void CastSpell()
	{
		// The local cast and the broadcast share one UnnyNet.m_ServerTime value, so all sides
		// stamp the cast identically.
		SCSpell(UnnyNet.m_ServerTime);
		m_MyGameManager.SendSequencedRPCToAllConnection(this, (byte)UnnyMessages.ServerCastSpell,
			UnnyNet.m_ServerTime);
	}

	protected override void FixedUpdate2(float deltaTime)
	{
		base.FixedUpdate2(deltaTime);

		if (GameManager.IsServer())
		{
			m_NextAttackTime	-= deltaTime;
			if	(m_NextAttackTime <= 0)
			{
				// Example: cooldown 2 and random 1 schedule the next cast between 2 and 3 seconds
				// later.
				m_NextAttackTime= m_AttackCooldown + Random.value*m_RandomCooldown;
				CastSpell();
			}
		}
	}

	public override JSONClass SaveToSceneLoader()
	{
		JSONClass		towerSpell		= base.SaveToSceneLoader();
		// Each fire point is written as points[i] with x, y and z fields.
		for(int i = 0; i < m_FirePoints.Length; i++)
		{
			towerSpell["points"][i]["x"].AsFloat = m_FirePoints[i].x;
			towerSpell["points"][i]["y"].AsFloat = m_FirePoints[i].y;
			towerSpell["points"][i]["z"].AsFloat = m_FirePoints[i].z;
		}
		return(towerSpell);
	}

	public override void LoadFromSceneLoader(JSONClass node, SceneLoader loader)
	{
		base.LoadFromSceneLoader(node, loader);

		JSONArray points = node["points"].AsArray;
		// A missing or empty "points" array leaves the current m_FirePoints as they are.
		if (points != null && points.Count > 0)
		{
			m_FirePoints = new Vector3[points.Count];
			for(int i = 0; i < points.Count; ++i)
			{
				m_FirePoints[i].x = points[i]["x"].AsFloat;
				m_FirePoints[i].y = points[i]["y"].AsFloat;
				m_FirePoints[i].z = points[i]["z"].AsFloat;
			}
		}
	}

	#region UNNET

	public override void ApplyMessage(byte cmdId, UnnyNet.MessageInfo info, object[] arg)
	{
		base.ApplyMessage(cmdId, info, arg);

		UnnyMessages command	= (UnnyMessages)cmdId;
		switch (command)
		{
			// Server -> all : применение заклинания.
			case UnnyMessages.ServerCastSpell:
			{
				// Accepts only a single ushort creation time. Anything else is logged and ignored.
				if (info.m_DataSize == 1 && arg[0] is ushort)
				{
					SCSpell((ushort)arg[0]);
				}
				else
				{
					Debug.LogError("Wrong parameters in " + command);
				}
				break;
			}
		}
	}
	#endregion	// UNNET
}
