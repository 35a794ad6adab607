/*
 * Places three electric towers from one gesture. The client projects the gesture's first, lowest
 * and last points through the physics manager and sends them in a single request. When the server
 * confirms, the towers from the previous cast are destroyed before three new ones are created.
 * Each tower, an own or enemy variant, is set upright against local gravity under the spell
 * container, given this spell and tracked in m_ActiveTowers. RemoveTower releases a tower and
 * stops tracking it. Radius, period, attack time and lifetime are read from JSON.
 */
using System.Collections.Generic;
using static GameGestures;
using SimpleJSONExt;
using UnityEngine;

public class SpellElectricTower : ActiveSpell
{
	public float m_Radius;

	public float m_Delay;

	public float m_AttackTime;

	public float m_LifeTime;

	private List<ElectricTower> m_ActiveTowers = new List<ElectricTower>();

	public SpellElectricTower(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Radius = GetValueForKey("radius", json, baseJson).AsFloat;
		m_Delay = GetValueForKey("period", json, baseJson).AsFloat;
		m_AttackTime = GetValueForKey("time", json, baseJson).AsFloat;
		m_LifeTime = GetValueForKey("duration", json, baseJson).AsFloat;
	}

	public override bool CreateSpell(GestureTouch gesture, bool sendCustomRequest = true)
	{
		// Passes false for sendCustomRequest, then sends the three-point request itself.
		if (!base.CreateSpell(gesture, false))
		{
			return false;
		}
		PhysicsManager physicsManager = GetPhysicsManager();
		Vector3 projectionOfThePoint = physicsManager.GetProjectionOfThePoint(gesture.GetFirstPoint());
		Vector3 projectionOfThePoint2 = physicsManager.GetProjectionOfThePoint(gesture.GetLowestPoint());
		Vector3 projectionOfThePoint3 = physicsManager.GetProjectionOfThePoint(gesture.GetLastPoint());
		m_Parent.SendSpellRequest(this, projectionOfThePoint, projectionOfThePoint2, projectionOfThePoint3);
		return true;
	}

	public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, ref Vector3 ThirdPoint, out bool vectorsWereChanged)
	{
		vectorsWereChanged = false;
		// Accepts every placement and leaves the points unchanged.
		return BaseObject.ErrorType.None;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint, ref Vector3 thirdPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint, ref thirdPoint))
		{
			return false;
		}
		if (m_ActiveTowers.Count != 0)
		{
			// Walking from the end keeps the indices valid if destroying a tower removes it from
			// m_ActiveTowers through RemoveTower.
			for (int num = m_ActiveTowers.Count - 1; num >= 0; num--)
			{
				m_ActiveTowers[num].DestroyTower();
			}
		}
		CreateTower(firstPoint);
		CreateTower(secondPoint);
		CreateTower(thirdPoint);
		return true;
	}

	public void RemoveTower(ElectricTower tower)
	{
		PrefabsBuffer.LetPrefabGo(tower.gameObject);
		m_ActiveTowers.Remove(tower);
	}

	private void CreateTower(Vector3 position)
	{
		Vector3 vector = -GetPhysicsManager().GetGravityForPosition(position);
		GameObject appropriatePrefab = GetAppropriatePrefab(PrefabSpellsCommon.ElectricTower, PrefabSpellsCommon.ElectricTowerEnemy);
		Transform transform = appropriatePrefab.transform;
		transform.parent = GetGameManager().m_Spells;
		transform.localPosition = position;
		transform.up = vector;
		ElectricTower component = appropriatePrefab.GetComponent<ElectricTower>();
		component.SetSpell(this);
		m_ActiveTowers.Add(component);
		// Puts a placement marker at the tower's local position and rotation.
		GetAppropriatePrefab(PrefabSpellsCommon.ET_Place, PrefabSpellsCommon.ET_PlaceEnemy, transform.localPosition, transform.localRotation);
	}
}
