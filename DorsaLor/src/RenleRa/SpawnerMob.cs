/*
 * Spawns a mob of a set type and level at its spawner slot and round-trips its ability groups
 * through JSON. SaveToJson writes the type and level. When a spawned mob has groups, it also
 * writes each group's HP and time conditions and its spells. SpawnObject instantiates the mob,
 * rebuilds the groups from the same keys, then refreshes spells.
 */
using UnityEngine;
using SimpleJSONExt;

namespace RenleRa
{
	public class SpawnerMob : Spawner
	{
		public MobType m_MobType;
		public int m_Level;
		private GameAIBase m_SpawnedObject;
		public override void SaveToJson(JSONNode json)
		{
			base.SaveToJson(json);
			JSONClass mobNode = new JSONClass();
			json.Add("mob", mobNode);
			mobNode["type"] = m_MobType.ToString();
			mobNode["l"].AsInt = m_Level;
			// Before spawning, or with no groups, only type and level are saved.
			if (m_SpawnedObject != null && m_SpawnedObject.m_MobAbility.m_MobGroups.Length > 0)
			{
				JSONArray groupsArray = new JSONArray();
				mobNode["Groups"] = groupsArray;
				for (int i = 0; i < m_SpawnedObject.m_MobAbility.m_MobGroups.Length; i++)
				{
					JSONClass groupNode = new JSONClass();
					groupsArray[i] = groupNode;
					GameAIBase.MobAbility.GroupMob groupMob = m_SpawnedObject.m_MobAbility.m_MobGroups[i];
					groupNode["max"].AsInt = groupMob.m_MaxHPCond;
					groupNode["min"].AsInt = groupMob.m_MinHPCond;
					groupNode["time"].AsInt = groupMob.m_TimeCond;
					JSONArray spellsArray = new JSONArray();
					groupNode["spells"] = spellsArray;
					for (int j = 0; j < groupMob.m_Spells.Length; j++)
					{
						AbilityBase.SpellBase spellBase = groupMob.m_Spells[j];
						JSONClass spellNode = new JSONClass();
						spellsArray[j] = spellNode;
						// Written as an enum string so SpawnObject can parse it back into
						// SpellType.
						spellNode["type"] = StringBuffer.GetStringFromEnum(spellBase.m_SpellType);
						spellNode["x"].AsFloat = spellBase.m_Distance.x;
						spellNode["y"].AsFloat = spellBase.m_Distance.y;
						spellNode["l"].AsFloat = spellBase.m_SpellLevel;
					}
				}
			}
		}
		public override bool IsObjectSpawned()
		{
			return m_SpawnedObject != null;
		}
		public override void SpawnObject(JSONNode node)
		{
			base.SpawnObject(node);
			// Uses Team1, the same value as DefaultTeam, plus the manager's monster skin at this
			// slot's position and rotation.
			m_SpawnedObject = (m_BuildingManager.m_MyGameManager.m_NetworkInstantiate.InstantiateMob(GetPosition(), BaseObject.MobTag.Team1, m_MobType, m_Level, m_BuildingManager.GetSkin(BuildingManager.SkinType.Monsters), GetRotation(), null) as GameAIBase);
			JSONClass mobNode = node["mob"].AsObject;
			// Without "Groups" the mob keeps the ability it was instantiated with. Otherwise a
			// fresh MobAbility replaces it entirely.
			if (mobNode.ContainsKey("Groups"))
			{
				JSONArray groupsArray = mobNode["Groups"].AsArray;
				m_SpawnedObject.m_MobAbility = new GameAIBase.MobAbility();
				GameAIBase.MobAbility.GroupMob[] groups;
				m_SpawnedObject.m_MobAbility.m_MobGroups = groups = new GameAIBase.MobAbility.GroupMob[groupsArray.Count];
				for (int i = 0; i < groups.Length; i++)
				{
					GameAIBase.MobAbility.GroupMob groupMob = new GameAIBase.MobAbility.GroupMob();
					groups[i] = groupMob;
					JSONNode groupNode = groupsArray[i];
					groupMob.m_MaxHPCond = groupNode["max"].AsInt;
					groupMob.m_MinHPCond = groupNode["min"].AsInt;
					groupMob.m_TimeCond = groupNode["time"].AsInt;
					JSONArray spellsArray = groupNode["spells"].AsArray;
					groupMob.m_Spells = new AbilityBase.SpellBase[spellsArray.Count];
					for (int j = 0; j < groupMob.m_Spells.Length; j++)
					{
						AbilityBase.SpellBase spellBase = new AbilityBase.SpellBase();
						groupMob.m_Spells[j] = spellBase;
						JSONNode spellNode = spellsArray[j];
						spellBase.m_SpellType = EnumHelper.ParseEnum<SpellType>((string)spellNode["type"]);
						spellBase.m_Distance = new Vector2(spellNode["x"].AsFloat, spellNode["y"].AsFloat);
						spellBase.m_SpellLevel = spellNode["l"].AsInt;
					}
				}
			}
			// Runs after the groups are rebuilt, so the refresh sees the loaded spells.
			m_SpawnedObject.UpdateSpells();
		}
	}
}
