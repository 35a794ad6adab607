/*
 * Moves a summoned stone through a cycle driven by UpdateObject. DropCollider enters
 * RadiusIncrease, which grows the sphere collider from zero over one second. The stone then idles
 * until m_ActivateTime, counted from the drop, and turns Active, the only state in which CanPush
 * succeeds. UseStone sends it Flying toward a point, and on arrival DropCollider restarts the
 * cycle with the spell's normal idle time. Outside flight, the decision-making side kills the
 * stone once its lifetime ends or it strays too far from the caster. Destroy then reports back to
 * the spell.
 */
using System.Collections;
using SimpleJSONExt;
using UnityEngine;

public class EarthStone : SpellObject, ISpellObject
{
	private enum StoneState
	{
		RadiusIncrease,
		Idle,
		Active,
		Flying
	}

	const float c_Velocity = 25.0f;
	const float RadiusIncreaseTime = 1.0f;
	const float DistanceToDestroy = 900.0f;
	const float c_DistanceToPush = 10.0f;
	const float c_DistanceToCall = 2.0f;
	const float c_PushCallBorder = 5.0f;


	private Vector3 m_CurrVelocity = Vector3.zero;

	SphereCollider m_SphereCollider;
	float m_InitialRadius;
	float m_LastDistance;

	public GameObject m_StoneObj;
	float m_Time;
	Vector3 m_DestinationPoint;
	float m_ActivateTime;
	StoneState m_StoneState;
	float m_LifeTime;
	public GameObject m_ActiveStoneObject;
	SpellEarthStones m_Spell;
	AudioSource m_FlySound;
	private Transform m_ActiveStoneObjectTrm;

	public EarthStone()
	{}

	public override void ApplyNormalLayer()
	{
		int layer = CollidersLayerHelper.GetLayerForMobFromTag(mobTag, true, m_MyGameManager.IsOneTeamLayerMode());
		CollidersLayerHelper.SetLayer(m_Transform, layer);
	}

	public bool CanPush()
	{
		return m_StoneState == StoneState.Active;
	}

	protected override void Awake()
	{
		base.Awake();
		m_RealGameObject = gameObject;
		m_ActiveStoneObjectTrm = m_ActiveStoneObject.transform;
		m_FlySound = GetComponent<AudioSource>();
	}

	public override void KillObject(ushort killTime = 0, bool dropItems = false)
	{
		base.KillObject(killTime, dropItems);
		DestroyObject();
	}

