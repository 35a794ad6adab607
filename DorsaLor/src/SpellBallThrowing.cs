/*
 * Positions the ball object held in m_GameObject under the game manager's spell container and
 * starts its BallMovement at m_Velocity along forward. It then sets up the trigger taken from
 * prefabInfo, hands the ball to the base class and registers it with the game manager. It returns
 * prefabInfo unchanged.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellBallThrowing : SpellBallBase
{
	public GameObject m_GameObject;

	public SpellBallThrowing(int damage, float cooldown, float powerScale, float velocity, float size)
		: base(damage, cooldown, powerScale, velocity, size)
	{
	}

	public SpellBallThrowing(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchSpellBall(ushort creationTime, Vector3 location, Vector3 forward, Vector3 up, PrefabBufferAdvanced.PrefabInfoBallObject prefabInfo)
	{
		GameObject gameObject = m_GameObject;
		GameManager gameManager = GetGameManager();
		gameObject.transform.parent = gameManager.m_Spells;
		gameObject.transform.localPosition = location;
		BallMovement component = gameObject.GetComponent<BallMovement>();
		component.InitBall(GetPhysicsManager(), forward * m_Velocity);
		SpellTriggerBall spellTriggerBall = prefabInfo.m_TriggerBall;
		// Only the side responsible for decisions makes the trigger carry this spell's effect and
		// its pass-through setting. On any other side the trigger is switched off, so it cannot
		// apply the effect itself.
		if (gameManager.IsResponsibleForDecisions())
		{
			spellTriggerBall.SetEffect(this);
			spellTriggerBall.m_PassThroughMobs = m_PassThrough;
		}
		else
		{
			spellTriggerBall.DeactivateForClient();
		}
		PrefabWasInstantiatedForSpell(gameObject);
		gameManager.AddBallTrigger(gameObject, creationTime, this, component);
		return prefabInfo;
	}
}
