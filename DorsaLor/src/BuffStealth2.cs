/*
 * Passive stealth that switches on after m_Cooldown seconds of real time in which the holder was
 * not revealed. Dealing non-buff damage or an enemy staying inside a trigger sphere of m_Radius
 * reveals the holder and restarts the wait. The stealth itself is an inner BuffHideMesh2 added to
 * the holder with effectively infinite duration and stopped to reveal. Only the decision-making
 * side sets up the sphere and damage callback and switches stealth on.
 */
using UnityEngine;

public class BuffStealth2 : BuffBase {
	public float m_Radius;

	private float m_Cooldown;
	private float m_LastVisibleTime = -100;

	private BuffHideMesh m_BuffHideMesh;
	private BuffBase m_CurrBuff;

	private GameObject m_ColliderCheck;
	
	public BuffStealth2(float radius, float time) {

		m_Radius = radius;
		m_Passive = true;
		m_Cooldown = time;
		m_ShowIcon = false;
	}
	
	public bool StealthMode()
	{
		return m_CurrBuff != null && m_CurrBuff.isActive();
	}

	protected override void ApplyParentChange ()
	{
		base.ApplyParentChange ();

		m_BuffHideMesh = new BuffHideMesh2 ();
		m_BuffHideMesh.m_ParentSpell = this;
		// The holder is its own target, so the hidden mesh and detection sphere belong to the
		// parent.
		m_Target = m_Parent;
	}

	public override void AddBuff (System.Collections.Generic.List<BuffBase> buffList)
	{
		base.AddBuff (buffList);

		if (GetGameManager().IsResponsibleForDecisions())
		{

			// A separate object carries the trigger sphere. It follows the target's transform and
			// rotation and reports every object that stays inside.
			m_ColliderCheck = new GameObject();
			ColliderCallback script = m_ColliderCheck.AddComponent<ColliderCallback>();
			script.m_ColliderEventStay = SomeoneIsClose;
			
			LocalTransformFollowerWithRotation t = m_ColliderCheck.AddComponent<LocalTransformFollowerWithRotation>();
			t.SetParent (m_Target.m_Transform);
			
			SphereCollider cld = m_ColliderCheck.AddComponent<SphereCollider>();
			cld.isTrigger = true;
			cld.radius = m_Radius;
			
			CollidersLayerHelper.SetArenaObjectLayerForObject(m_ColliderCheck);
			
			//settings initial time values
			
			m_LastVisibleTime = UnnyNet.m_LastRealtime;

			// RemoveBuff treats an existing collider object as proof that this subscription was
			// made, and unsubscribes only then.
			m_Target.m_DamageDealCallback += DealDamage;
		}

	}

	private void TurnOffStealth()
	{
		if (StealthMode())
		{
			SwitchStealth(false);
		}
		
		// The timer resets even when already visible, so each reveal restarts the full cooldown.
		m_LastVisibleTime = UnnyNet.m_LastRealtime;
	}

	private void DealDamage (BaseObject target, ElementBase spell, int value, byte flag)
	{
		if (spell is BuffBase == false)
		{
			TurnOffStealth ();
		}
	}
	
	public override void RemoveBuff (System.Collections.Generic.List<BuffBase> buffList)
	{
		base.RemoveBuff(buffList);

		// The inner stealth is stopped on removal on every side.
		SwitchStealth(false);

		if (m_ColliderCheck != null)
		{
			m_Target.m_DamageDealCallback -= DealDamage;

			GameObject.Destroy (m_ColliderCheck);
		}
	}

	private void SomeoneIsClose (BaseObject obj)
	{
		if (GetGameManager().IsMyEnemy(m_Target, obj))
		{
			TurnOffStealth ();
		}
	}
	
	public override void UpdateBuff(float deltaTime) {
		
		base.UpdateBuff(deltaTime);
		
		// With a cooldown of 3 and the last reveal at real time 10, stealth returns on the first
		// update after 13. SwitchStealth does nothing if stealth is already on.
		if (GetGameManager().IsResponsibleForDecisions () && UnnyNet.m_LastRealtime - m_LastVisibleTime > m_Cooldown)
		{
			SwitchStealth(true);
		}
	}
	
	protected override int ApplyEffectOnTargetFriend (BaseObject target, byte flag = 0, ushort damageFromServer = 0) {
		
		// AddBuff may refuse the buff and return null, in which case the holder stays visible.
		// Whatever instance it returns is what StealthMode checks later.
		m_CurrBuff = m_Target.AddBuff (m_BuffHideMesh);
		if (m_CurrBuff == null)
		{
			return 0;
		}
		
		// Maximum duration makes the inner buff last until SwitchStealth stops it.
		m_CurrBuff.SetDuration(float.MaxValue);
		m_CurrBuff.m_ShowIcon = true;
		
		GameManager gameManager = GetGameManager ();
		
		if (gameManager.IsResponsibleForDecisions ()) 
		{
			// Entering stealth drops the holder from every current targeting.
			gameManager.RemoveObjectFromAllTargets (m_Target);
		}
		
		return SyncEffectOnTargetFriend (target, flag, damageFromServer);
	}
	
	private void SwitchStealth (bool isOn)
	{
		if (isOn == false)
		{
			if (StealthMode())
			{
				m_CurrBuff.StopBuff ();
			}
		}
		else
		{
			if (StealthMode () == false)
			{
				ApplyEffectOnTargetFriend (m_Target);
			}
		}
	}
}