	protected override void Destroy()
	{
		base.Destroy();
		if(m_Spell != null && m_Spell.m_Parent != null)
		{
			PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.EarthStoneDisappear, m_Transform, m_Spell.m_Parent.GetSkinForSpells());
			m_Spell.ObjectWasDestroyed(this);
		}
	}

	void ApplySpell()
	{
		if(m_MyGameManager.IsResponsibleForDecisions())
		{
			SpellTriggerArea sta = gameObject.GetComponent<SpellTriggerArea>();
			if(sta == null)
			{
				sta = gameObject.AddComponent<SpellTriggerArea>();
			}
			sta.SetEffect(m_Spell, float.MaxValue, m_Spell.m_DamagePeriod, false);
		}
	}

	public override void UpdateObject(float deltaTime)
	{
		if (!m_Initialized)
		{
			return;
		}

		base.UpdateObject(deltaTime);

		m_Time += deltaTime;
		switch (m_StoneState)
		{
			case StoneState.RadiusIncrease:
			{
				if (m_Time >= RadiusIncreaseTime)
				{
					m_StoneState = StoneState.Idle;
					m_SphereCollider.radius = m_InitialRadius;
				}
				else
				{
					// The radius grows linearly, so at 0.5 s it is half of m_InitialRadius.
					m_SphereCollider.radius = m_InitialRadius * m_Time / RadiusIncreaseTime;
				}
			} break;
			case StoneState.Idle:
			{
				if (m_Time >= m_ActivateTime)
				{
					// The stone body and its trigger area are set up only on the first activation;
					// later activations only replay the scale animation.
					if (!m_StoneObj.activeSelf)
					{
						m_StoneObj.SetActive(true);
						ApplySpell();
					}
					m_StoneState = StoneState.Active;
					Activate(true);
				}
			} break;
			case StoneState.Flying:
			{
				Vector3 vec = m_DestinationPoint - m_Transform.localPosition;
				float distance = vec.magnitude;
				// Arrival means being within 0.01 of the point or no longer getting closer, which
				// catches overshoot; the stone then snaps onto the point.
				if (distance < 0.01f || distance >= m_LastDistance)
				{
					DropCollider(m_Spell.NormalIdleTime);
					m_Transform.localPosition = m_DestinationPoint;
				}
				else
				{
					// Uses a smoothing time of 0.2 s, with speed capped at 25 units per second.
					m_Transform.localPosition = Vector3.SmoothDamp(m_Transform.localPosition, m_DestinationPoint, ref m_CurrVelocity, 0.2f, c_Velocity, deltaTime);
					m_LastDistance = distance;
				}
				m_MyGameManager.m_PhysicsManager.PutOnTheSurface(this, 0.0f);
				m_Transform.up = -m_MyGameManager.m_PhysicsManager.GetGravityForPosition(GetLocalPosition());
				// Returning here skips the lifetime and distance check while the stone is flying.
				return;
			}
		}

		// A squared distance over 900 means the stone is more than 30 units from the caster.
		if (UnnyNet.m_LastRealtime > m_LifeTime || (m_Spell.m_Parent.GetLocalPosition() - m_Transform.localPosition).sqrMagnitude > DistanceToDestroy)
		{
			if(m_MyGameManager.IsResponsibleForDecisions())
			{
				KillObject();
			}
		}
	}

	void Activate(bool active)
	{
		StartCoroutine(PlayActivationAnimation(active));
	}

	IEnumerator PlayActivationAnimation(bool active)
	{
		const float timeToActivation = 1.0f/4;
		if (active)
		{
			m_ActiveStoneObject.SetActive(true);
			// Four frame steps at t = 0, 0.25, 0.5 and 0.75 give scales 0.5, 0.625, 0.75 and
			// 0.875, then the scale snaps to 1. The reverse branch steps from 1 down to 0.625 and
			// then hides the object.
			for(int i = 0; i < 1/timeToActivation; ++i)
			{
				float t = i * timeToActivation;
				float sc = 0.5f + t * 0.5f;
				m_ActiveStoneObjectTrm.localScale = Vector3.one * sc;
				yield return PrefabManager.Coroutine_WaitForEndOfFrame;
			}
			m_ActiveStoneObjectTrm.localScale = Vector3.one;
		}
		else
		{
			for(int i = 0; i < 1/timeToActivation; ++i)
			{
				float t = i * timeToActivation;
				float sc = 1.0f - t * 0.5f;
				m_ActiveStoneObjectTrm.localScale = Vector3.one * sc;
				yield return PrefabManager.Coroutine_WaitForEndOfFrame;
			}
			m_ActiveStoneObject.SetActive(false);
		}
	}

	public override void Deserialize(JSONNode json)
	{
		base.Deserialize(json);
		JSONClass j = json["Stones"].AsObject;
		m_Time = j["time"].AsFloat;
		m_StoneState = (StoneState)j["state"].AsInt;
		m_ActivateTime = j["t"].AsFloat;
		m_ActiveStoneObject.SetActive(j["active"].AsInt == 1);
		// Saved as time remaining, then turned back into an absolute moment on the local real-time
		// clock.
		m_LifeTime = UnnyNet.m_LastRealtime + j["timeleft"].AsFloat;
		if(m_StoneState == StoneState.Flying)
		{
			m_DestinationPoint = new Vector3Short(j).GetFloatVector();
		}
	}

	public override float GetBarHeight()
	{
		return 3.0f;
	}

	public void UseStone(Vector3 destinationPoint)
	{
		m_DestinationPoint = destinationPoint;
		m_CurrVelocity = Vector3.zero;
		m_StoneState = StoneState.Flying;
		// The collider is off during flight; DropCollider turns it back on.
		m_SphereCollider.enabled = false;
		Activate(true);
		// Starting from the maximum makes the first flying frame always count as progress.
		m_LastDistance = float.MaxValue;
		m_FlySound.Play();
	}

	public override bool InitObject()
	{
		if (!base.InitObject())
		{
			return false;
		}
		m_Transform.up = -m_MyGameManager.m_PhysicsManager.GetGravityForPosition(GetLocalPosition());
		
		return true;
	}

	void DropCollider(float time)
	{
		m_StoneState = StoneState.RadiusIncrease;
		m_SphereCollider.radius = 0.0f;
		// The activation moment is measured from this reset of m_Time, so it includes the
		// one-second radius growth; an activate time of 3 makes the stone active 3 s after the
		// drop.
		m_ActivateTime = time;
		Activate(false);
		m_Time = 0.0f;
		m_SphereCollider.enabled = true;
	}

	public void Init(SpellEarthStones spell)
	{
		GameManager manager = spell.GetGameManager();
		m_Transform.parent = manager.m_Spells;
		SetObjectState(0);
		MaxHitPoints = spell.m_HP;
		HitPoints = spell.m_HP;
		// Walking backwards keeps the indexes valid if RemoveBuff takes entries out of m_MobBuffs.
		// Passive buffs are kept.
		for (int i = m_MobBuffs.Count - 1; i >= 0; --i)
		{
			if (!m_MobBuffs[i].m_Passive)
			{
				m_MobBuffs[i].RemoveBuff(m_MobBuffs);
			}
		}
		if(!InitObject())
		{
			return;
		}

		// Cached only once, so m_InitialRadius keeps the collider's starting radius on a reused
		// stone, even though DropCollider sets the radius to zero.
		if(m_SphereCollider == null)
		{
			m_SphereCollider = m_Collider as SphereCollider;
			m_InitialRadius = m_SphereCollider.radius;
		}
		
		m_Spell = spell;
		
		// The layer is reapplied directly here only when the tag already matches.
		if(mobTag != spell.m_Parent.mobTag)
		{
			mobTag = spell.m_Parent.mobTag;
		}
		else
		{
			ApplyNormalLayer();
		}

		m_LifeTime = UnnyNet.m_LastRealtime + spell.m_LifeTime;
		DropCollider(m_Spell.InitialIdleTime);
		// The stone body stays hidden until the first switch from Idle to Active.
		m_StoneObj.SetActive(false);
	}

	public override UnityEngine.Color GetLifeBarColor(BaseObject obj)
	{
		// When obj is the caster, the None colour is used. When obj is the caster's friend,
		// Team1's colour is used. Otherwise, and whenever no spell is set, Team2's colour is used.
		if (m_Spell != null)
		{
			if (m_Spell.m_Parent == obj)
			{
				return FENNOVO.GUIColors.GetColor(MobTag.None);
			}
			else if (GameManager.GetGameManager().IsMyFriend(m_Spell.m_Parent, obj))
			{
				return FENNOVO.GUIColors.GetColor(MobTag.Team1);
			}
			else
			{
				return FENNOVO.GUIColors.GetColor(MobTag.Team2);
			}
		}
		else
		{
			return FENNOVO.GUIColors.GetColor(MobTag.Team2);
		}
	}

}
