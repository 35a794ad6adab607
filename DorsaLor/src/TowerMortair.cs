/*
 * Adds a second, horizontal axis to the following tower. Once the Y rotation lines up and
 * TryToFire is called, it raises the barrel to an angle derived from the distance and gravity. It
 * fires only when the barrel is within one step of that angle. After each shot it waits half a
 * second and then holds the barrel down for most of the cooldown. Targets must lie between
 * m_MinDistance and m_VisualRadius. Clients follow the barrel through ServerRotateTowerAroundX
 * messages.
 */
using UnityEngine;

/// <summary>
/// Башня, просчитывающая траекторию с гравитацией для попадания в цель.
/// </summary>
public class TowerMortair : TowerFollowingBase
{
	protected Transform	m_RotatingHorizontalTransform;

	/// <summary>
	/// Скорость пуска снаряда.
	/// </summary>
	public float			m_Velocity			= 5;

	public float			m_MinDistance		= 5;
	
	public float			m_AttackRadius		= 4;

	private SpellMortair	m_Spell;

	/// <summary>
	/// Подготовить заклинание башни.
	/// </summary>
	public override void PrepareSpell()
	{
		base.PrepareSpell();

		// Passes the inverse launch velocity and the same GravityScaler that TryToFire uses for
		// aiming.
		m_Spell = new SpellMortair(GetFinalDamage(), m_Cooldown, 1,
			new Vector2(0, 1 / m_Velocity), m_AttackRadius, GravityScaler);
		m_Spell.m_Parent = this;
		m_AvailableSpells.Add(m_Spell);
	}

	private float		m_ForceLookDownTime = 0;
	private float		m_DelayBeforeLookDown = 0;
	private const float StartOpeningTimeLeft = 2;

	private const float GravityScaler = 2f;

	private ShootReturnAnimation m_ReturnAnimation = null;

	public override void SpellWasUsed(ElementBase spell)
	{
		base.SpellWasUsed(spell);

		if (m_ReturnAnimation != null)
			m_ReturnAnimation.Animate();

		m_DelayBeforeLookDown = .5f;
		// Example: with m_Cooldown 5, the barrel stays at 0° for 5 − 2 + 0.5 = 3.5 s after a 0.5 s
		// pause. Both timers only tick inside TryToFire.
		m_ForceLookDownTime = m_Cooldown - StartOpeningTimeLeft + .5f;
	}

	private void GetAllScripts()
	{
		m_RotatingHorizontalTransform
									= PrefabManager.FindChildSubName(m_Transform, "RotationX");

		var pushka = PrefabManager.FindChildSubName(m_Transform, "Pushka");

		if (pushka != null)
		{
			m_ReturnAnimation = pushka.gameObject.AddComponent<ShootReturnAnimation>();
		}

		if (m_RotatingHorizontalTransform == null)
		{
			GameObject		go					= new GameObject();
			m_RotatingHorizontalTransform		= go.transform;
			// The fallback is parented under m_RotatingTransform, which the base InitObject has
			// already found or created.
			m_RotatingHorizontalTransform.parent= m_RotatingTransform;
			m_RotatingHorizontalTransform.localRotation
												= Quaternion.identity;
			m_RotatingHorizontalTransform.localPosition
												= Vector3.zero;

			Debug.LogError("ERROR : no RotationX object");
		}
	}

	public override bool InitObject()
	{
		if (!base.InitObject())
		{
			return false;
		}

		// Runs after base.InitObject, so the Y rotation transform already exists as a parent for
		// the X fallback.
		GetAllScripts();
		return true;
	}

	/// <summary>
	/// Поворот по оси X.
	/// </summary>
	protected void Rx(byte rotation)
	{
		if (m_RotatingHorizontalTransform != null)
		{
			// Maps the byte range 0..255 onto 0..360 degrees, negated so positive values raise the
			// barrel. For example, 64 gives about −90.35°.
			m_RotatingHorizontalTransform.localEulerAngles = new Vector3(-rotation * 360f / 255, 0, 0);
		}
	}

	protected override void ExplodeBuilding()
	{
		BuildingExplosion.ExplodeBuilding(this, 1, 1, true);
	}

	// любая цель на расстоянии от m_MinDistance до m_VisualRadius
	protected override BaseObject FindTarget()
	{
		// Any enemy at a distance between m_MinDistance and m_VisualRadius from the tower.
		return m_MyGameManager.GetAnyEnemyInRange(this, GetLocalPosition(), m_MinDistance, m_VisualRadius);
	}

	protected override void TryToFire(Vector3 location)
	{
		// расстояние до цели
		float z = (GetLocalPosition() - location).magnitude;
		// A target closer than the minimum range is dropped and nothing else happens this tick.
		if (z < m_MinDistance)
		{
			m_Target = null;
			return;
		}
		// высота выстрела (высота цели 0!)
		float height = z * 10 * GravityScaler / (2 * m_Velocity * m_Velocity);
		// угол подъёма ствола в градусах, делённый на 3
		float angle	= Mathf.Atan(height) * 180 / Mathf.PI / 3f;

		// возьмём текущий угол и нормализируем ближайший круг
		Vector3 currentRotation	= -m_RotatingHorizontalTransform.localEulerAngles;
		// localEulerAngles lies in 0..360, so the negation falls in −360..0, and this brings it
		// back into 0..360. For example, a stored 335 becomes 25.
		if (currentRotation.x < 0)
		{
			currentRotation.x += 360;
		}

		// For the first half second after a shot the aim is kept. After that the forced-down timer
		// overrides the angle with 0.
		if (m_DelayBeforeLookDown > 0)
		{
			m_DelayBeforeLookDown -= Time.fixedDeltaTime;
		}
		else if (m_ForceLookDownTime > 0)
		{
			m_ForceLookDownTime -= Time.fixedDeltaTime;
			angle = 0;
		}

		// размер одного шага
		float step = m_RotationSpeed * Time.fixedDeltaTime;
		// проверка на самый последний шаг
		if (Mathf.Abs(currentRotation.x - angle) < step)
		{
			// Example: z = 10 and velocity 5 give height 4, atan(4) ≈ 76°, and an angle of about
			// 25.3°. The barrel snaps there and fires if a target is still set and the spell is
			// ready.
			currentRotation.x = angle;
			m_RotatingHorizontalTransform.localEulerAngles = -currentRotation;

			if (m_Target == null)
			{
				return;
			}

			if (m_Spell.IsSpellReady())
			{
				SendSpellRequest(m_Spell, GetLocalPosition(), location);
			}
		}
		// поворот наверх или вниз на угол
		else
		{
			// Moves one step toward the desired angle, up or down depending on the sign of the
			// difference.
			currentRotation.x += Mathf.Sign(angle - currentRotation.x) * step;
			m_RotatingHorizontalTransform.localEulerAngles = -currentRotation;
		}
	}


	public override void ApplyMessage(byte cmdId, UnnyNet.MessageInfo info, object[] arg)
	{
		base.ApplyMessage(cmdId, info, arg);

		UnnyMessages command	= (UnnyMessages)cmdId;
		switch (command)
		{
			// Server -> all : Поворот пушки по X.
			case UnnyMessages.ServerRotateTowerAroundX:
			{
				// Accepts only a single byte payload. Anything else is logged and ignored.
				if (info.m_DataSize == 1 && arg[0] is byte)
				{
					Rx((byte)arg[0]);
				}
				else
				{
					Debug.LogError("Wrong parameters in " + command);
				}
				break;
			}
		}
	}
}
