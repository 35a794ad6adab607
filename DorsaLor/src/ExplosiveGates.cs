/*
 * Destructible gate that scatters its stone children when killed with item drops: Explode gives
 * each stone a Rigidbody and a random push, turns on effects and audio and may send an analytics
 * event. Update then runs a timed state machine: after m_ExplodingTime it strips stone physics and
 * adds DisappearUnderGround to each stone, and after m_RemovingTime it deactivates the gate.
 * Damage briefly shows the DamageTake child, and scene load and save mirror the tuning fields
 * under fixed JSON keys.
 */
using UnityEngine;

public class ExplosiveGates : DestructableObject
{
	/// <summary>
	/// In None, Update handles only the damage flash.
	/// </summary>
	enum State { None, Exploding, Removing }

	public string m_EventName;
	public Vector3 m_DestroyForcePowerMin = new Vector3(200, 0, -100);
	public Vector3 m_DestroyForcePowerMax = new Vector3(300, 50, 100);
	public float m_ExplodingTime = 3f;
	public float m_RemovingTime = 6f;
	public float m_DamageAnimationTime = 1f;

	private State m_State;
	private float m_Time;

	private float m_DamAnim;
	private GameObject m_TakeDamageObj;

	public void Explode()
	{
		Transform stones = m_Transform.Find("Stones");
		if (stones.gameObject.activeSelf)
		{
			foreach (Transform stoneTrm in stones)
			{
				MeshCollider stoneCollider = stoneTrm.gameObject.AddComponent<MeshCollider>();
				stoneCollider.convex = true;
				Rigidbody stoneRigidbody = stoneTrm.gameObject.AddComponent<Rigidbody>();

				// Each axis is min plus a random share of the range; with the defaults x falls in
				// 200 to 300, y in 0 to 50 and z in −100 to 100.
				Vector3 force = m_DestroyForcePowerMin;
				force.x += Random.value * (m_DestroyForcePowerMax.x - m_DestroyForcePowerMin.x);
				force.y += Random.value * (m_DestroyForcePowerMax.y - m_DestroyForcePowerMin.y);
				force.z += Random.value * (m_DestroyForcePowerMax.z - m_DestroyForcePowerMin.z);
				stoneRigidbody.AddForce(force);
			}
		}
		else
		{
			// When the stones start hidden, they are shown and the door is hidden so the stones
			// replace it.
			stones.gameObject.SetActive(true);
			foreach (Transform stoneTrm in stones)
			{
				Rigidbody stoneRigidbody = stoneTrm.gameObject.AddComponent<Rigidbody>();

				Vector3 force = m_DestroyForcePowerMin;
				force.x += Random.value * (m_DestroyForcePowerMax.x - m_DestroyForcePowerMin.x);
				force.y += Random.value * (m_DestroyForcePowerMax.y - m_DestroyForcePowerMin.y);
				force.z += Random.value * (m_DestroyForcePowerMax.z - m_DestroyForcePowerMin.z);
				stoneRigidbody.AddForce(force);
			}
			Transform door = m_Transform.Find("Door");
			if (door != null)
			{
				door.gameObject.SetActive(false);
			}
		}

		Transform effects = m_Transform.Find("Effects");
		if (effects != null)
		{
			// If the last killer stands in front of the gate, the effects are turned 180° about
			// the gate's up axis.
			if (m_LastKiller != null && Vector3.Dot(m_LastKiller.m_Transform.position - m_Transform.position, m_Transform.forward) > 0)
			{
				effects.Rotate(m_Transform.up, 180);
			}
			effects.gameObject.SetActive(true);
		}
		m_State = State.Exploding;

		AudioSource audio = GetComponent<AudioSource>();
		if (audio != null)
		{
			audio.Play();
		}

		if (!string.IsNullOrEmpty(m_EventName))
		{
			// Send event on kill
			AnalyticsEvents.SendCustomEvent(m_EventName);
		}
	}

