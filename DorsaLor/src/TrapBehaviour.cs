/// <summary>
/// Drives a thrown trap through three states. Flying moves it on a straight line to the
/// destination, with a vertical arc added. On arrival it spawns the landing effect and, for the
/// main trap only, six child traps around it. Activating waits m_ActivateTime before the deciding
/// side enables the collider. Idle removes the trap once the spell duration has passed. InitTrap
/// relies on the transform and collider that Awake caches.
/// </summary>
public class TrapBehaviour : UnityEngine.MonoBehaviour
{
	private enum State
	{
		Flying,
		Activating,
		Idle
	}

	private const int NewShellsCount = 6;

	private const float c_g = 30f;

	private float m_FlyingTime;

	private float m_ActivateTime;

	private UnityEngine.Vector3 m_DestinationPoint;

	private ushort m_CreationTime;

	private float m_Time;

	private UnityEngine.Transform m_Transform;

	private UnityEngine.Collider m_Collider;

	public SpellArcherTrap m_Spell;

	private bool m_MainTrap;

	public BaseObject m_Parent;

	private UnityEngine.Vector3 m_StartPoint;

	private float m_ChargeYSpeed;

	private State m_State;

	public void InitTrap(UnityEngine.Vector3 point, float fly, float activate, ushort creationTime, SpellArcherTrap spell, bool mainTrap = true)
	{
		m_DestinationPoint = point;
		m_FlyingTime = fly;
		m_ActivateTime = activate;
		m_CreationTime = creationTime;
		m_Spell = spell;
		m_State = State.Flying;
		m_Collider.enabled = false;
		m_StartPoint = m_Transform.localPosition;
		// The vertical speed that brings the arc back to zero height after m_FlyingTime under
		// gravity c_g. With a 1 second flight it starts at 15.
		m_ChargeYSpeed = c_g * m_FlyingTime / 2f;
		m_Time = 0f;
		m_MainTrap = mainTrap;
	}

	private void Awake()
	{
		m_Transform = base.transform;
		m_Collider = GetComponent<UnityEngine.Collider>();
	}

	private void Update()
	{
		m_Time += UnnyNet.m_LastDeltaTime;
		switch (m_State)
		{
		case State.Idle:
			// m_Time is not reset on entering Idle, so the duration counts from landing,
			// activation time included.
			if (m_Spell.GetGameManager().IsResponsibleForDecisions() && m_Time >= m_Spell.m_Duration)
			{
				m_Spell.GetGameManager().RemoveAreaTrigger(base.gameObject, SpellTrigger.DestroyType.Instant, 0);
			}
			break;
		case State.Flying:
		{
			if (m_Time >= m_FlyingTime)
			{
				// Subtracting instead of zeroing carries the overshoot into the next state's
				// timer.
				m_Time -= m_FlyingTime;
				m_State = State.Activating;
				m_Transform.localPosition = m_DestinationPoint;
				if (GameManager.GetGameManager().IsPointVisible(m_Transform.localPosition))
				{
					PrefabManager.GetInstantiatedPrefab(m_Spell.GetGameManager().IsMyFriend(m_Spell.m_Parent) ? PrefabSpellsCommon.HunterArcherTrapEffect : PrefabSpellsCommon.HunterArcherTrapEffectEnemy, m_Transform, m_Parent.GetSkinForSpells());
				}
				// Child traps stop here, so they never spawn traps of their own.
				if (!m_MainTrap)
				{
					break;
				}
				GameManager gameManager = m_Spell.GetGameManager();
				float angle = 0f;
				// Six steps of π/3 spread the children evenly around a full circle, m_Distance
				// from the landing point.
				float angleStep = (float)System.Math.PI / 3f;
				for (int i = 1; i <= NewShellsCount; i++)
				{
					UnityEngine.Vector3 vector = m_Transform.right * UnityEngine.Mathf.Sin(angle) + m_Transform.forward * UnityEngine.Mathf.Cos(angle);
					UnityEngine.GameObject prefab = m_Spell.GetPrefab();
					UnityEngine.Transform transform = prefab.transform;
					transform.parent = gameManager.m_Spells;
					transform.localPosition = m_Transform.localPosition;
					transform.localRotation = m_Transform.localRotation;
					vector = transform.localPosition + vector * m_Spell.m_Distance;
					// Each child gets the main trap's creation time plus its index, 1 to 6, so
					// creation times differ.
					ushort creationTime = (ushort)(m_CreationTime + i);
					TrapBehaviour childTrap = prefab.GetComponent<TrapBehaviour>();
					// Children fly for the main trap's activation time and then activate at once.
					childTrap.InitTrap(vector, m_ActivateTime, 0f, creationTime, m_Spell, false);
					AreaSpellBaseTrap childArea = prefab.GetComponent<AreaSpellBaseTrap>();
					childArea.m_Spell = m_Spell;
					if (gameManager.IsMyEnemy(m_Parent))
					{
						// Traps of an enemy are hidden on this client.
						childArea.MakeInvisible();
					}
					childTrap.m_Parent = m_Parent;
					m_Spell.PrefabWasInstantiatedForSpell(prefab);
					gameManager.AddAreaTrigger(prefab, creationTime, m_Spell, m_Spell.m_Duration);
					angle += angleStep;
				}
				break;
			}
			float progress = m_Time / m_FlyingTime;
			UnityEngine.Vector3 position = m_StartPoint * (1f - progress) + m_DestinationPoint * progress;
			// The arc height is t·(m_ChargeYSpeed − 15t), where 15 is c_g/2. With a 1 second
			// flight, at t 0.5 it is 0.5·(15 − 7.5) = 3.75.
			position += m_Time * (m_ChargeYSpeed - 15f * m_Time) * m_Transform.up;
			m_Transform.localPosition = position;
			break;
		}
		case State.Activating:
			if (m_Time >= m_ActivateTime)
			{
				if (m_Spell.GetGameManager().IsResponsibleForDecisions())
				{
					// Only the deciding side turns collisions on. Other clients keep the collider
					// off.
					m_Collider.enabled = true;
				}
				m_State = State.Idle;
			}
			break;
		}
	}
}
