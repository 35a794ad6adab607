/*
 * A stunning ball with a two-step gesture. The first swipe from the person launches a ball and
 * keeps it in m_LaunchedBall. A second swipe while that ball is still active sends an additional
 * request, and its confirmation moves the caster to the ball and removes the ball.
 */
using UnityEngine;

public class SpellMegaBall : SpellBallBase
{
	private DebuffStun m_Stun;

	private PrefabBufferAdvanced.PrefabInfoBallObject m_LaunchedBall;

	public SpellMegaBall(int damage, float cooldown, float powerScale, float velocity, float size, float stunDuration)
		: base(damage, cooldown, powerScale, velocity, size, false)
	{
		// One stun instance is created here and added to every target hit.
		m_Stun = new DebuffStun(stunDuration);
	}

	public override bool CheckGesture(GameGestures.GestureTouch gesture)
	{
		switch (gesture.type)
		{
		case GameGestures.GestureType.SwipeFromPerson:
			// A ball whose object is gone or inactive no longer counts, so the next swipe launches
			// a new one.
			if (m_LaunchedBall != null && (m_LaunchedBall.m_GameObject == null || !m_LaunchedBall.m_GameObject.activeSelf))
			{
				m_LaunchedBall = null;
			}
			if (m_LaunchedBall == null)
			{
				CreateSpell(gesture, true);
			}
			else
			{
				CreateSpellAdditional(gesture, true);
			}
			break;
		}
		// Always returns false, even after handling a swipe.
		return false;
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		GameManager gameManager = GetGameManager();
		int result;
		// The decision side ignores non-enemies and returns 0. Other clients apply the stun and
		// the base effect to whatever target is passed in.
		if (gameManager.IsResponsibleForDecisions() && !gameManager.IsMyEnemy(m_Parent, target))
		{
			result = 0;
		}
		else
		{
			target.AddBuff(m_Stun);
			result = base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
		}
		return result;
	}

	public override bool CreateSpellAdditionalFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellAdditionalFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		if (m_LaunchedBall != null && m_LaunchedBall.m_GameObject != null && m_LaunchedBall.m_GameObject.activeSelf)
		{
			// The caster's world position jumps to the ball before the ball's trigger is removed;
			// the stored reference is then cleared.
			m_Parent.m_Transform.position = m_LaunchedBall.m_Transform.position;
			GetGameManager().RemoveBallTrigger(m_LaunchedBall.m_GameObject, default(Vector3Short), 0, false, SpellTrigger.DestroyType.Normal);
			m_LaunchedBall = null;
		}
		return true;
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchSpellBall(ushort creationTime, Vector3 location, Vector3 forward, Vector3 up, PrefabBufferAdvanced.PrefabInfoBallObject prefabInfo)
	{
		// Keeping the launched ball lets CheckGesture tell a first swipe from a second.
		m_LaunchedBall = base.LaunchSpellBall(creationTime, location, forward, up, prefabInfo);
		return m_LaunchedBall;
	}
}