	public override void KillObject(ushort killTime, bool dropItems)
	{
		base.KillObject(killTime, dropItems);
		
		// Without drops the gate is just hidden: no explosion, effects or state change.
		if (dropItems)
		{
			Explode();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void TakeDamageAnimation()
	{
		if (m_TakeDamageObj != null)
		{
			m_TakeDamageObj.SetActive(true);
			// Each hit restarts the countdown, so the flash lasts m_DamageAnimationTime after the
			// latest hit.
			m_DamAnim = m_DamageAnimationTime;
		}
	}

	protected override void OnDamage(ElementBase spell, int damage, byte flag)
	{
		base.OnDamage(spell, damage, flag);
		TakeDamageAnimation();
	}

	protected override void Start()
	{
		base.Start();
		Transform takeDamageTrm = m_Transform.Find("DamageTake");
		if (takeDamageTrm != null)
		{
			m_TakeDamageObj = takeDamageTrm.gameObject;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (m_TakeDamageObj != null && m_TakeDamageObj.activeSelf)
		{
			m_DamAnim -= Time.deltaTime;
			if (m_DamAnim <= 0)
			{
				m_TakeDamageObj.SetActive(false);
			}
		}
		switch (m_State)
		{
		case State.Exploding:
			{
				m_Time += Time.deltaTime;
				if (m_Time >= m_ExplodingTime)
				{
					Transform stones = m_Transform.Find("Stones");
					foreach (Transform stoneTrm in stones)
					{
						MeshCollider stoneCollider = stoneTrm.GetComponent<MeshCollider>();
						Destroy(stoneCollider);
						Rigidbody stoneRigidbody = stoneTrm.GetComponent<Rigidbody>();
						Destroy(stoneRigidbody);
						// Adding the component to an active stone runs its OnEnable, which starts
						// the delayed sink.
						stoneTrm.gameObject.AddComponent<DisappearUnderGround>();
					}
					// The timer restarts so m_RemovingTime counts from the end of the exploding
					// phase.
					m_Time = 0;
					m_State = State.Removing;
				}
			}
			break;
		case State.Removing:
			{
				m_Time += Time.deltaTime;
				if (m_Time >= m_RemovingTime)
				{
					gameObject.SetActive(false);
				}
			}
			break;
		}
	}
	
	public override void LoadFromSceneLoader(SimpleJSONExt.JSONClass node, SceneLoader loader)
	{
		// Load custom stuff
		base.LoadFromSceneLoader(node, loader);
		m_DestroyForcePowerMin = new Vector3(node["fx"].AsFloat, node["fy"].AsFloat, node["fz"].AsFloat);
		m_DestroyForcePowerMax = new Vector3(node["fx2"].AsFloat, node["fy2"].AsFloat, node["fz2"].AsFloat);
		m_ExplodingTime = node["t"].AsFloat;
		m_RemovingTime = node["duration"].AsFloat;
		// The event key is read only when present and written only when non-empty;
		// m_DamageAnimationTime is neither saved nor loaded.
		if (node.ContainsKey("event"))
		{
			m_EventName = node["event"];
		}
	}

	public override SimpleJSONExt.JSONClass SaveToSceneLoader()
	{
		SimpleJSONExt.JSONClass node = base.SaveToSceneLoader();
		node["fx"].AsFloat = m_DestroyForcePowerMin.x;
		node["fy"].AsFloat = m_DestroyForcePowerMin.y;
		node["fz"].AsFloat = m_DestroyForcePowerMin.z;

		node["fx2"].AsFloat = m_DestroyForcePowerMax.x;
		node["fy2"].AsFloat = m_DestroyForcePowerMax.y;
		node["fz2"].AsFloat = m_DestroyForcePowerMax.z;
		
		node["t"].AsFloat = m_ExplodingTime;
		node["duration"].AsFloat = m_RemovingTime;
		
		if (!string.IsNullOrEmpty(m_EventName))
		{
			node["event"] = m_EventName;
		}

		return node;
	}
}
