/*
 * Finds a pickable floor item for the bot by walking the building manager's cell graph outward
 * from a starting point, optionally only through neighbours that lie ahead toward a leader. An
 * item is skipped if it is in the untouchable table, or if a living teammate holds fewer stacks of
 * it, in which case it is added to that table for a few seconds. The public two-argument
 * GetNearestItem first purges expired entries and then starts the recursive search.
 * SetBuildingManager and the inherited brain must be set before it is called.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Random = System.Random;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.SpellLogic;

namespace DorsaLor.Mobs.Welrora.Sensor
{
	public class BRVisionSensor : VisionSensor
	{

		private BuildingManager m_BuildingManager;
		private const int SEARCH_DEPTH = 4;
		/// <summary>
		/// Keyed by item instance id; adding an item that is already present replaces the earlier
		/// entry and its timestamp.
		/// </summary>
		private readonly Dictionary<int, UntouchableItem> m_DontTuchThisItems = new Dictionary<int, UntouchableItem>();
		public void SetBuildingManager(BuildingManager manager)
		{
			m_BuildingManager = manager;
		}
		
		public BuildingManager.ObjectsInCell GetObjects(int key)
		{
			return m_BuildingManager.GetObjectsInCell(key);
		}

		public void AddUntouchableItem(UntouchableItem item)
		{
			// Entries whose floor item or inner item is null are ignored rather than stored.
			if (item.Item == null || item.Item.m_Item == null)
			{
				return;
			}
			m_DontTuchThisItems[item.Item.m_ItemInstanceId] = item;

		}
		/// <summary>
		/// Expired keys are collected first and removed afterwards, because removing from a
		/// Dictionary while enumerating it throws.
		/// </summary>
		private void CheckOldItems()
		{
			long time = Facebook.Unity.Utilities.TotalSeconds(DateTime.UtcNow);
			var removeList = new List<int>();
			foreach (var kv in m_DontTuchThisItems)
			{
				var item = kv.Value;
				if (item.IsExpired(time))
				{
					removeList.Add(kv.Key);
				}
			}
			for (var i = 0; i < removeList.Count; i++)
			{
				var key = removeList[i];
				m_DontTuchThisItems.Remove(key);
			}
		}
		public ItemOnTheFloor GetNearestItem(IGraphPoint point, GamePlayer leader)
		{
			CheckOldItems();	
			return GetNearestItem(point, 0, leader);
		}

		/// <summary>
		/// True when the neighbour lies within 85 degrees of the direction toward the leader, so
		/// neighbours behind or beside the bot are not explored.
		/// </summary>
		private bool CheckRel(IGraphPoint rel, Vector3 myPos, Vector3 direction)
		{
			return Vector3.Angle(rel.GetPosition() - myPos, direction) < 85f;
		}
		
		private ItemOnTheFloor CheckRelations(IGraphPoint point, int curDepth, GamePlayer leader)
		{
			var myPos = m_Brain.GetBot().GetMyLocalPosition();
			// The direction is only used when a leader exists; without one, every fully walkable
			// neighbour is explored.
			var direction = leader != null ? leader.GetLocalPosition() - myPos : Vector3.zero;
			
			// Neighbours are tried in list order and the first whose subtree yields an item wins,
			// so the result is the first item found depth-first, not the geometrically nearest.
			var rels = point.GetRelations();
			for (var i = 0; i < rels.Count; i++)
			{
				var rel = rels[i];
				
				if (!rel.IsFullyWalkable())
				{
					continue;
				}
				
				if (leader != null && !CheckRel(rel, myPos, direction))
				{
					continue;
				}
				
				var item = GetNearestItem(rels[i], curDepth, leader);
				if (item != null)
				{
					return item;
				}
			}
			
			return null;
		}

		public ItemOnTheFloor GetNearestItem(IGraphPoint p, int curDepth, GamePlayer leader)
		{ 
			var time = Facebook.Unity.Utilities.TotalSeconds(DateTime.UtcNow);
			if (p == null)
			{
				return null;
			}
			
			// Depth trace: the public call starts at 0 and the start cell raises it to 1. A cell
			// reached with 4 returns at once, so only cells up to three steps from the start are
			// examined.
			if (curDepth == SEARCH_DEPTH)
			{
				return null;
			}
			var cell = m_BuildingManager.GetObjectsInCell(p.GetKey());
			curDepth++;
			ItemOnTheFloor nearest = null;
			// An empty or unknown cell does not end the search; its neighbours are explored with
			// the incremented depth.
			if (cell == null || cell.m_Items == null || cell.m_Items.Count == 0)
			{
				nearest = CheckRelations(p, curDepth, leader);
				return nearest;
			}
			for (var j = 0; j < cell.m_Items.Count; j++)
			{
				nearest = cell.m_Items[j];
				if (m_DontTuchThisItems.ContainsKey(nearest.m_ItemInstanceId))
				{
					continue;
				}
				if (!nearest.CanPickItem((GamePlayer) m_Brain.GetBot()))
				{
					continue;
				}
				// The item belongs to whichever living teammate has the fewest stacks, and ties
				// stay with this bot because only a strictly smaller count replaces the owner.
				// Example: the bot holds 3 and a teammate holds 1, so the teammate owns it and the
				// item is blocked for five seconds; if both hold 1, the bot takes it.
				if (m_Teammates.Count > 0)
				{
					var bot = m_Brain.GetBot() as GamePlayer;
					var owner = bot;
					
					var minStacks = GetStacks(owner, nearest.m_Item);
					for (var playerIndex = 0; playerIndex < m_Teammates.Count; playerIndex ++)
					{
						if (m_Teammates[playerIndex].IsDead())
						{
							continue;
						}
						var newStacks = GetStacks(m_Teammates[playerIndex], nearest.m_Item);
						if (newStacks >= minStacks)
						{
							continue;
						}
						owner = m_Teammates[playerIndex];
						minStacks = newStacks;
					}

					if (bot != owner)
					{
						AddUntouchableItem(new UntouchableItem(nearest, UntouchableItem.UntouchabilityType.TeammateWithLowerStacks, time));
						continue;
					}
				}
				return nearest;

			}

			// Reached only when every item in the cell was skipped; the search then continues
			// through the neighbours.
			nearest = CheckRelations(p, curDepth, leader);
			return nearest;
		}

		/// <summary>
		/// Spell items are counted by the charges in their spell slot; weapons and every other type
		/// use the player's stack count for the slot.
		/// </summary>
		private int GetStacks(GamePlayer player, ItemNewSlot slot)
		{
			var type = slot.m_Item.GetItemType();
			switch (type)
			{
				case ItemNew.ItemNewType.Weapon:
					return player.GetItemStacks(slot);
				case ItemNew.ItemNewType.Spell:
					return player.GetSpellChargesInSlot(((ItemNew_Spell) slot.m_Item).m_SlotNumber);
			}
			return player.GetItemStacks(slot);
		}

	}


}
