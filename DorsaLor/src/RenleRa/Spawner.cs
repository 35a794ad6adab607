/*
 * A base spawner tied to one key in a dungeon building manager. Position and rotation are looked
 * up by that key, and the key and type are written to JSON. Subclasses supply spawning and spawned
 * state.
 */
using UnityEngine;
using SimpleJSONExt;

namespace RenleRa
{
	public class Spawner
	{
		public const BaseObject.MobTag DefaultTeam = BaseObject.MobTag.Team1;
		public int m_MyKey;
		public SpawnerType m_Type;
		public BuildingManagerDungeon m_BuildingManager;
		public void Init(BuildingManagerDungeon bm, int key, SpawnerType type = SpawnerType.None)
		{
			m_BuildingManager = bm;
			m_MyKey = key;
			m_Type = type;
		}
		public virtual void SpawnObject(JSONNode node)
		{
		}
		/// <summary>
		/// With no spawned object to track, the base class always reports spawned.
		/// </summary>
		public virtual bool IsObjectSpawned()
		{
			return true;
		}
		public Vector3 GetPosition()
		{
			return m_BuildingManager.GetPosition(m_MyKey);
		}
		public Quaternion GetRotation()
		{
			// The manager fills the rotation byte by reference, but only the returned quaternion
			// is used.
			byte rot = 0;
			return m_BuildingManager.GetRotation(m_MyKey, ref rot);
		}
		public virtual void SaveToJson(JSONNode json)
		{
			json["type"] = m_Type.ToString();
			// The key is saved under "x".
			json["x"].AsInt = m_MyKey;
		}
	}
}
