/*
 * Static helpers that run Unity's non-allocating overlap queries (sphere, capsule or box) into one
 * shared 30-slot collider buffer. Each query offsets its point by the game manager's local
 * position and builds a layer mask from the target flag, the caster's mob tag and whether one-team
 * layer mode is on. The private filters then read the first collidersCount entries of that same
 * buffer, so every query must be followed directly by its filter. The filters either apply the
 * spell's effect, return the matching objects as a list, or pick the nearest one. A shared
 * dictionary skips objects already handled in the current pass.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellCastArea
{
	/// <summary>
	/// The flags are bit values: friend is 1, enemy is 2, and AllFlag is their union, 3.
	/// </summary>
	public const int FriendFlag = 1;

	public const int EnemyFlag = 2;

	public const int AllFlag = 3;

	/// <summary>
	/// The enemy flag under the name blood spells use.
	/// </summary>
	public const int SpellCastArea_OnlyEnemies = EnemyFlag;

	/// <summary>
	/// Each query stores at most this many colliders. Any further colliders in range are not
	/// reported.
	/// </summary>
	private const int CollidersBufferSize = 30;

	/// <summary>
	/// Shared by every query. Only the entries up to the count returned by the latest query are
	/// current.
	/// </summary>
	private static Collider[] m_CollidersBuffer = new Collider[CollidersBufferSize];

	/// <summary>
	/// Acts as a set of objects already handled in the current pass, so an object with several
	/// colliders is counted once. It is emptied at the end of each pass.
	/// </summary>
	private static Dictionary<BaseObject, BaseObject> m_MultiCollisionTest = new Dictionary<BaseObject, BaseObject>();

	/// <summary>
	/// Applies the effect to each distinct object in the buffer that passes the side check and
	/// returns how many were hit. For all targets, or outside one-team layer mode, it rechecks no
	/// side and skips only enemies that cannot be damaged. For EnemyFlag it needs a damageable
	/// enemy. Any other flag needs a friend, damageable or not. Example: a mob with two colliders
	/// among three hits is affected once, and the method returns 2.
	/// </summary>
	private static int ApplySpell(ElementBase spell, int collidersCount, int targetFlag, bool oneLayerMode)
	{
		int num = 0;
		if (targetFlag == AllFlag || !oneLayerMode)
		{
			for (int i = 0; i < collidersCount; i++)
			{
				BaseObject baseObject = CollidersLayerHelper.GetBaseObject(m_CollidersBuffer[i]);
				if (!(baseObject != null))
				{
					continue;
				}
				if ((!baseObject.CanBeDamaged() && spell.GetGameManager().IsMyEnemy(spell.m_Parent, baseObject)) || m_MultiCollisionTest.ContainsKey(baseObject))
				{
					continue;
				}
				spell.ApplyEffectOnTarget(baseObject);
				num++;
				m_MultiCollisionTest.Add(baseObject, baseObject);
			}
		}
		else if (targetFlag == EnemyFlag)
		{
			for (int j = 0; j < collidersCount; j++)
			{
				BaseObject baseObject2 = CollidersLayerHelper.GetBaseObject(m_CollidersBuffer[j]);
				if (!(baseObject2 != null) || !baseObject2.CanBeDamaged() || !spell.GetGameManager().IsMyEnemy(spell.m_Parent, baseObject2) || m_MultiCollisionTest.ContainsKey(baseObject2))
				{
					continue;
				}
				spell.ApplyEffectOnTarget(baseObject2);
				num++;
				m_MultiCollisionTest.Add(baseObject2, baseObject2);
			}
		}
		else
		{
			for (int k = 0; k < collidersCount; k++)
			{
				BaseObject baseObject3 = CollidersLayerHelper.GetBaseObject(m_CollidersBuffer[k]);
				if (!(baseObject3 != null) || !spell.GetGameManager().IsMyFriend(spell.m_Parent, baseObject3) || m_MultiCollisionTest.ContainsKey(baseObject3))
				{
					continue;
				}
				spell.ApplyEffectOnTarget(baseObject3);
				num++;
				m_MultiCollisionTest.Add(baseObject3, baseObject3);
			}
		}
		// Emptying the set here lets the next pass start clean.
		m_MultiCollisionTest.Clear();
		return num;
	}

	/// <summary>
	/// Uses the same selection rules as ApplySpell, but calls ApplySpecialEffectOnTarget for each
	/// chosen object.
	/// </summary>
	private static int ApplySpell_SpecialEffect(ElementBase spell, int collidersCount, int targetFlag, bool oneLayerMode)
	{
		int num = 0;
		if (targetFlag == AllFlag || !oneLayerMode)
		{
			for (int i = 0; i < collidersCount; i++)
			{
				BaseObject baseObject = CollidersLayerHelper.GetBaseObject(m_CollidersBuffer[i]);
				if (!(baseObject != null))
				{
					continue;
				}
				if ((!baseObject.CanBeDamaged() && spell.GetGameManager().IsMyEnemy(spell.m_Parent, baseObject)) || m_MultiCollisionTest.ContainsKey(baseObject))
				{
					continue;
				}
				spell.ApplySpecialEffectOnTarget(baseObject);
				num++;
				m_MultiCollisionTest.Add(baseObject, baseObject);
			}
		}
		else if (targetFlag == EnemyFlag)
		{
			for (int j = 0; j < collidersCount; j++)
			{
				BaseObject baseObject2 = CollidersLayerHelper.GetBaseObject(m_CollidersBuffer[j]);
				if (!(baseObject2 != null) || !baseObject2.CanBeDamaged() || !spell.GetGameManager().IsMyEnemy(spell.m_Parent, baseObject2) || m_MultiCollisionTest.ContainsKey(baseObject2))
				{
					continue;
				}
				spell.ApplySpecialEffectOnTarget(baseObject2);
				num++;
				m_MultiCollisionTest.Add(baseObject2, baseObject2);
			}
		}
		else
		{
			for (int k = 0; k < collidersCount; k++)
			{
				BaseObject baseObject3 = CollidersLayerHelper.GetBaseObject(m_CollidersBuffer[k]);
				if (!(baseObject3 != null) || !spell.GetGameManager().IsMyFriend(spell.m_Parent, baseObject3) || m_MultiCollisionTest.ContainsKey(baseObject3))
				{
					continue;
				}
				spell.ApplySpecialEffectOnTarget(baseObject3);
				num++;
				m_MultiCollisionTest.Add(baseObject3, baseObject3);
			}
		}
		m_MultiCollisionTest.Clear();
		return num;
	}

	/// <summary>
	/// Collects distinct damageable objects with no side check into a new list owned by the caller.
	/// </summary>
	private static List<BaseObject> GetAllObjects(int collidersCount)
	{
		List<BaseObject> list = new List<BaseObject>();
		for (int i = 0; i < collidersCount; i++)
		{
			BaseObject baseObject = CollidersLayerHelper.GetBaseObject(m_CollidersBuffer[i]);
			if (!(baseObject != null))
			{
				continue;
			}
			if (!baseObject.CanBeDamaged() || m_MultiCollisionTest.ContainsKey(baseObject))
			{
				continue;
			}
			list.Add(baseObject);
			m_MultiCollisionTest.Add(baseObject, baseObject);
		}
		m_MultiCollisionTest.Clear();
		return list;
	}

	/// <summary>
	/// Keeps only damageable objects whose mob tag counts as an enemy of myTag, as judged by each
	/// object's own game manager.
	/// </summary>
	private static List<BaseObject> GetAllObjectsEnemies(int collidersCount, BaseObject.MobTag myTag)
	{
		List<BaseObject> list = new List<BaseObject>();
		for (int i = 0; i < collidersCount; i++)
		{
			BaseObject baseObject = CollidersLayerHelper.GetBaseObject(m_CollidersBuffer[i]);
			if (!(baseObject != null))
			{
				continue;
			}
			if (!baseObject.CanBeDamaged() || m_MultiCollisionTest.ContainsKey(baseObject) || !baseObject.m_MyGameManager.IsMyEnemy(myTag, baseObject.mobTag))
			{
				continue;
			}
			list.Add(baseObject);
			m_MultiCollisionTest.Add(baseObject, baseObject);
		}
		m_MultiCollisionTest.Clear();
		return list;
	}

	/// <summary>
	/// Same as the enemy version, but keeps objects whose tag counts as a friend of myTag.
	/// </summary>
	private static List<BaseObject> GetAllObjectsFriends(int collidersCount, BaseObject.MobTag myTag)
	{
		List<BaseObject> list = new List<BaseObject>();
		for (int i = 0; i < collidersCount; i++)
		{
			BaseObject baseObject = CollidersLayerHelper.GetBaseObject(m_CollidersBuffer[i]);
			if (!(baseObject != null))
			{
				continue;
			}
			if (!baseObject.CanBeDamaged() || m_MultiCollisionTest.ContainsKey(baseObject) || !baseObject.m_MyGameManager.IsMyFriend(myTag, baseObject.mobTag))
			{
				continue;
			}
			list.Add(baseObject);
			m_MultiCollisionTest.Add(baseObject, baseObject);
		}
		m_MultiCollisionTest.Clear();
		return list;
	}

	/// <summary>
	/// A linear scan over alive, damageable objects that keeps the smallest squared distance to
	/// point. Example: objects 3 and 2 units away give 9 and 4, so the second wins. Because the
	/// comparison is strict, a tie keeps the earlier entry. It returns null when nothing qualifies
	/// or the count is 0.
	/// </summary>
	private static BaseObject GetClosest(Vector3 point, int collidersCount)
	{
		float num = float.MaxValue;
		BaseObject result = null;
		for (int i = 0; i < collidersCount; i++)
		{
			BaseObject baseObject = CollidersLayerHelper.GetBaseObject(m_CollidersBuffer[i]);
			if (baseObject != null && !baseObject.IsDead() && baseObject.CanBeDamaged())
			{
				float sqrMagnitude = (baseObject.GetLocalPosition() - point).sqrMagnitude;
				if (num > sqrMagnitude)
				{
					num = sqrMagnitude;
					result = baseObject;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// AllFlag goes to the side-blind overload. EnemyFlag needs an alive, damageable, visible enemy
	/// of parent. Any other flag needs only an alive friend.
	/// </summary>
	private static BaseObject GetClosest(BaseObject parent, int flag, Vector3 point, int collidersCount)
	{
		if (flag == AllFlag)
		{
			return GetClosest(point, collidersCount);
		}
		float num = float.MaxValue;
		BaseObject result = null;
		if (flag == EnemyFlag)
		{
			for (int i = 0; i < collidersCount; i++)
			{
				BaseObject baseObject = CollidersLayerHelper.GetBaseObject(m_CollidersBuffer[i]);
				if (!(baseObject != null) || baseObject.IsDead() || !baseObject.m_MyGameManager.IsMyEnemy(parent, baseObject) || !baseObject.CanBeDamaged() || !baseObject.IsVisible())
				{
					continue;
				}
				float sqrMagnitude = (baseObject.GetLocalPosition() - point).sqrMagnitude;
				if (num > sqrMagnitude)
				{
					num = sqrMagnitude;
					result = baseObject;
				}
			}
		}
		else
		{
			for (int j = 0; j < collidersCount; j++)
			{
				BaseObject baseObject2 = CollidersLayerHelper.GetBaseObject(m_CollidersBuffer[j]);
				if (!(baseObject2 != null) || baseObject2.IsDead() || !baseObject2.m_MyGameManager.IsMyFriend(parent, baseObject2))
				{
					continue;
				}
				float sqrMagnitude2 = (baseObject2.GetLocalPosition() - point).sqrMagnitude;
				if (num > sqrMagnitude2)
				{
					num = sqrMagnitude2;
					result = baseObject2;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Both sides, each through its own ApplyEffectOnTarget branch.
	/// </summary>
	public static int CastSpellAreaAtPoint(SpellArea spell, Vector3 point)
	{
		return CastSpellAreaAtPoint(spell, point, spell.m_Radius, AllFlag);
	}

	public static int CastSpellAreaAtPoint(SpellArea spell, Vector3 point, int targetFlag)
	{
		return CastSpellAreaAtPoint(spell, point, spell.m_Radius, targetFlag);
	}

	/// <summary>
	/// The capsule's two end points are relative to the game manager's position. It returns the
	/// number of objects affected.
	/// </summary>
	public static int CastSpellAreaAtPointCapsule(ElementBase spell, Vector3 point1, Vector3 point2, float radius, int targetFlag)
	{
		GameManager gameManager = spell.GetGameManager();
		int layerMask = CollidersLayerHelper.GetLayerMask(targetFlag, spell.m_Parent.mobTag, gameManager.IsOneTeamLayerMode());
		int collidersCount = Physics.OverlapCapsuleNonAlloc(gameManager.m_Transform.localPosition + point1, gameManager.m_Transform.localPosition + point2, radius, m_CollidersBuffer, layerMask);
		return ApplySpell(spell, collidersCount, targetFlag, gameManager.IsOneTeamLayerMode());
	}

	/// <summary>
	/// Only the first stored collider is considered, so the result is 0 or 1. That entry is
	/// whichever the physics query stored first; no distance ordering is done here.
	/// </summary>
	public static int CastSpellAreaAtPointCapsuleOneTarget(ElementBase spell, Vector3 point1, Vector3 point2, float radius, int targetFlag)
	{
		GameManager gameManager = spell.GetGameManager();
		int layerMask = CollidersLayerHelper.GetLayerMask(targetFlag, spell.m_Parent.mobTag, gameManager.IsOneTeamLayerMode());
		int collidersCount = Physics.OverlapCapsuleNonAlloc(gameManager.m_Transform.localPosition + point1, gameManager.m_Transform.localPosition + point2, radius, m_CollidersBuffer, layerMask);
		return ApplySpell(spell, Mathf.Min(collidersCount, 1), targetFlag, gameManager.IsOneTeamLayerMode());
	}

	/// <summary>
	/// Sphere around point with the given radius. The count returned comes from ApplySpell.
	/// </summary>
	public static int CastSpellAreaAtPoint(ElementBase spell, Vector3 point, float radius, int targetFlag)
	{
		GameManager gameManager = spell.GetGameManager();
		int layerMask = CollidersLayerHelper.GetLayerMask(targetFlag, spell.m_Parent.mobTag, gameManager.IsOneTeamLayerMode());
		int collidersCount = Physics.OverlapSphereNonAlloc(gameManager.m_Transform.localPosition + point, radius, m_CollidersBuffer, layerMask);
		return ApplySpell(spell, collidersCount, targetFlag, gameManager.IsOneTeamLayerMode());
	}

	/// <summary>
	/// Centred on the game manager's own position with spell.GetRadius(), and it looks at mob
	/// layers only.
	/// </summary>
	public static int CastSpellAreaGlobalOnlyMobs(SpellArea spell, int targetFlag)
	{
		GameManager gameManager = spell.GetGameManager();
		int mobsLayerMask = CollidersLayerHelper.GetMobsLayerMask(targetFlag, spell.m_Parent.mobTag, gameManager.IsOneTeamLayerMode());
		int collidersCount = Physics.OverlapSphereNonAlloc(gameManager.m_Transform.localPosition, spell.GetRadius(), m_CollidersBuffer, mobsLayerMask);
		return ApplySpell(spell, collidersCount, targetFlag, gameManager.IsOneTeamLayerMode());
	}

	/// <summary>
	/// Mobs only, with enemies as the default target.
	/// </summary>
	public static int CastSpellAreaAtPointOnlyMobs(ElementBase spell, Vector3 point, float radius, int targetFlag = EnemyFlag)
	{
		GameManager gameManager = spell.GetGameManager();
		int mobsLayerMask = CollidersLayerHelper.GetMobsLayerMask(targetFlag, spell.m_Parent.mobTag, gameManager.IsOneTeamLayerMode());
		int collidersCount = Physics.OverlapSphereNonAlloc(gameManager.m_Transform.localPosition + point, radius, m_CollidersBuffer, mobsLayerMask);
		return ApplySpell(spell, collidersCount, targetFlag, gameManager.IsOneTeamLayerMode());
	}

	public static int CastSpellAreaAtPointOnlyBuildings(ElementBase spell, Vector3 point, float radius, int targetFlag)
	{
		GameManager gameManager = spell.GetGameManager();
		int buildingLayerMask = CollidersLayerHelper.GetBuildingLayerMask(targetFlag, spell.m_Parent.mobTag, gameManager.IsOneTeamLayerMode());
		int collidersCount = Physics.OverlapSphereNonAlloc(gameManager.m_Transform.localPosition + point, radius, m_CollidersBuffer, buildingLayerMask);
		return ApplySpell(spell, collidersCount, targetFlag, gameManager.IsOneTeamLayerMode());
	}

	/// <summary>
	/// Like the mob-only cast, but it applies the special effect instead of the normal one.
	/// </summary>
	public static int CastSpellAreaAtPointOnlyMobs_SpecialEffect(ElementBase spell, Vector3 point, float radius, int targetFlag = EnemyFlag)
	{
		GameManager gameManager = spell.GetGameManager();
		int mobsLayerMask = CollidersLayerHelper.GetMobsLayerMask(targetFlag, spell.m_Parent.mobTag, gameManager.IsOneTeamLayerMode());
		int collidersCount = Physics.OverlapSphereNonAlloc(gameManager.m_Transform.localPosition + point, radius, m_CollidersBuffer, mobsLayerMask);
		return ApplySpell_SpecialEffect(spell, collidersCount, targetFlag, gameManager.IsOneTeamLayerMode());
	}

	/// <summary>
	/// The branch choice mirrors ApplySpell. AllFlag or non-one-team mode returns every damageable
	/// object; otherwise the objects are filtered by the caster's tag as enemies or as friends.
	/// </summary>
	public static List<BaseObject> CastSpellAreaAtPointOnlyMobs_Get(ElementBase spell, Vector3 point, float radius, int targetFlag = EnemyFlag)
	{
		GameManager gameManager = spell.GetGameManager();
		int mobsLayerMask = CollidersLayerHelper.GetMobsLayerMask(targetFlag, spell.m_Parent.mobTag, gameManager.IsOneTeamLayerMode());
		int collidersCount = Physics.OverlapSphereNonAlloc(gameManager.m_Transform.localPosition + point, radius, m_CollidersBuffer, mobsLayerMask);
		if (targetFlag == AllFlag || !gameManager.IsOneTeamLayerMode())
		{
			return GetAllObjects(collidersCount);
		}
		if (targetFlag == EnemyFlag)
		{
			return GetAllObjectsEnemies(collidersCount, spell.m_Parent.mobTag);
		}
		return GetAllObjectsFriends(collidersCount, spell.m_Parent.mobTag);
	}

	/// <summary>
	/// Finds the nearest visible, damageable, live enemy on building layers. The cast gives null if
	/// that object is not a BuildingBase.
	/// </summary>
	public static BuildingBase GetClosestBuildingEnemyInRadius(BaseObject sender, Vector3 point, float radius)
	{
		GameManager myGameManager = sender.m_MyGameManager;
		int buildingLayerMask = CollidersLayerHelper.GetBuildingLayerMask(EnemyFlag, sender.mobTag, myGameManager.IsOneTeamLayerMode());
		int collidersCount = Physics.OverlapSphereNonAlloc(myGameManager.m_Transform.localPosition + point, radius, m_CollidersBuffer, buildingLayerMask);
		return GetClosest(sender, EnemyFlag, point, collidersCount) as BuildingBase;
	}

	/// <summary>
	/// The mask covers every side, and the side-blind GetClosest picks the nearest alive,
	/// damageable mob. The result is null if it is not a GameMobBase.
	/// </summary>
	public static GameMobBase GetClosestMobInRadius(BaseObject sender, Vector3 point, float radius, BaseObject.MobTag tag = BaseObject.MobTag.None)
	{
		GameManager myGameManager = sender.m_MyGameManager;
		int mobsLayerMask = CollidersLayerHelper.GetMobsLayerMask(AllFlag, sender.mobTag, myGameManager.IsOneTeamLayerMode());
		int collidersCount = Physics.OverlapSphereNonAlloc(myGameManager.m_Transform.localPosition + point, radius, m_CollidersBuffer, mobsLayerMask);
		return GetClosest(point, collidersCount) as GameMobBase;
	}

	public static GameMobBase GetClosestEnemyMobInRadius(BaseObject sender, Vector3 point, float radius)
	{
		// The literal 2 is EnemyFlag. It binds to the int overload, since only a constant 0
		// converts implicitly to the enum parameter.
		return GetClosestMobInRadius(sender, point, radius, 2);
	}

	/// <summary>
	/// The flag drives both the mob layer mask and the side rules inside GetClosest.
	/// </summary>
	public static GameMobBase GetClosestMobInRadius(BaseObject sender, Vector3 point, float radius, int flag)
	{
		GameManager myGameManager = sender.m_MyGameManager;
		int mobsLayerMask = CollidersLayerHelper.GetMobsLayerMask(flag, sender.mobTag, myGameManager.IsOneTeamLayerMode());
		int collidersCount = Physics.OverlapSphereNonAlloc(myGameManager.m_Transform.localPosition + point, radius, m_CollidersBuffer, mobsLayerMask);
		return GetClosest(sender, flag, point, collidersCount) as GameMobBase;
	}

	/// <summary>
	/// Uses every layer the enemy mask allows, not just mobs or buildings.
	/// </summary>
	public static BaseObject GetClosestEnemyInRadius(BaseObject sender, Vector3 point, float radius)
	{
		GameManager myGameManager = sender.m_MyGameManager;
		int layerMask = CollidersLayerHelper.GetLayerMask(EnemyFlag, sender.mobTag, myGameManager.IsOneTeamLayerMode());
		int collidersCount = Physics.OverlapSphereNonAlloc(myGameManager.m_Transform.localPosition + point, radius, m_CollidersBuffer, layerMask);
		return GetClosest(sender, EnemyFlag, point, collidersCount);
	}

	public static BaseObject GetClosestObjectInRadius(BaseObject sender, Vector3 point, float radius, int flag)
	{
		GameManager myGameManager = sender.m_MyGameManager;
		int layerMask = CollidersLayerHelper.GetLayerMask(flag, sender.mobTag, myGameManager.IsOneTeamLayerMode());
		int collidersCount = Physics.OverlapSphereNonAlloc(myGameManager.m_Transform.localPosition + point, radius, m_CollidersBuffer, layerMask);
		return GetClosest(sender, flag, point, collidersCount);
	}

	/// <summary>
	/// The box is centred half the distance ahead of point along the normalized forward and turned
	/// by the caster's rotation. Example: distance 4 gives a centre 2 units ahead and half-extents
	/// of 2 on each axis. The hit count is discarded.
	/// </summary>
	public static void CastSpellForward(ElementBase spell, Vector3 point, float distance, Vector3 forward, int targetFlag)
	{
		float num = distance / 2f;
		GameManager gameManager = spell.GetGameManager();
		int layerMask = CollidersLayerHelper.GetLayerMask(targetFlag, spell.m_Parent.mobTag, gameManager.IsOneTeamLayerMode());
		int collidersCount = Physics.OverlapBoxNonAlloc(gameManager.m_Transform.localPosition + point + num * forward.normalized, new Vector3(num, num, num), m_CollidersBuffer, spell.m_Parent.m_Transform.rotation, layerMask);
		ApplySpell(spell, collidersCount, targetFlag, gameManager.IsOneTeamLayerMode());
	}

	/// <summary>
	/// Goes through every mob the game manager holds with no distance test and acts only on
	/// GamePlayer instances. AllFlag skips enemies that cannot be damaged, EnemyFlag needs a
	/// damageable enemy, and FriendFlag needs a friend. Any other flag value hits every player. The
	/// count is raised just before each effect is applied.
	/// </summary>
	public static int ApplySpellForAllPlayers(ElementBase spell, int targetFlag)
	{
		int num = 0;
		GameManager gameManager = spell.GetGameManager();
		foreach (KeyValuePair<ushort, GameMobBase> allMob in gameManager.m_AllMobs)
		{
			GamePlayer gamePlayer = allMob.Value as GamePlayer;
			if (gamePlayer != null)
			{
				switch (targetFlag)
				{
				case AllFlag:
					if (gameManager.IsMyEnemy(spell.m_Parent, gamePlayer) && !gamePlayer.CanBeDamaged())
					{
						continue;
					}
					break;
				case EnemyFlag:
					if (!gameManager.IsMyEnemy(spell.m_Parent, gamePlayer) || !gamePlayer.CanBeDamaged())
					{
						continue;
					}
					break;
				case FriendFlag:
					if (!gameManager.IsMyFriend(spell.m_Parent, gamePlayer))
					{
						continue;
					}
					break;
				}
				num++;
				spell.ApplyEffectOnTarget(gamePlayer);
			}
		}
		return num;
	}
}
