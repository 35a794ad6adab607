using UnityEngine;

/// <summary>
/// Башня, поворачивающаяся к цели.
/// </summary>
public class TowerFollowingBase : TowerBase
{
	/// <summary>
	/// Seconds between random look-arounds while no target is seen.
	/// </summary>
	private	const float RandomRotationPeriod	= 5f;

	/// <summary>
	/// Скорость поворота (в градусах в секунду).
	/// </summary>
	public float			m_RotationSpeed		= 50;

	/// <summary>
	/// Объект для поворота.
	/// </summary>
	protected Transform		m_RotatingTransform;

	/// <summary>
	/// Таймер "случайного оглядывания".
	/// </summary>
	private float			m_TimeToRotate		= RandomRotationPeriod;

	/// <summary>
	/// Kept between picks so the tower keeps turning toward the same point until the timer fires
	/// again.
	/// </summary>
	private Vector3 		m_RandomPoint;

	/// <summary>
	/// Точка, от которой спаянят снаряды.
	/// </summary>
	[System.NonSerialized]
	public Transform		m_ShootTrm;

	/// <summary>
	/// Дать начальную точку для расчета траектории снаряда.
	/// </summary>
	public Vector3 GetLaunchPoint()
	{
		// Level-local launch point, relative to the game manager transform like GetLocalPosition;
		// falls back to the tower origin without a ShootPoint child.
		return ((m_ShootTrm == null ? m_Transform.position : m_ShootTrm.position) - m_MyGameManager.m_Transform.position);
	}

	/// <summary>
	/// Выстрелить.
	/// Если не получается, то ничего не делает.
	/// </summary>
	protected virtual void TryToFire(Vector3 location)
	{
	}

	/// <summary>
	/// Called again after the level visual is updated so the cached children belong to the current
	/// visual.
	/// </summary>
	private void GetAllScripts()
	{
		m_RotatingTransform		= PrefabManager.FindChildSubName(m_Transform, "RotationY");
		m_ShootTrm				= PrefabManager.FindChild(m_Transform, "ShootPoint");

		// Without RotationY an empty child at the tower origin is created, so turning code always
		// has a transform, but no model part turns with it.
		if (m_RotatingTransform == null)
		{
			GameObject go		= new GameObject();
			m_RotatingTransform	= go.transform;
			m_RotatingTransform.parent		= m_Transform;
			m_RotatingTransform.name		= "Rotation";
			m_RotatingTransform.localRotation
								= Quaternion.identity;
			m_RotatingTransform.localPosition
								= Vector3.zero;

			Debug.LogError("ERROR : no RotationY object");
		}
	}

	protected override void UpdateBuildingVisualByLevel()
	{
		base.UpdateBuildingVisualByLevel();

		GetAllScripts();
	}

	public override bool InitObject()
	{
		if (!base.InitObject())
		{
			return false;
		}
		GetAllScripts();
		return true;
	}

	/// <summary>
	/// Поворот по оси Y.
	/// </summary>
	protected void R(byte rotation)
	{
		// The byte maps 0..255 onto 0..360 degrees, e.g. 64 gives about 90.4 and 255 wraps to 0;
		// one step is about 1.41 degrees.
		if (m_RotatingTransform != null)
		{
			m_RotatingTransform.localEulerAngles =
				new Vector3(0, rotation * 360f / 255, 0);
		}
	}

	/// <summary>
	/// Случайная точка для случайного взгляда.
	/// </summary>
	protected virtual Vector3 GetRandomPointToLook()
	{
		// Direction lies in the tower's horizontal plane, at a distance from 1 to 1 +
		// m_VisualRadius.
		float rndAngle	= Random.value * Mathf.PI * 2;
		float rndLength	= 1 + Random.value * m_VisualRadius;
		Vector3 direction = m_Transform.right * Mathf.Cos(rndAngle) +
			m_Transform.forward * Mathf.Sin(rndAngle);
		return GetLocalPosition() + direction * rndLength;
	}

	protected override void FixedUpdate2(float deltaTime)
	{
		// In peaceful mode only the base update is skipped; the random look-around below still
		// runs.
		if (!m_MyGameManager.IsPeacefulMode())
		{
			base.FixedUpdate2(deltaTime);
		}

		if (IsDead())
		{
			return;
		}

		// Turning is decided only where IsResponsibleForDecisions holds; elsewhere the Y rotation
		// is set from ServerRotateTower.
		if (!m_MyGameManager.IsResponsibleForDecisions() ||
			m_RotatingTransform == null)
		{
			return;
		}

		Vector3 desiredLookPoint;
		if (m_Target != null)
		{
			// вижу цель, надо её атаковать
			m_TimeToRotate = 0;
			// Because the timer was zeroed, a full RandomRotationPeriod passes after the target is
			// lost before a new random point is picked.
			desiredLookPoint = m_Target.GetLocalPosition();
		}
		else
		{
			// не вижу цель, надо на неё посмотреть.
			m_TimeToRotate += deltaTime;
			if (m_TimeToRotate >= RandomRotationPeriod)
			{
				// Restarting below zero spreads the picks: with Random.value 0.4 the timer
				// restarts at -2, so the next pick comes 7 s later.
				m_TimeToRotate = -Random.value * RandomRotationPeriod;
				m_RandomPoint	= GetRandomPointToLook();
			}
			desiredLookPoint = m_RandomPoint;
		}

		// Точка является локальной для уровня (левого нижнего угла).
		// Относительная позиция башни также локальная.
		// Поэтому под `точкой взгляда` подразумевается `позиция относительно центра башни`.
		Vector3 localLocation = desiredLookPoint -
			(m_RotatingTransform.position - m_MyGameManager.m_Transform.position);

		localLocation = GetLookVectorProjection(localLocation);

		// The remaining angle is compared with one tick of turning, e.g. 50 deg/s at a 0.02 s step
		// allows 1 degree.
		float angle = Vector3.Angle(localLocation, m_RotatingTransform.forward);
		// если угол меньше, чем поворот за тик - просто поворачиваемся прямо к цели
		if (angle <= m_RotationSpeed * deltaTime)
		{
			m_RotatingTransform.rotation = Quaternion.LookRotation(localLocation, m_RotatingTransform.up);

			// Firing is attempted only on ticks where the tower ends up facing the look point.
			TryToFire(desiredLookPoint);
		}
		// иначе совершаем поворот
		else
		{
			angle = deltaTime * m_RotationSpeed;
			// определяем, в какую сторону крутить башню
			if (Vector3.Dot(
					Vector3.Cross(localLocation, m_RotatingTransform.forward),
					m_RotatingTransform.up) > 0
			)
			{
				angle = -angle;
			}

			m_RotatingTransform.RotateAround(
				m_RotatingTransform.position,
				m_RotatingTransform.up,
				angle);
		}
	}

	public override void ApplyMessage(byte cmdId, UnnyNet.MessageInfo info, object[] arg)
	{
		base.ApplyMessage(cmdId, info, arg);

		UnnyMessages command	= (UnnyMessages)cmdId;
		switch (command)
		{
			// Server -> all : Поворот башни по Y.
			case UnnyMessages.ServerRotateTower:
			{
				// The message must carry exactly one byte; anything else is only logged.
				if (info.m_DataSize == 1 && arg[0] is byte)
				{
					R((byte)arg[0]);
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
