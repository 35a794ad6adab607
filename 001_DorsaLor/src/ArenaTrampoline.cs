using UnityEngine;

/// <summary>
/// A jump pad of a hex arena (ArenaManagerHex places them from the arena info). A mob that steps
/// on it flies from the pad to the aim point; a team pad takes only its team.
/// </summary>
public class ArenaTrampoline : MonoBehaviour
{
	private GameManager m_MyGameManager;
	private Vector3 m_From;
	private Vector3 m_To;
	private BaseObject.MobTag m_Team = BaseObject.MobTag.None;

	/// <summary>
	/// aim is the landing point, in the same local space as the pad's position.
	/// </summary>
	public void PrepareTrampoline(GameManager manager, Vector3 aim)
	{
		m_MyGameManager = manager;
		m_From = transform.localPosition;
		m_To = aim;
	}

	/// <summary>
	/// None lets every team jump.
	/// </summary>
	public void MakeTeamTrampoline(BaseObject.MobTag team)
	{
		m_Team = team;
	}

	public Vector3 GetFromPosition()
	{
		return m_From;
	}

	public Vector3 GetToPosition()
	{
		return m_To;
	}

	/// <summary>
	/// Only the deciding side starts a jump; the others get it through the zero player.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		if (m_MyGameManager == null || !m_MyGameManager.IsResponsibleForDecisions())
			return;
		GameMobBase mob = CollidersLayerHelper.GetBaseObject(other) as GameMobBase;
		if (mob == null || mob.IsDead())
			return;
		if (m_Team != BaseObject.MobTag.None && mob.mobTag != m_Team)
			return;
		mob.TrampolineObject(m_From, m_To);
	}
}
