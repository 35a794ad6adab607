/*
 * A trap building driven by its child TrapInfo. InitTrap hooks the collider callback on the
 * deciding side, builds the subclass spell and applies the broken state. An enemy entering the
 * trigger calls SyncActivateTrap. TrapWasSynchronized then marks the trap exposed, casts and shows
 * the visual. Repair checks the broken state, level data and resources, then sends a request;
 * FinishRepair runs only on a successful response.
 */
using UnityEngine;

using SimpleJSONExt;

public class TrapBuilding : DungeonTrap
{
	protected TrapInfo 		m_Info;
	/// <summary>
	/// True after triggering. It blocks further collision triggers until RessurectObject or
	/// PrepareTrap clears it.
	/// </summary>
	protected bool			m_Exposed;
	protected ElementBase	m_Spell;

	/// <summary>
	/// Set from the server's "kill" field. A broken trap cannot trigger and shows its broken
	/// visual.
	/// </summary>
	private bool m_Broken;

	public TrapBuilding()
	{
	}

	protected override void PrepareBuildingForAttack()
	{
	}

	private void CheckIfBroken()
	{
		if (m_Broken && m_Info != null)
		{
			m_Info.MakeBrokenVersion();
		}
	}

	public override void LoadInfoFromServer(JSONNode json)
	{
		base.LoadInfoFromServer(json);

		// Only a value of exactly 1 marks the trap broken.
		m_Broken = json["kill"].AsInt == 1;

		CheckIfBroken();
	}

	public override void RessurectObject(byte percentage, bool animate = true, bool synch = true)
	{
		base.RessurectObject(percentage, animate, synch);

		m_Exposed = false;
		// A resurrected broken trap keeps its helper visual hidden.
		if (m_Broken == false)
		{
			m_Info.ShowHelper();
		}
	}

	public bool IsBroken()
	{
		return m_Broken;
	}

	/// <summary>
	/// Left empty, so the base kill behaviour does not run for traps.
	/// </summary>
	public override void KillObject(ushort killTime, bool dropItems)
	{
	}

	public Price GetRepairPrice()
	{
		var trapInfo = BuildingsInfo.GetInfoForLevel(m_BuildingType, m_Level)
										as BuildingsInfo.BuildingInfoTrapBase;

		return trapInfo.m_MagicRecovery;
	}

	public void FinishRepair()
	{
		m_Broken = false;
		m_Info.FixBrokenVersion();

		// Spawns the completion effect half a unit above the trap along its up axis, matching its
		// rotation.
		GameObject complete = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.BuildingComplete);
		Transform transform = (Transform)complete.transform;
		transform.localPosition = GetLocalPosition() + m_Transform.up * 0.5f;
		transform.localRotation = m_Transform.localRotation;
	}

	/// <summary>
	/// ответ от серва на ремонт ловушки.
	/// </summary>
	private void TrapRepairlResponse(BaseRequest request)
	{
		if (request.m_Status == RequestStatus.Success)
		{
			FinishRepair();
		}
	}

	public InstanceErrors RepairTrap()
	{
		// The checks run in order: not broken, missing level data, then resources. Resources are
		// taken before the server answers.
		if (m_Broken == false)
		{
			return InstanceErrors.TrapIsntBroken;
		}

		var trapInfo = BuildingsInfo.GetInfoForLevel(m_BuildingType, m_Level)
										as BuildingsInfo.BuildingInfoTrapBase;
		if (trapInfo == null)
		{
			return InstanceErrors.BuildingInfoNotFound;
		}

		var err			= m_MyGameManager.m_LandLord.TryToTakeResources(trapInfo.m_MagicRecovery);
		if (err != InstanceErrors.NoError)
		{
			return err;
		}

		// our building, so sent request to server:
		m_MyGameManager.m_RequestManager.RepairTrap(m_InstanceId, TrapRepairlResponse);

		return InstanceErrors.NoError;
	}

	protected virtual void PrepareTrapSpell(BuildingsInfo.BuildingInfoTrapBase info)
	{
		// Subclasses must assign m_Spell before calling this. The radius line also requires it to
		// be a SpellArea.
		m_Spell.c_SpellExecutionDelay = info.m_Delay;
		m_Spell.m_Parent	= this;
		
		((SpellArea)m_Spell).m_Radius = info.m_Radius;
		m_AvailableSpells.Add(m_Spell);
	}

	protected virtual SpellType GetSpellType()
	{
		// The base version logs an error and returns SpellType.None.
		Debug.LogError("Forgot to Override GetSpellType in " + GetType());
		return SpellType.None;
	}

	protected void PrepareTrap(BuildingsInfo.BuildingInfoTrapBase info)
	{
		PrepareTrapSpell(info);
		m_Exposed = false;
	}
	
	private void InitTrap()
	{
		// The null check makes InitTrap run its setup only once, although both InitObject and
		// TrapWasSynchronized call it.
		if (m_Info == null)
		{
			m_Info = GetComponentInChildren<TrapInfo>();

			if (m_Info != null)
			{
				// The collider callback is hooked only when this side is responsible for
				// decisions.
				m_Info.PrepareTrap(m_MyGameManager.IsResponsibleForDecisions(),
					new ColliderCallbackBasic.ColliderEventCallBackHandler(CollisionStarted));

				PrepareTrap(BuildingsInfo.GetInfoForLevel(m_BuildingType, m_Level) as BuildingsInfo.BuildingInfoTrapBase);

				CheckIfBroken();
			}

			// The hide check runs only on the first setup. Reached with m_Info still null,
			// HideVisual would throw.
			if (m_MyGameManager.DoINeedToHideTrap(this))
			{
				m_Info.HideVisual();
			}
		}
	}

	public override bool InitObject()
	{
		if (!base.InitObject())
		{
			return false;
		}

		InitTrap();

		return true;
	}

	public override void DestroyObject()
	{
		base.DestroyObject();

		if (m_Info != null)
		{
			m_Info.ClearTrap();
		}
	}

	protected virtual void CastSpell()
	{
		if (m_MyGameManager.IsResponsibleForDecisions())
		{
			// Casts from the parent's position toward the casting point, converted into the game
			// manager's local space.
			m_Spell.m_Parent.SendSpellRequest(m_Spell, m_Spell.m_Parent.GetLocalPosition(),
				m_Info.GetCastingPoint() - m_MyGameManager.m_Transform.localPosition);
		}
	}

	protected override void TrapWasSynchronized()
	{
		base.TrapWasSynchronized();

		// Initialization runs before the cast so the spell exists even on a side that has not set
		// the trap up yet.
		InitTrap();

		m_Exposed = true;

		CastSpell();

		if (m_Info != null)
		{
			m_Info.ShowVisual();
		}
	}

	private void CollisionStarted(BaseObject obj)
	{
		// The trap fires only outside peaceful mode, when it is not already exposed or broken, and
		// only for an enemy of this trap.
		if (!m_MyGameManager.IsPeacefulMode() && !m_Exposed &&
			m_MyGameManager.IsMyEnemy(this, obj) && !m_Broken)
		{
			SyncActivateTrap();
		}
	}

	public override float GetBarHeight()
	{
		return 5.0f;
	}


	public void PrepareForAttack()
	{
		m_Info.HideVisual();
	}

	public override void CreateInfoAboveTheObject(bool namenLevel, bool bar)
	{
		// no need to create anything
		return;
	}
}
