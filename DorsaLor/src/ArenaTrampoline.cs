using UnityEngine;

/// <summary>
/// A jump pad of the hex arenas. Whoever of its team (any team when it has none) steps on it is
/// thrown from the pad to its aim point: the deciding side sends the jump to every peer.
/// </summary>
public class ArenaTrampoline : MonoBehaviour
{
	private GameManager m_MyGameManager;
	private Transform m_Transform;
	private Vector3 m_ToPosition;
	private BaseObject.MobTag m_Team = BaseObject.MobTag.None;

	void Awake()
	{
		m_Transform = transform;
	}

	/// <summary>
	/// aim is the landing point, local to the game manager like the pad's own position.
	/// </summary>
	public void PrepareTrampoline(GameManager manager, Vector3 aim)
	{
		m_MyGameManager = manager;
		m_ToPosition = aim;
	}

	public void MakeTeamTrampoline(BaseObject.MobTag team)
	{
		m_Team = team;
	}

	public Vector3 GetFromPosition()
	{
		return m_Transform.localPosition;
	}

	public Vector3 GetToPosition()
	{
		return m_ToPosition;
	}

	void OnTriggerEnter(Collider other)
	{
		if (m_MyGameManager == null || !m_MyGameManager.IsResponsibleForDecisions())
			return;
		BaseObject obj = CollidersLayerHelper.GetBaseObject(other);
		if (obj == null || obj.IsDead() || (m_Team != BaseObject.MobTag.None && obj.mobTag != m_Team))
			return;
		Vector3 from = GetFromPosition();
		m_MyGameManager.SendRPCToAllConnection(obj, (byte)BaseObject.UnnyMessages.TrampolineObject, new Vector3Short(from), new Vector3Short(m_ToPosition));
		obj.TrampolineObject(from, m_ToPosition);
	}
}
