/*
 * An area spell that spawns a custom bomb prefab passed in at construction. It places the prefab
 * at the caster, faces it toward the touch point and gives its SphericalDistribution the
 * configured velocity. On the decision side an enemy is spared when a ray from just above the
 * caster hits some other collider before reaching it.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellMegaBombCustom : SpellArea
{
	private float m_Velocity;

	private GameObject m_BombPrefab;

	public SpellMegaBombCustom(int damage, float cooldown, float powerScale, float velocity, float radius, GameObject prefab)
		: base(damage, cooldown, powerScale)
	{
		m_Velocity = velocity;
		m_BombPrefab = prefab;
		// Both constructors set the spell type to MegaBombCustom.
		m_SpellType = SpellType.MegaBombCustom;
	}

	public SpellMegaBombCustom(JSONClass json, JSONClass baseJson, GameObject prefab)
		: base(json, baseJson)
	{
		m_Velocity = GetValueForKey("velocity", json, baseJson).AsFloat;
		m_BombPrefab = prefab;
		m_SpellType = SpellType.MegaBombCustom;
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		GameManager gameManager = GetGameManager();
		if (gameManager.IsResponsibleForDecisions())
		{
			Vector3 gravityForPosition = -m_Parent.m_MyGameManager.m_PhysicsManager.GetGravityForPosition(m_Parent.m_Transform.position);
			// The ray starts 1.5 units above the caster against gravity but aims along the
			// caster-to-target vector. With the caster at (0,0,0), up (0,1,0) and the target at
			// (10,0,0), the origin is (0,1.5,0), the direction (1,0,0) and the length 10.
			Vector3 origin = m_Parent.m_Transform.position + gravityForPosition * 1.5f;
			Vector3 vector = target.m_Transform.position - m_Parent.m_Transform.position;
			float num = vector.magnitude;
			Ray ray = new Ray(origin, vector / num);
			RaycastHit hitInfo;
			// Any hit on a collider other than the target's cancels the effect with 0. No hit, or
			// a hit on the target itself, goes on to the base effect.
			if (PhysicsManager.CastAgainstAllObstacles(ray, out hitInfo, num) && hitInfo.collider != target.GetComponent<Collider>())
			{
				return 0;
			}
		}
		return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		CreateMegaBomb(creationTime, firstPoint, secondPoint);
		return true;
	}

	private void CreateMegaBomb(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
	{
		Vector3 gravityForPosition = -GetPhysicsManager().GetGravityForPosition(playerPosition);
		// A new instance is made on every cast and placed under the game's spell container at the
		// caster's local position.
		GameObject gameObject = Object.Instantiate(m_BombPrefab);
		GameManager gameManager = GetGameManager();
		gameObject.transform.parent = gameManager.m_Spells;
		gameObject.transform.localPosition = playerPosition;
		// The facing is the touch direction projected with the local up vector, which is also used
		// as LookAt's up.
		gameObject.transform.LookAt(gameObject.transform.position + PhysicsManager.GetLookVectorProjection(touchPoint - playerPosition, gravityForPosition), gravityForPosition);
		SphericalDistribution sphericalDistribution = gameObject.GetComponent<SphericalDistribution>();
		// The velocity is applied only when the prefab has a SphericalDistribution component.
		if (sphericalDistribution != null)
		{
			sphericalDistribution.c_Velocity = m_Velocity;
		}
	}
}
